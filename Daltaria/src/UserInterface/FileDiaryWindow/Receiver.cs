/*
 * Pairs one dispatch recipient's account details with that recipient's delivery status.
 */
namespace Daltaria.UserInterface.FileDiaryWindow
{
	public class Receiver
	{
		public User Person { get; set; }
		public Status DispatchStatus { get; set; }
	}
}
