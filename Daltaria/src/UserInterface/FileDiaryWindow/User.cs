/*
 * Carries a recipient's email and whether they have an account, stored as an icon that also
 * selects the icon kind and tooltip.
 */
using Enums;
using System.ComponentModel;

namespace Daltaria.UserInterface.FileDiaryWindow
{
	public class User
	{
		public string Email { get; set; }
		public IconEnum Icon { get; set; }
		public string IconKind => Icon.Description();
		public string AccountStatusToolTip
		{
			get
			{
				if (Icon == IconEnum.Account)
				{
					return "Ta osoba posiada konto w aplikacji.";
				}
				else if (Icon == IconEnum.NoAccount)
				{
					return "Brak konta w aplikacji.";
				}
				return string.Empty;
			}
		}
	}
}
