/*
 * Payment types for a dispatch, fixed at 0 and 1, with display labels.
 */
using System.ComponentModel;

namespace Daltaria.UserInterface.FileDiaryWindow
{
    public enum DispatchPaymentEnum
    {
        [Description("Osobista")]
        Personal = 0,
        [Description("Firmowa")]
        Company = 1
    }
}
