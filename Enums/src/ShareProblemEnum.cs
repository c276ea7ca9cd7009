using System.ComponentModel;

namespace Enums
{
    /// <summary>
    /// Why a file cannot be shared with a person; the server sends it for each requested email.
    /// </summary>
    public enum ShareProblemEnum
    {
        [Description("Brak problemów")] NoProblem,
        [Description("Niepoprawny adres e-mail")] InvalidEmail,
        [Description("Osoba nie posiada konta")] NotRegistered,
        [Description("Osoba nie posiada kluczy")] NoKeys,
        [Description("Wymagany wyższy plan konta")] NotUserOnHigherPlan
    }
}
