/*
 * Icons for the file diary window; each Description holds an icon name, and explicit values 0 to 4
 * keep the numbers stable.
 */
using System.ComponentModel;

namespace Daltaria.UserInterface.FileDiaryWindow
{
    public enum IconEnum
    {
        [Description("CheckboxMarkedCircle")]
        Check = 0,
        [Description("RemoveCircle")]
        Close = 1,
        [Description("ProgressClock")]
        DispatchValid = 2,
        [Description("Account")]
        Account = 3,
        [Description("AccountOff")]
        NoAccount = 4
    }
}
