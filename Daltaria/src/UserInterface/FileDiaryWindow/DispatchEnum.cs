/*
 * Dispatch kinds fixed at 0 and 1, with display labels.
 */
using System.ComponentModel;

namespace Daltaria.UserInterface.FileDiaryWindow
{
    public enum DispatchEnum
    {
        [Description("Zwykła")]
        Free = 0,
        [Description("Rejestrowana")]
        Paid = 1
    }
}
