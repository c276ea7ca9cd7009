/*
 * Drives the file integrity check window. Submit validates the local password, requires the SPCX
 * header version, runs the integrity check off the UI thread and copies the returned metadata into
 * bindable properties. Every setter raises a change notification, so the view follows CurrentPage
 * from IntegrityCheck to Success and Summary, or to Fail. While the check runs, a separate thread
 * polls the shared DecryptionProgressStatus and pushes step counts through the UI dispatcher. When
 * the check ends, whether it succeeded or failed, Submit stops that thread and resets the shared
 * status.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using NortaRia;
using NortaRia.Exceptions;
using NortaRia.FileMetadata;
using Daltaria.Service.FileHeaderChecker;
using Services.Password;
using Daltaria.User.Account;
using Services.Storage;

namespace Daltaria.UserInterface.IntegrityWindow.Models
{
	public class IntegrityModel : BaseModel
	{
		private readonly string encryptedFilePath;
		private CurrentIntegrityPage currentPage;
		private bool progressBarVisible = false;
		/// <summary>
		/// The polling loop in UpdateProgressBarFile runs while ProgressBarStepsDone is below this
		/// value.
		/// </summary>
		private long progressBarSteps = 1; //Tylko do działania UI z dodadndum 1
		private long progressBarStepsDone = 0;
		private string userMessage;
		private string fileID;
		private string fileName;
		private long fileSize;
		private string ownerFirst;
		private string ownerLast;
		private string ownerEmail;
		private DateTimeOffset encryptDate;
		public CurrentIntegrityPage CurrentPage
		{
			get
			{
				return currentPage;
			}
			set
			{
				currentPage = value;
				OnPropertyChanged(nameof(CurrentPage));
			}
		}
		public bool ProgressBarVisible
		{
			get
			{
				return progressBarVisible;
			}
			set
			{
				progressBarVisible = value;
				OnPropertyChanged(nameof(ProgressBarVisible));
			}
		}
		public long ProgressBarSteps
		{
			get
			{
				return progressBarSteps;
			}
			set
			{
				progressBarSteps = value;
				OnPropertyChanged(nameof(ProgressBarSteps));
			}
		}
		public long ProgressBarStepsDone
		{
			get
			{
				return progressBarStepsDone;
			}
			set
			{
				progressBarStepsDone = value;
				OnPropertyChanged(nameof(ProgressBarStepsDone));
			}
		}
		public string UserMessage
		{
			get
			{
				return userMessage;
			}
			set
			{
				userMessage = value;
				OnPropertyChanged(nameof(UserMessage));
			}
		}
		public string FileID
		{
			get
			{
				return fileID;
			}
			set
			{
				fileID = value;
				OnPropertyChanged(nameof(FileID));
			}
		}
		public string FileName
		{
			get
			{
				return fileName;
			}
			set
			{
				fileName = value;
				OnPropertyChanged(nameof(FileName));
			}
		}
		public long FileSize
		{
			get
			{
				return fileSize;
			}
			set
			{
				fileSize = value;
				OnPropertyChanged(nameof(FileSize));
			}
		}
		public string OwnerFirst
		{
			get
			{
				return ownerFirst;
			}
			set
			{
				ownerFirst = value;
				OnPropertyChanged(nameof(OwnerFirst));
			}
		}
		public string OwnerLast
		{
			get
			{
				return ownerLast;
			}
			set
			{
				ownerLast = value;
				OnPropertyChanged(nameof(OwnerLast));
			}
		}
		public string OwnerEmail
		{
			get
			{
				return ownerEmail;
			}
			set
			{
				ownerEmail = value;
				OnPropertyChanged(nameof(OwnerEmail));
			}
		}
		public DateTimeOffset EncryptDate
		{
			get
			{
				return encryptDate;
			}
			set
			{
				encryptDate = value;
				OnPropertyChanged(nameof(EncryptDate));
			}
		}


		/// <summary>
		/// Filled from the metadata's SharedWith list after a successful check; Submit appends to
		/// it and does not clear it first.
		/// </summary>
		public ObservableCollection<string> Emails { get; set; } = new ObservableCollection<string>();

		public IntegrityModel(string filePath)
		{
			encryptedFilePath = filePath;
		}
		public async Task Submit(string password)
		{
			try
			{
				// The outer finally clears IsProcessing on every exit, including the early return
				// for a wrong password.
				IsProcessing = true;
				ErrorMessage = null;
				//Delay aby pokazało grafikę i przeszło do sprawdzania integralności
				await Task.Delay(300);
				// A wrong password stops before the page changes, so the user stays on the
				// password page and sees ErrorMessage.
				if (!PasswordService.ValidateLocalPassword(password))
				{
					ErrorMessage = "Hasło jest nieprawidłowe.";
					return;
				}
				CurrentPage = CurrentIntegrityPage.IntegrityCheck;
				// The thread starts before the header check, so it is already polling
				// DecryptionProgressStatus when the integrity check begins.
				var progress = new Thread(UpdateProgressBarFile);
				progress.Start();
				try
				{
					// Any other header version throws, and the general catch turns that into the
					// tampered-or-damaged Fail message.
					if (HeaderChecker.CheckFileHeader(encryptedFilePath) != HeaderVersion.SPCX)
					{
						throw new InvalidFileVersionException();
					}
					// Task.Run keeps the dispatcher free to apply the progress updates. The
					// password unlocks the user's private keys, which are passed in transformed
					// form to the integrity check.
					var metadata = await Task.Run(() => FileDecryptor.CheckFileIntegrity(encryptedFilePath, Utilities.CryptoUtilities.TransformUserIDToHashInKeysList(UserKeys.PrivateKeys(Utilities.CryptoUtilities.SecureStringFromString(password)))));
					UserMessage = "Plik jest autentyczny.";
					CurrentPage = CurrentIntegrityPage.Success;
					FileID = metadata.FileGUID.ToString();
					FileName = metadata.FileName;
					FileSize = metadata.FileSize;
					EncryptDate = metadata.CreatedAt;
					OwnerFirst = metadata.CreatorInformations.FirstName;
					OwnerLast = metadata.CreatorInformations.LastName;
					OwnerEmail = metadata.CreatorInformations.Email;
					foreach (var item in metadata.SharedWith)
					{
						Emails.Add(item);
					}
					// The success page stays visible for 1.5 seconds before the summary with the
					// file details replaces it.
					await Task.Delay(1500);
					CurrentPage = CurrentIntegrityPage.Summary;
				}
				//Udostępnienie
				catch (AccessDeniedException)
				{
					// An access denial gets its own message and, unlike other failures, is not
					// logged.
					UserMessage = "Nie posiadasz dostępu do tego pliku.";
					CurrentPage = CurrentIntegrityPage.Fail;
				}
				catch (Exception ex)
				{
					UserMessage = "Nie możemy zweryfikować poprawności danych zawartych w tym pliku. Prawdopodobnie został naruszony lub uszkodzony.";
					Log.File(ex.StackTrace);
					CurrentPage = CurrentIntegrityPage.Fail;
				}
				finally
				{
					// If the check ended before all steps were reported, the polling thread is
					// still alive and is aborted here. The shared status is then reset for the
					// next run.
					if (progress.IsAlive)
					{
						progress.Abort();
					}
					ResetProgressBar();
				}
			}
			finally
			{
				IsProcessing = false;
			}
		}
		private void ResetProgressBar()
		{
			ProgressBarVisible = false;
			DecryptionProgressStatus.Reset();
		}
		/// <summary>
		/// Runs on the worker thread. It sleeps in 100 ms steps until the status fields are usable,
		/// then publishes the total step count and shows the bar. After that it copies
		/// StepsCompleted every 200 ms until done reaches the total. All writes go through
		/// Dispatcher.Invoke because the bound properties raise change events. Example: total 50,
		/// completed 20 puts the bar at 20/50 and the loop continues.
		/// </summary>
		private void UpdateProgressBarFile()
		{
			while (!DecryptionProgressStatus.CanUseFields)
			{
				Thread.Sleep(100);
			}
			//Pokazanie Progress na front.
			System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
			{
				ProgressBarSteps = DecryptionProgressStatus.StepsToComplete;
				ProgressBarVisible = true;
			}));
			while (ProgressBarStepsDone < ProgressBarSteps)
			{
				// Marshals to the UI thread only when the count has changed, which avoids an
				// Invoke on every tick.
				if (progressBarStepsDone != DecryptionProgressStatus.StepsCompleted)
				{
					System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
					{
						ProgressBarStepsDone = DecryptionProgressStatus.StepsCompleted;
					}));
				}
				Thread.Sleep(200);
			}
		}
	}
}
