/*
 * Actions offered once encryption finishes; each Description holds the label shown.
 */
using System.ComponentModel;

namespace Daltaria
{
	public enum CryptFinishActionType
	{
		[Description("pokaż potwierdzenie")]
		Nothing,
		[Description("przejdź do wysyłki")]
		GoToSend,
		[Description("zamknij program")]
		Close
	};
}
