/*
 * Drives the encrypt window's page flow after sharing. Setting CurrentPage runs a page-specific
 * handler, which may change the page again, and only then raises the change notification. The
 * share, share-success and send sub-models each receive this model, and OnSendPage passes the
 * share model's recipient lists to the sender. The owner must assign CloseButtonCommand before any
 * handler reaches Close.
 */
using Daltaria.Common;
using System.IO;
using System.Windows.Input;
using Daltaria.UserInterface.EncryptWindow.DataTypes;

namespace Daltaria.UserInterface.EncryptWindow.Models
{
	public class CryptPagesModel : BaseModel
	{
		CryptPages currentPage;

		public CryptPages CurrentPage
		{
			get { return this.currentPage; }
			set
			{
				// The equality check stops handlers that set the current page again from
				// recursing, so OnShareSuccessPage setting ShareSuccess again is a no-op.
				if (this.currentPage != value)
				{
					this.currentPage = value;
					this.OnCurrentPageChange();
					this.OnPropertyChanged("CurrentPage");
				};
			}
		}

		public ICommand CloseButtonCommand { get; set; }

		public ShareModel Sharer { get; private set; }

		public ShareSuccessModel SharerSuccess { get; private set; }

		public SendModel Sender { get; private set; }

		string windowDescriptionText;

		public string WindowDescriptionText
		{
			get { return this.windowDescriptionText; }
			set
			{
				this.windowDescriptionText = value;
				this.OnPropertyChanged("WindowDescriptionText");
			}
		}

		public string InputPath { get; set; }

		public string OutputPath { get; set; }

		public string Title
		{
			get { return Path.GetFileName(this.InputPath) + " - daltaria - szyfrowanie"; }
		}

		public bool FileEncryption { get; set; }

		public bool DirectoryEncryption { get; set; }

		public CryptPagesModel()
		{
			this.UserButtonVisible = true;
			this.SubmitButtonCommand = new RelayCommand(Submit);

			this.Sharer = new ShareModel(this);
			this.SharerSuccess = new ShareSuccessModel(this);
			this.Sender = new SendModel(this);
		}

		/// <summary>
		/// Only the share-success page reacts to submit, moving on to Send; on any other page the
		/// command does nothing.
		/// </summary>
		public void Submit(object parameter)
		{
			switch (this.CurrentPage)
			{
				case CryptPages.ShareSuccess:
					this.CurrentPage = CryptPages.Send;
					break;
			}
		}

		void OnCurrentPageChange()
		{
			this.ErrorMessage = null;
			switch (this.CurrentPage)
			{
				case CryptPages.ShareSuccess:
					this.OnShareSuccessPage();
					break;

				case CryptPages.Send:
					this.OnSendPage();
					break;

				case CryptPages.SendSuccess:
					this.OnSendSuccessPage();
					break;
			}
		}

		void OnShareSuccessPage()
		{
			this.WindowDescriptionText = "podsumowanie";

			// GoToSend re-enters the setter from inside this handler, so the Send handler runs
			// before the outer ShareSuccess notification is raised.
			switch (this.SharerSuccess.CryptFinishAction)
			{
				case CryptFinishActionType.Nothing:
					this.CurrentPage = CryptPages.ShareSuccess;
					break;

				case CryptFinishActionType.GoToSend:
					this.CurrentPage = CryptPages.Send;
					break;

				case CryptFinishActionType.Close:
					this.Close();
					break;
			}
		}

		void OnSendPage()
		{
			// If both flags are set, the directory text wins; if neither is set, the previous
			// description stays.
			if (this.FileEncryption)
				this.WindowDescriptionText = "wysyłka pliku";

			if (this.DirectoryEncryption)
				this.WindowDescriptionText = "wysyłka katalogu";

			// An output larger than this byte limit sets an error and disables sending, but the
			// recipient lists below are still filled.
			if (new FileInfo(this.OutputPath).Length > 7340032)
			{
				this.ErrorMessage = "Rozmiar pliku/katalogu jest wiekszy niz maksymalny dopuszczalny rozmiar zalacznika. Wyslij samodzielnie z programu pocztowego.";
				this.CanSendFile = false;
			}

			this.Sender.AddEmailsWithAccount(this.Sharer.NoShareProblemList);
			this.Sender.AddEmailsWithoutAccount(this.Sharer.ShareProblemList);
		}

		void OnSendSuccessPage()
		{
			this.WindowDescriptionText = "podsumowanie wysyłki";

			if (Config.Property.CloseCryptAfterSend)
				this.Close();
		}

		void Close()
		{
			this.CloseButtonCommand.Execute(null);
		}
	}
}
