/*
 * Keeps a bindable view of one wallet, personal or company, filled from the server's wallet
 * status, and works out whether sending to a number of receivers is affordable. Initialize fetches
 * the first status, and EnableAutoUpdate then refreshes it from a timer. Each status goes through
 * UpdateChoosenWallet, which copies the chosen wallet's amounts into properties whose setters
 * raise change events for every value derived from them. Switching wallets through the two Checked
 * properties reloads the amounts from the last status and restores the server's default reward.
 */
using API.Endpoints;
using API.Responses;
using Services.NotifyHandler;

using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace Services.Wallet
{
    public class WalletContext : BaseNotifyClass, IDisposable
    {
        private Timer _walletUpdateTimer;
        /// <summary>
        /// 1 while a timer fetch is in progress, 0 otherwise.
        /// </summary>
        private int _timerCallbackRunning;
        /// <summary>
        /// Kept so ResumeWalletUpdates restarts with the interval given to EnableAutoUpdate.
        /// </summary>
        private TimeSpan _walletUpdateInterval;

        /// <summary>
        /// Last fetched status, failed ones included; UpdateChoosenWallet reads it without a null
        /// check, so the wallet must not be switched before Initialize has run.
        /// </summary>
        private APIWalletStatusResponse _walletStatusResponse;

        public bool _companyWalletAccess = false;
        public bool CompanyWalletAccess { get => _companyWalletAccess; set { _companyWalletAccess = value; OnPropertyChanged(nameof(CompanyWalletAccess)); } }

        private bool _companyWalletChecked = false;
        public bool PersonalWalletChecked
        {
            // Any change also sets CompanyWalletChecked to the opposite and reloads the amounts
            // with the default reward; company access is checked only in CompanyWalletChecked.
            get => _personalWalletChecked; set
            {
                if (value != _personalWalletChecked)
                {
                    _companyWalletChecked = !value;
                    _personalWalletChecked = value;

                    OnPropertyChanged(nameof(PersonalWalletChecked));
                    OnPropertyChanged(nameof(CompanyWalletChecked));

                    _choosenWalletType = value ? WalletTypeEnum.Personal : WalletTypeEnum.Company;

                    UpdateChoosenWallet(false);
                }
            }
        }
        public bool CompanyWalletChecked
        {
            get => _companyWalletChecked; set
            {
                // Ignored without company access, so the choice stays personal.
                if (this.CompanyWalletAccess && value != _companyWalletChecked)
                {
                    _companyWalletChecked = value;
                    _personalWalletChecked = !value;

                    OnPropertyChanged(nameof(CompanyWalletChecked));
                    OnPropertyChanged(nameof(PersonalWalletChecked));

                    _choosenWalletType = value ? WalletTypeEnum.Company : WalletTypeEnum.Personal;

                    UpdateChoosenWallet(false);
                }
            }
        }

        /// <summary>
        /// Starts on the personal wallet, matching the two flags' initial values.
        /// </summary>
        private WalletTypeEnum _choosenWalletType = WalletTypeEnum.Personal;
        private bool _personalWalletChecked = true;

        private double _totalBalance = 0;
        public double TotalBalance
        {
            // Balance setters notify on every set; the cost setters below notify only on change.
            get => _totalBalance; set
            {
                _totalBalance = value;

                OnPropertyChanged(nameof(TotalBalance));
                OnPropertyChanged(nameof(AvailableBalance));
                OnPropertyChanged(nameof(PostDispatchAvailableBalance));
                OnPropertyChanged(nameof(CanSend));
                OnPropertyChanged(nameof(CanSendInverted));
            }
        }

        private double _blockedBalance = 0;
        public double BlockedBalance
        {
            get => _blockedBalance; set
            {
                _blockedBalance = value;

                OnPropertyChanged(nameof(BlockedBalance));
                OnPropertyChanged(nameof(AvailableBalance));
                OnPropertyChanged(nameof(PostDispatchAvailableBalance));
                OnPropertyChanged(nameof(CanSend));
                OnPropertyChanged(nameof(CanSendInverted));
            }
        }

        private double _operatorTax = 0;
        public double OperatorTax
        {
            get => _operatorTax; set
            {
                if (_operatorTax != value)
                {
                    _operatorTax = value;

                    OnPropertyChanged(nameof(OperatorTax));
                    OnPropertyChanged(nameof(MailCost));
                    OnPropertyChanged(nameof(TotalDispatchCost));
                    OnPropertyChanged(nameof(PostDispatchAvailableBalance));
                    OnPropertyChanged(nameof(CanSend));
                    OnPropertyChanged(nameof(CanSendInverted));
                }
            }
        }

        private double _receiverReward = 0;
        public double ReceiverReward
        {
            get => _receiverReward; set
            {
                if (_receiverReward != value)
                {
                    _receiverReward = value;

                    OnPropertyChanged(nameof(ReceiverReward));
                    OnPropertyChanged(nameof(MailCost));
                    OnPropertyChanged(nameof(TotalDispatchCost));
                    OnPropertyChanged(nameof(PostDispatchAvailableBalance));
                    OnPropertyChanged(nameof(CanSend));
                    OnPropertyChanged(nameof(CanSendInverted));
                }
            }
        }

        private string _receiverRewardInput;
        public string ReceiverRewardInput
        {
            // With no stored text the current reward is shown, so setting null makes the box show
            // the reward.
            get => _receiverRewardInput ?? ReceiverReward.ToString(); set
            {
                if (value == null)
                {
                    _receiverRewardInput = null;
                    OnPropertyChanged(nameof(ReceiverRewardInput));
                    return;
                }

                // Commas become dots, so "1,5" turns into "1.5" and sets ReceiverReward to 1.5
                // under the invariant culture.
                var tmpValue = value.Replace(",", ".");

                if (Regex.IsMatch(tmpValue, @"^(\d+[.]\d+)$") || Regex.IsMatch(tmpValue, @"^(\d+)$"))
                {
                    double reward = double.Parse(tmpValue, CultureInfo.InvariantCulture);
                    if (reward >= 0)
                    {
                        _receiverRewardInput = tmpValue;
                        ReceiverReward = reward;
                    }
                }

                // A trailing dot such as "2." or empty text is kept so typing can go on, but the
                // reward keeps its last value.
                if (Regex.IsMatch(tmpValue, @"^(\d+[.])$") || string.IsNullOrEmpty(tmpValue))
                {
                    _receiverRewardInput = tmpValue;
                }

                // Raised even for rejected text; "abc" or "-1" leaves the stored text and the
                // reward unchanged.
                OnPropertyChanged(nameof(ReceiverRewardInput));
            }
        }

        private int _receiverCounter;
        public int ReceiverCounter
        {
            get => _receiverCounter; set
            {
                if (_receiverCounter != value)
                {
                    _receiverCounter = value;

                    OnPropertyChanged(nameof(ReceiverCounter));
                    OnPropertyChanged(nameof(TotalDispatchCost));
                    OnPropertyChanged(nameof(PostDispatchAvailableBalance));
                    OnPropertyChanged(nameof(CanSend));
                    OnPropertyChanged(nameof(CanSendInverted));
                }
            }
        }

        /// <summary>
        /// Example: balance 100, blocked 20, tax 1 and reward 0.5 give a mail cost of 1.5. Then 40
        /// receivers cost 60 and leave 80 − 60 = 20, so CanSend is true, while 60 receivers cost 90
        /// and leave −10.
        /// </summary>
        public double MailCost { get => OperatorTax + ReceiverReward; }
        public double TotalDispatchCost { get => ReceiverCounter * MailCost; }
        public double AvailableBalance { get => TotalBalance - BlockedBalance; }
        public double PostDispatchAvailableBalance { get => AvailableBalance - TotalDispatchCost; }
        public bool CanSend { get => PostDispatchAvailableBalance >= 0; }
        public bool CanSendInverted { get => !CanSend; }

        public WalletContext() { }

        public async Task<bool> Initialize()
        {
            // On failure nothing is applied and false is returned.
            _walletStatusResponse = await WalletStatusEndpoint.PostAsync();
            if (_walletStatusResponse.Success)
            {
                UpdateChoosenWallet(false);
            }
            return _walletStatusResponse.Success;
        }

        public void EnableAutoUpdate(TimeSpan walletUpdateInterval)
        {
            // Only the first call creates the timer, which fires at once and then every interval;
            // later calls are ignored, even with another interval.
            if (_walletUpdateTimer == null)
            {
                _timerCallbackRunning = 0;
                _walletUpdateInterval = walletUpdateInterval;

                _walletUpdateTimer = new Timer(UpdateWalletBackgroundJob, null, TimeSpan.Zero, walletUpdateInterval);
            }
        }

        public void PauseWalletUpdates()
        {
            // Infinite due time and period stop callbacks; without a timer both methods do
            // nothing.
            _walletUpdateTimer?.Change(Timeout.Infinite, Timeout.Infinite);
        }

        public void ResumeWalletUpdates()
        {
            _walletUpdateTimer?.Change(TimeSpan.Zero, _walletUpdateInterval);
        }

        /// <summary>
        /// With autoUpdate true, balances and tax follow the server but the reward and the text
        /// being typed are kept; with false the server's default reward is restored and the input
        /// cleared.
        /// </summary>
        private void UpdateChoosenWallet(bool autoUpdate)
        {
            switch (_choosenWalletType)
            {
                case WalletTypeEnum.Personal:
                    // Server amounts come in hundredths: a balance of 12345 becomes 123.45.
                    TotalBalance = ((double)_walletStatusResponse.PersonalBalance / 100);
                    BlockedBalance = ((double)_walletStatusResponse.PersonalBlocked / 100);
                    // Tax is the message cost minus the reward: cost 150 and reward 50 give a tax
                    // of 1.00 and a default reward of 0.50.
                    OperatorTax = ((double)(_walletStatusResponse.PersonalMsgCost - _walletStatusResponse.PersonalMsgReward) / 100);
                    ReceiverReward = autoUpdate ? ReceiverReward : ((double)_walletStatusResponse.PersonalMsgReward / 100);
                    break;
                case WalletTypeEnum.Company:
                    TotalBalance = ((double)_walletStatusResponse.CompanyBalance / 100);
                    BlockedBalance = ((double)_walletStatusResponse.CompanyBlocked / 100);
                    OperatorTax = ((double)(_walletStatusResponse.CompanyMsgCost - _walletStatusResponse.CompanyMsgReward) / 100);
                    ReceiverReward = autoUpdate ? ReceiverReward : ((double)_walletStatusResponse.CompanyMsgReward / 100);
                    break;
            }

            CompanyWalletAccess = _walletStatusResponse.CompanyAccess;
            ReceiverRewardInput = autoUpdate ? ReceiverRewardInput : null;
        }

        /// <summary>
        /// Runs on a thread pool thread, and the flag, checked and set in one step, skips a tick
        /// while an earlier request is still pending.
        /// </summary>
        private async void UpdateWalletBackgroundJob(object state)
        {
            // Exchange returns the old value, so only a call that finds 0 goes on.
            if (Interlocked.Exchange(ref _timerCallbackRunning, 1) == 1)
            {
                return;
            }

            try
            {
                _walletStatusResponse = await WalletStatusEndpoint.PostAsync();
                if (_walletStatusResponse.Success)
                {
                    UpdateChoosenWallet(true);
                }
            }
            finally
            {
                // Cleared in finally, so a failed or throwing request does not block later ticks.
                _timerCallbackRunning = 0;
            }
        }

        public void Dispose()
        {
            // Stops future ticks first; a callback already running is not waited for.
            PauseWalletUpdates();
            _walletUpdateTimer?.Dispose();
        }
    }
}
