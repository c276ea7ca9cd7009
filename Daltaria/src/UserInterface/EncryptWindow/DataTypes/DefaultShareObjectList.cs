/*
 * Keeps the default share recipients as a JSON array of emails in a config property, saving config
 * after each Set or Clear; Get yields null, not an empty list, when nothing is stored.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace Daltaria.UserInterface.EncryptWindow.DataTypes
{
	public class DefaultShareObjectList
	{
		public static List<string> Get()
		{
			return !string.IsNullOrEmpty(Config.Property.DefaultShareList) ? JsonConvert.DeserializeObject<List<string>>(Config.Property.DefaultShareList) : null;
		}

		public static void Set(List<SharableItem> default_list)
		{
			Config.Property.DefaultShareList = JsonConvert.SerializeObject(default_list.Select(item => item.Email));
			Config.Save();
		}

		public static void Clear()
		{
			Config.Property.DefaultShareList = null;
			Config.Save();
		}
	}
}
