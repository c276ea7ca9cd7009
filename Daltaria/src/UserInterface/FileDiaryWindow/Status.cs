/*
 * Describes one recipient's delivery state: the icon alone selects the display colour, the icon
 * kind name and the tooltip, while SentDate keeps an already formatted time string.
 */
using Enums;
using System.ComponentModel;

namespace Daltaria.UserInterface.FileDiaryWindow
{
	public class Status
	{
		public IconEnum Icon { get; set; }
		public string SentDate { get; set; }
		public string Color
		{
			get
			{
				switch (Icon) //Uśrednienie kolorów.
				{
					case IconEnum.Check:
						return "Green";
					case IconEnum.DispatchValid:
						return "Orange";
					// Every other icon, such as Close after a dispatch expires, shows red and the
					// failure tooltip.
					default:
						return "Red";
				}
			}
		}
		//Zwraca nazwę kinda, a nie samo description
		public string IconKind => Icon.Description();
		public string DispatchStatusToolTip
		{
			get
			{
				switch (Icon)
				{
					case IconEnum.Check:
						return "Plik został wysłany.";
					case IconEnum.DispatchValid:
						return "Nadal próbujemy wysłać plik do tej osoby.";
					default:
						return "Wysyłka się nie powiodła.";
				}
			}
		}
	}
}
