/*
 * JSON model of the unencrypted metadata; JsonProperty maps each property to a one-letter key, so
 * the JSON uses "u", "i", "d", "e" and "t" instead of property names.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Daltaria.BackwardCompatibility.Decryption_1._10
{
	public class PlainMetadata
	{           
		[JsonProperty(PropertyName = "u")]
		public string UId { get; set; }
		[JsonProperty(PropertyName = "i")]
		public List<string> Ids { get; set; }
		[JsonProperty(PropertyName = "d")]
		public bool IsDirectory { get; set; }
		[JsonProperty(PropertyName = "e")]
		public string Extension { get; set; }
		[JsonProperty(PropertyName = "t")]
		public bool IsTracking { get; set; }
	}
}
