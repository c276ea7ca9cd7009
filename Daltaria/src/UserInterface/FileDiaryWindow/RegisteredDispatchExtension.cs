/*
 * Holds the payment details that DispatchItem's constructor fills in for paid dispatches, and maps
 * the payment type to a Polish display label.
 */
using Enums;

namespace Daltaria.UserInterface.FileDiaryWindow
{
	public class RegisteredDispatchExtension
	{
		public double ReceiverReward { get; set; }
		public double SingleMessageCost { get; set; }
		public DispatchPaymentEnum DispatchPaymentType { get; set; }
		public string DispatchPaymentTypeStr
		{
			get
			{
				switch (DispatchPaymentType)
				{
					case DispatchPaymentEnum.Personal:
						{
							return "Osobista";
						}
					case DispatchPaymentEnum.Company:
						{
							return "Firmowa";
						}
					// Any payment type other than personal or company gives an empty label.
					default:
						{
							return string.Empty;
						}
				}
			}
		}
	}
}
