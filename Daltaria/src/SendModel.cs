/*
 * View model for the send page, which delivers the last encrypted file to the recipients the user
 * ticks, split into those with an account and those without. The free path checks the selection
 * and message, calls SendAsync and records a free dispatch. The paid path first passes through
 * GoToPaidDispatchButtonAsync, which builds the WalletContext. SendButtonPaidDispatchAsync then
 * opens a paid send on the server, delivers the file with SendAsync and confirms with the returned
 * token before recording a paid dispatch. Each button handler raises LockInterface while it runs
 * and drops it in a finally block.
 */
using API.Endpoints;
using API.Responses;
using Newtonsoft.Json;
using Daltaria.Common;
using Daltaria.Service.NoAccountSend;
using Daltaria.Service.Tracking;
using Daltaria.User.Account;
using Daltaria.UserInterface.EncryptWindow.Models;
using Daltaria.UserInterface.FileDiaryWindow;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using Services.Wallet;
using Daltaria.UserInterface.EncryptWindow;
using Daltaria.UserInterface;
using API;

namespace Daltaria
{
    public class SendModel : CryptPageModel
    {
        /// <summary>
        /// Passed as the options argument of the close confirmation dialog.
        /// </summary>
        private const System.Windows.Forms.MessageBoxOptions MessageBoxTopMost = (System.Windows.Forms.MessageBoxOptions)0x40000;

        // fields
        private bool lockInterface;
        private bool showProgressBar;
        private bool showNoAccount;
        private bool showMessage;

        // properties
        public ObservableCollection<SendEmailItem> EmailsList { get; private set; }
        public ObservableCollection<SendEmailItem> EmailsListNoAccount { get; private set; }
        public bool LockInterface
        {
            get
            {
                return lockInterface;
            }

            set
            {
                lockInterface = value;
                OnPropertyChanged(nameof(LockInterface));
            }
        }
        public bool ShowProgressBar
        {
            get
            {
                return showProgressBar;
            }

            set
            {
                showProgressBar = value;
                OnPropertyChanged(nameof(ShowProgressBar));
            }
        }
        public bool ShowNoAccount
        {
            get
            {
                return showNoAccount;
            }

            set
            {
                showNoAccount = value;
                OnPropertyChanged(nameof(ShowNoAccount));
            }
        }
        public string PersonalMessage
        {
            get
            {
                return personalMessage;
            }

            set
            {
                personalMessage = value;
                OnPropertyChanged(nameof(PersonalMessage));
            }
        }

        public bool ShowMessage
        {
            get
            {
                return showMessage;
            }

            set
            {
                showMessage = value;
                OnPropertyChanged(nameof(ShowMessage));
            }
        }

        public string DispatchDuration
        {
            get
            {
                return dispatchDuration;
            }

            set
            {
                dispatchDuration = value;
                OnPropertyChanged(nameof(DispatchDuration));
            }
        }

        /// <summary>
        /// Each read filters again and builds a new list, so it reflects the check boxes at that
        /// moment.
        /// </summary>
        private List<SendEmailItem> CheckedEmailsWithAccount => EmailsList.Where(x => x.IsChecked).ToList();
        private List<SendEmailItem> CheckedEmailsWithoutAccount => EmailsListNoAccount.Where(x => x.IsChecked).ToList();

        public WalletContext WalletContext { get; set; }

        private bool paidDispatchChecked;
        public bool PaidDispatchChecked
        {
            get => paidDispatchChecked;
            set
            {
                paidDispatchChecked = value;
                OnPropertyChanged(nameof(PaidDispatchChecked));
                // The inverted property is computed, so it needs its own notification whenever the
                // flag changes.
                RaisePropertyChanged(nameof(PaidDispatchCheckedInverted));
            }
        }

        public bool PaidDispatchCheckedInverted => !PaidDispatchChecked;


        // buttons
        public System.Windows.Input.ICommand GoToFreeDispatchCommand { get; set; }
        public System.Windows.Input.ICommand ToggleMessageButtonCommand { get; set; }
        public System.Windows.Input.ICommand SendButtonCommandAsync { get; set; }
        public System.Windows.Input.ICommand SendButtonPaidDispatchCommandAsync { get; set; }
        public System.Windows.Input.ICommand SendCloseButtonCommandAsync { get; set; }
        public System.Windows.Input.ICommand GoToPaidDispatchCommandAsync { get; set; }
        public System.Windows.Input.ICommand ShowPaidDispatchDescriptionCommandAsync { get; set; }

        private string personalMessage = string.Empty;
        /// <summary>
        /// Number of days as text, bound to the input; it is parsed with int.Parse wherever an
        /// expiry is needed, so the default gives seven days.
        /// </summary>
        private string dispatchDuration = "7";

        // constructors
        public SendModel(CryptPagesModel parent) : base(parent)
        {
            this.EmailsList = new ObservableCollection<SendEmailItem>();
            this.EmailsListNoAccount = new ObservableCollection<SendEmailItem>();

            GoToFreeDispatchCommand = new RelayCommand(GoToFreeDispatch);
            ToggleMessageButtonCommand = new RelayCommand(ToggleShowMessage);
            SendButtonCommandAsync = new RelayCommandAsync(SendButtonAsync);
            SendButtonPaidDispatchCommandAsync = new RelayCommandAsync(SendButtonPaidDispatchAsync);
            SendCloseButtonCommandAsync = new RelayCommandAsync(SendCloseButtonAsync);
            GoToPaidDispatchCommandAsync = new RelayCommandAsync(GoToPaidDispatchButtonAsync);
            ShowPaidDispatchDescriptionCommandAsync = new RelayCommand(ShowPaidDispatchDescriptionButton);
        }

        // functions
        public void AddEmailsWithAccount(List<string> emails)
        {
            // Replaces the list; every address starts checked, and the current user's entry shows
            // "(Ty)" after it while Email keeps the bare address.
            EmailsList.Clear();
            foreach (string user in emails)
            {
                EmailsList.Add(new SendEmailItem
                {
                    DisplayText = user.Equals(CurrentUser.Email) ? user + "(Ty)" : user,
                    Email = user,
                    IsChecked = true
                });
            }
        }

        public void AddEmailsWithoutAccount(List<string> emails)
        {
            EmailsListNoAccount.Clear();
            foreach (string user in emails)
            {
                EmailsListNoAccount.Add(new SendEmailItem
                {
                    DisplayText = user,
                    Email = user,
                    IsChecked = true
                });
            }

            // The no-account section shows only when at least one such address was added.
            ShowNoAccount = EmailsListNoAccount.Any();
        }

        private async Task SendButtonAsync(object parameter)
        {
            try
            {
                LockInterface = true;
                ShowProgressBar = true;
                // At least one checked address, in either list, is needed.
                if (CheckedEmailsWithAccount.Any() == false && CheckedEmailsWithoutAccount.Any() == false)
                {
                    ErrorMessage = "Nie wybrano żadnych odbiorców.";
                    return;
                }

                // 500 characters are accepted; 501 are rejected with both numbers in the message.
                if (PersonalMessage.Length > 500)
                {
                    ErrorMessage = string.Format("Maksymalna długość wiadomości to {0} znaków, a wprowadzono {1} znaków", 500, PersonalMessage.Length);
                    return;
                }

                // On failure SendAsync has already set ErrorMessage, so the page stays as it is.
                bool sended = await SendAsync();

                if (!sended)
                {
                    return;
                }

                // Pairs each address with whether it has an account, account holders first; a free
                // dispatch carries zero reward and zero cost.
                var dispatchRecord = CheckedEmailsWithAccount.Select(x => new Tuple<string, bool>(x.Email, true)).Concat(CheckedEmailsWithoutAccount.Select(x => new Tuple<string, bool>(x.Email, false))).ToList();
                if (dispatchRecord.Any())
                {
                    // Expiry is now plus DispatchDuration days, so "7" sent at noon expires at
                    // noon seven days later.
                    DispatchItemCollectionManager.AddDispatch(new DispatchItem(Parent.Sharer.LastEncryptedFileName, Parent.Sharer.LastEncryptedFileGUID, DateTime.Now, DateTime.Now.AddDays(int.Parse(DispatchDuration)), dispatchRecord, DispatchEnum.Free, DispatchPaymentEnum.Personal, 0, 0));
                }

                Parent.CurrentPage = CryptPages.SendSuccess;
            }
            finally
            {
                LockInterface = false;
                ShowProgressBar = false;
            }
        }

        private async Task SendButtonPaidDispatchAsync(object parameter)
        {
            try
            {
                ShowProgressBar = true;
                LockInterface = true;
                // Cleared first so an error from an earlier attempt does not linger.
                ErrorMessage = null;
                // Expects WalletContext already set by GoToPaidDispatchButtonAsync; wallet updates
                // stay paused for the whole send and resume in the finally block.
                WalletContext.PauseWalletUpdates();

                if (!VerifyDispatchParameters())
                {
                    return;
                }

                // The current user is dropped from the paid receivers, while the dispatch record
                // below still lists every checked address.
                var receivers = CheckedEmailsWithAccount.Where(item => item.Email != CurrentUser.Email).Concat(CheckedEmailsWithoutAccount).Select(item => item.Email).ToList();
                // The reward goes over as ReceiverReward times 100 cast to int, so 1.25 becomes
                // 125 and any further fraction is cut off.
                APISendInitResponse sendInitResponse = await SendInitEndpoint.PostAsync(WalletContext.CompanyWalletChecked, receivers, int.Parse(DispatchDuration), Parent.Sharer.LastEncryptedFileGUID, Parent.Sharer.LastEncryptedFileName, (int)(WalletContext.ReceiverReward * 100));


                if (!sendInitResponse.Success)
                {
                    ErrorMessage = !string.IsNullOrEmpty(sendInitResponse.Error) ? sendInitResponse.Error : "Brak połączenia z serwerem.";
                    return;
                }

                // Kept in the config once the server accepted the send, before the file goes out.
                Config.Property.SendNoUserDays = int.Parse(DispatchDuration);

                bool sended = await SendAsync();

                if (!sended)
                {
                    return;
                }

                // The confirm step runs only after the file was delivered, using the token from
                // the init response.
                var sendConfirmResponse = await SendConfirmEndpoint.PostAsync(sendInitResponse.ConfirmationToken);

                if (!sendConfirmResponse.Success)
                {
                    ErrorMessage = !string.IsNullOrEmpty(sendConfirmResponse.Error) ? sendConfirmResponse.Error : "Brak połączenia z serwerem.";
                    return;
                }

                var dispatchRecord = CheckedEmailsWithAccount.Select(x => new Tuple<string, bool>(x.Email, true)).Concat(CheckedEmailsWithoutAccount.Select(x => new Tuple<string, bool>(x.Email, false))).ToList();
                // Company or personal payment follows the wallet choice in WalletContext; reward
                // and mail cost are stored as read at this moment.
                DispatchItemCollectionManager.AddDispatch(new DispatchItem(Parent.Sharer.LastEncryptedFileName, Parent.Sharer.LastEncryptedFileGUID, DateTime.Now, DateTime.Now.AddDays(int.Parse(DispatchDuration)), dispatchRecord, DispatchEnum.Paid, WalletContext.CompanyWalletChecked ? DispatchPaymentEnum.Company : DispatchPaymentEnum.Personal, WalletContext.ReceiverReward, WalletContext.MailCost));

                Parent.CurrentPage = CryptPages.SendSuccess;
            }
            finally
            {
                ShowProgressBar = false;
                LockInterface = false;
                WalletContext.ResumeWalletUpdates();
            }
        }

        private async Task SendCloseButtonAsync(object parameter)
        {
            try
            {
                LockInterface = true;

                // The dialog runs on a thread-pool thread through Task.Run, so the awaiting
                // handler does not hold the UI thread while it is open.
                DialogResult result = await Task.Run(() => System.Windows.Forms.MessageBox.Show("Czy napewno chcesz zamknąć aplikację?", "pytanie - daltaria", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, MessageBoxTopMost));

                if (result == DialogResult.Yes)
                    Parent.CloseButtonCommand.Execute(null);
            }
            finally
            {
                LockInterface = false;
            }
        }

        private async Task GoToPaidDispatchButtonAsync(object parameter)
        {
            try
            {
                LockInterface = true;
                ShowProgressBar = true;

                if (CheckedEmailsWithAccount.Any() == false && CheckedEmailsWithoutAccount.Any() == false)
                {
                    ErrorMessage = "Nie wybrano żadnych odbiorców.";
                    return;
                }

                if (CheckedEmailsWithAccount.Count == 1)
                {
                    // Rejects a paid send whose only checked recipient is the current user;
                    // yourself alone fails, yourself plus any other address passes.
                    if (CheckedEmailsWithAccount.Exists(item => item.Email.Equals(CurrentUser.Email)) && CheckedEmailsWithoutAccount.Any() == false)
                    {
                        ErrorMessage = "Nie możesz rozpocząć płatnej wysyłki, gdy jesteś jedynym wybranym odbiorcą.";
                        return;
                    }
                }

                if (PersonalMessage.Length > 500)
                {
                    ErrorMessage = string.Format("Maksymalna długość wiadomości to {0} znaków, a wprowadzono {1} znaków", 500, PersonalMessage.Length);
                    return;
                }

                // The context is made once and reused on later visits, so the receiver count below
                // is set only at creation.
                if (WalletContext == null)
                {
                    var createWalletContextResult = await WalletService.CreateNewWalletContext();

                    if (createWalletContextResult.Item1)
                    {
                        WalletContext = createWalletContextResult.Item2;
                        // Counts checked addresses minus the user's own, e.g. three account
                        // holders including yourself plus two without an account gives four.
                        WalletContext.ReceiverCounter = CheckedEmailsWithAccount.Count + CheckedEmailsWithoutAccount.Count - (CheckedEmailsWithAccount.Exists(item => item.Email.Equals(CurrentUser.Email)) ? 1 : 0);
                        // Turns on refreshing of the wallet data at a five-second interval.
                        WalletContext.EnableAutoUpdate(TimeSpan.FromSeconds(5));
                        OnPropertyChanged(nameof(WalletContext));
                    }
                    else
                    {
                        ErrorMessage = "Nie udało się pobrać informacji na temat stanu portfeli z serwera Daltaria, sprawdź połączenie z Internetem i spróbuj ponownie.";
                        return;
                    }
                }

                Parent.CurrentPage = CryptPages.PaidSend;
            }
            finally
            {
                LockInterface = false;
                ShowProgressBar = false;
            }
        }

        private void ShowPaidDispatchDescriptionButton(object parameter)
        {
            try
            {
                LockInterface = true;

                var descriptionWindow = new PaidSendDescriptionWindow();
                // ShowDialog blocks until the window closes, so the interface stays locked until
                // then.
                descriptionWindow.ShowDialog();
            }
            finally
            {
                LockInterface = false;
            }
        }


        private void GoToFreeDispatch(object parameter)
        {
            // Returns to the free send page.
            Parent.CurrentPage = CryptPages.Send;
        }

        private async Task<bool> SendAsync()
        {
            // Only account holders receive the file through SendMessageEndpoint; the whole output
            // file is read into memory for the upload.
            var recipients = CheckedEmailsWithAccount.Select(user => user.Email).ToList();
            if (recipients.Any())
            {
                try
                {
                    // With no GUID from the last encryption the server gets the string form of
                    // Guid.Empty.
                    string encryptedFileGUID = string.IsNullOrEmpty(Parent.Sharer.LastEncryptedFileGUID) ? Guid.Empty.ToString() : Parent.Sharer.LastEncryptedFileGUID;
                    var response = await SendMessageEndpoint.PostAsync(recipients, PersonalMessage, encryptedFileGUID, Path.GetFileName(Parent.OutputPath), File.ReadAllBytes(Parent.OutputPath));

                    if (!response.Success)
                    {
                        ErrorMessage = !string.IsNullOrEmpty(response.Error) ? response.Error : "Brak połączenia z serwerem.";
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception in the block above, from reading the file or from the request,
                    // becomes the error message and a false result.
                    ErrorMessage = ex.Message;
                    return false;
                }
            }

            // Addresses without an account get an invite and a file record only when the sharer
            // allows sending to them; these calls sit outside the try, so their exceptions reach
            // the caller.
            if (CheckedEmailsWithoutAccount.Any() && Parent.Sharer.SendFileToNoUser)
            {
                await InviteEndpoint.PostAsync(CheckedEmailsWithoutAccount.Select(email => email.Email).ToList(), PersonalMessage);
                await SendController.AddFileAsync(Parent.OutputPath, CheckedEmailsWithoutAccount.Select(email => email.Email).ToList(), RecordType.File, Parent.Sharer.LastEncryptedFileGUID, PersonalMessage);
            }

            // Runs with the account-holder list even when it is empty.
            SendRecordQueue.Sync(recipients);

            // True also when no account holder was checked and nothing was uploaded.
            return true;
        }

        private void ToggleShowMessage(object obj)
        {
            ShowMessage = !ShowMessage;
        }

        private bool VerifyDispatchParameters()
        {
            Regex regexDispatchDurationInt = new Regex("^[0-9]+$");
            // Only digits pass, so "", "-3" or " 7" get the not-a-number message.
            bool isNumber = regexDispatchDurationInt.IsMatch(DispatchDuration);
            if (isNumber)
            {
                Regex regexDispatchDurationIntRange = new Regex("^(([1-9])|([[1-2][0-9])|(30))$");
                // A numeric value the range pattern rejects fails; the message depends on whether
                // it is below 7, e.g. "0" gets the minimum message and "45" the maximum one.
                if (!regexDispatchDurationIntRange.IsMatch(DispatchDuration))
                {
                    if (int.Parse(DispatchDuration) < 7)
                        ErrorMessage = "Minimalny czas trwania kampanii to 1 dni.";
                    else
                        ErrorMessage = "Maksymalny czas trwania kampanii to 30 dni.";

                    return false;
                }
            }
            else
            {
                ErrorMessage = "Czas trwania kampani musi być liczbą.";
                return false;
            }

            return true;
        }

        public void OnExit()
        {
            // Disposes the wallet context only if the paid path created one.
            WalletContext?.Dispose();
        }
    }
}
