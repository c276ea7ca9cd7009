/*
 * Pages of the integrity window, from password entry to summary.
 */
namespace Daltaria.UserInterface.IntegrityWindow.Models
{
    public enum CurrentIntegrityPage
    {
        Password,
        IntegrityCheck,
        Success,
        Fail,
        Summary
    }
}
