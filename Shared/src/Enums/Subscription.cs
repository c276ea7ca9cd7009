/*
 * Lists three subscription tiers, each with a Description attribute text.
 */
using System.ComponentModel;

namespace Shared.Enums
{
    public enum Subscription
    {
        [Description("Startowe")]Free,
        [Description("Testowe")]Trial,
        [Description("Firmowe")]Pro
    }
}
