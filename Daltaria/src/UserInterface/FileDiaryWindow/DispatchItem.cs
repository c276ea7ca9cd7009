using Enums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Daltaria.UserInterface.FileDiaryWindow
{
	/// <summary>
	/// Diary entry for one sent file. It is stored through Json.NET, so its public settable
	/// properties are its saved form.
	/// </summary>
	public class DispatchItem
	{
		public string FileName { get; set; }
		public string FileGUID { get; set; }
		public DateTime CreationDate { get; set; }
		public DateTime ExpirationDate { get; set; }
		public ObservableCollection<Receiver> Receivers { get; set; }
		public int ReceiverCounter { get; set; }
		public DispatchEnum DispatchType { get; set; }
		public string DispatchTypeStr => DispatchType.Description();
		public bool ShowRegisteredDispatchDetails => DispatchType == DispatchEnum.Paid;
		public RegisteredDispatchExtension RegisteredDispatch { get; set; }
		public bool IsValid { get; set; }
		public string ValidIcon
		{
			get
			{
				if (IsValid)
				{
					return "CheckboxMarkedCircle";
				}
				else
				{
					return "RemoveCircle";
				}
			}
		}
		public string ValidIconToolTip
		{
			get
			{
				if (IsValid)
				{
					return "Wysyłka oczekująca.";
				}
				else
				{
					return "Czas oczekiwania upłyną.";
				}
			}
		}
		//Default jest po to tylko bo json tego chce do deserializacji
		public DispatchItem()
		{
		}
		/// <summary>
		/// Each receiver is an email plus whether that person has an account. Account holders count
		/// as sent at once with the current time; the others stay pending. A new entry always
		/// starts valid.
		/// </summary>
		public DispatchItem(string file_name, string file_guid, DateTime creation_date, DateTime expiration_date, List<Tuple<string, bool>> receivers, DispatchEnum dispatch_type, DispatchPaymentEnum dispatch_payment, double receiver_reward, double single_message_cost)
		{
			FileName = file_name;
			FileGUID = file_guid;
			CreationDate = creation_date;
			ExpirationDate = expiration_date;
			// Fixed when the entry is created. Later updates do not change it.
			ReceiverCounter = receivers.Count;
			DispatchType = dispatch_type;
			if (DispatchType == DispatchEnum.Paid)
			{
				RegisteredDispatch = new RegisteredDispatchExtension()
				{
					ReceiverReward = receiver_reward,
					SingleMessageCost = single_message_cost,
					DispatchPaymentType = dispatch_payment
				};
			}
			Receivers = new ObservableCollection<Receiver>(receivers.Select(x => new Receiver()
			{
				Person = new User()
				{
					Email = x.Item1,
					Icon = x.Item2 ? IconEnum.Account : IconEnum.NoAccount,
				},
				DispatchStatus = new Status()
				{
					SentDate = x.Item2 ? DateTime.Now.ToString() : string.Empty,
					//Podany użytkownik ma konto i nie wysłano mu pliku, to jeszcze nie jest zakończone.
					Icon = x.Item2 ? IconEnum.Check : IconEnum.DispatchValid
				}
			}));
			IsValid = true;
		}
		/// <summary>
		/// Użycie w przypadku uaktualnienie wysyłki dla przekazanych emaili (FilesSent)
		/// </summary>
		/// <param name="receivers"></param>
		public void UpdateReceivers(List<Tuple<string, bool>> receivers)
		{
			// An expired entry is never updated again.
			if (!IsValid)
			{
				return;
			}
			receivers.ForEach(x =>
			{
				// The email match is exact and case-sensitive. Emails that are not on the list are
				// ignored.
				var receiver = Receivers.FirstOrDefault(y => y.Person.Email == x.Item1);
				if (receiver != null)
				{
					receiver.Person.Icon = IconEnum.Account;
					receiver.DispatchStatus.Icon = IconEnum.Check;
					receiver.DispatchStatus.SentDate = DateTime.Now.ToString();
				}
			});
			// Past ExpirationDate the entry expires, and its pending receivers are closed.
			UpdateReceivers();
		}
		/// <summary>
		/// Użycie w przypadku sprawdzenia, czy czas oczekiwania nie minął jeżeli WSZYSCY nie zostali jeszcze przypisani.
		/// </summary>
		public void UpdateReceivers()
		{
			if (!IsValid)
			{
				return;
			}
			// A time equal to ExpirationDate does not expire the entry here. On expiry, only
			// pending receivers become Close; those already sent keep Check.
			if (DateTime.Compare(DateTime.Now, ExpirationDate) > 0)
			{
				IsValid = false;
				foreach (var item in Receivers.Where(receiver => receiver.DispatchStatus.Icon == IconEnum.DispatchValid)) {
					item.DispatchStatus.Icon = IconEnum.Close;
				}
			}
		}
	}
}
