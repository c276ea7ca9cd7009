/*
 * Choices for how long a password is remembered, from not at all up to 24 hours; each Description
 * holds the label shown.
 */
using System.ComponentModel;

namespace Daltaria
{
    public enum PasswordRememberOptions
    {
        [Description("Nie zapamiętuj")]
        Dont,
        [Description("15 minut")]
        Min15,
        [Description("30 minut")]
        Min30,
        [Description("1 godzinę")]
        Hour1,
        [Description("2 godziny")]
        Hour2,
        [Description("8 godzin")]
        Hour8,
        [Description("24 godziny")]
        Hour24
    }
}
