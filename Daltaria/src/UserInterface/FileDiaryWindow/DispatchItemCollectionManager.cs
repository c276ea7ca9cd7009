using Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Services.Storage;
using Daltaria.User.Account;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Daltaria.UserInterface.FileDiaryWindow
{
	/// <summary>
	/// Keeps each user's diary under the key "dispatch_diary_st", with the newest entries first.
	/// </summary>
	public static class DispatchItemCollectionManager
	{
		// Set when the stored diary could not be read or parsed, so Save does not overwrite it.
		private static bool keepStoredDiary;

		public static void AddDispatch(DispatchItem item)
		{
			// Each call reads storage again, so expiry is applied to existing entries before the
			// new one is inserted.
			var dispatches = Load();
			dispatches.Insert(0, item); //Nowe wysyłki zaczynają się od indeksu 0
			Save(dispatches);
		}
		public static ObservableCollection<DispatchItem> Load()
		{
			keepStoredDiary = false;
			try
			{
				//Odczyt z pliku
				var data = ItemStorageService.ReadItemData("dispatch_diary_st", CurrentUser.Id);
				//Odczyt JSONa
				var dispatches = new ObservableCollection<DispatchItem>(JsonConvert.DeserializeObject<ObservableCollection<DispatchItem>>(data));
				// Expiry is applied on every load. It is stored only if the caller saves.
				ExpireUpdate(dispatches);
				return dispatches;
			}
			catch (ArgumentNullException)
			{
				//Nie istnieje dyspozycja lub jest pusta - jest ona tworzona przy wychodzeniu z programu.
				return new ObservableCollection<DispatchItem>();
			}
			catch (Exception)
			{
				keepStoredDiary = true;
				return new ObservableCollection<DispatchItem>();
			}
		}
		public static void Save(ObservableCollection<DispatchItem> dispatches)
		{
			if (keepStoredDiary)
			{
				return;
			}
			//Tworzenie zserializowanego json
			var serializedData = JsonConvert.SerializeObject(dispatches);
			ItemStorageService.WriteItemData("dispatch_diary_st", CurrentUser.Id, serializedData);
		}
		public static void ExpireUpdate(ObservableCollection<DispatchItem> dispatches)
		{
			foreach (var item in dispatches)
			{
				item.UpdateReceivers();
			}
		}
		/// <summary>
		/// Every given email is marked as a delivered account holder. An unknown GUID still saves
		/// the diary, together with the expiry changes made by Load.
		/// </summary>
		public static void UpdateDispatch(string file_guid, List<string> emails)
		{
			var dispatches = Load();
			var dispatch = dispatches.FirstOrDefault(x => x.FileGUID == file_guid);
			dispatch?.UpdateReceivers(emails.Select(x => new Tuple<string, bool>(x, true)).ToList());
			Save(dispatches);
		}
	}
}
