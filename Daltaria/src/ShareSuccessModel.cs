/*
 * Binds the finish-action choice on the success page: the option list comes from the
 * CryptFinishActionType values and descriptions, and the chosen value is read and written straight
 * on Config.Property.
 */
using Daltaria.UserInterface.EncryptWindow;
using Daltaria.UserInterface.EncryptWindow.Models;
using System.Collections.Generic;

namespace Daltaria
{
    public class ShareSuccessModel : CryptPageModel
    {
        public IEnumerable<ValueDescription> CryptFinishOptionsList
        {
            get
            {
                return EnumHelper.GetAllValuesAndDescriptions<CryptFinishActionType>();
            }
        }

        public CryptFinishActionType CryptFinishAction
        {
            get => Config.Property.CryptFinishAction;
            // Nothing here calls Config.Save or raises a change notification.
            set => Config.Property.CryptFinishAction = value;
        }

        public ShareSuccessModel(CryptPagesModel parent) : base(parent)
        {
        }
    }
}
