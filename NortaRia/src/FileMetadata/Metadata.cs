/*
 * Describes an encrypted file's metadata, serialized as compact JSON that the encryptor stores in
 * the file and the decryptor parses back from the native library. Clone gives an independent copy.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace NortaRia.FileMetadata
{
    public class Metadata : ICloneable
    {
        /// <summary>
        /// Each new instance gets a fresh GUID and the current time; when parsed from JSON, values
        /// present in the text replace these defaults.
        /// </summary>
        public Guid FileGUID { get; set; } = Guid.NewGuid();
        public DateTimeOffset CreatedAt { get; set; } = DateTimeOffset.Now;
        public long FileSize { get; set; } = 0;
        public string FileName { get; set; } = string.Empty;
        public List<string> SharedWith { get; set; } = new List<string>();
        public CreatorInformations? CreatorInformations { get; set; }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this, Formatting.None);
        }

        /// <summary>
        /// Returns null when the JSON text is the literal null.
        /// </summary>
        public static Metadata? FromJson(string json)
        {
            return JsonConvert.DeserializeObject<Metadata>(json);
        }

        /// <summary>
        /// The list and creator record are rebuilt so edits to the copy never touch the original; a
        /// null creator stays null.
        /// </summary>
        public object Clone()
        {
            return new Metadata()
            {
                FileGUID = this.FileGUID,
                CreatedAt = this.CreatedAt,
                FileSize = this.FileSize,
                FileName = this.FileName,
                SharedWith = new(this.SharedWith),
                CreatorInformations = this.CreatorInformations == null ? null : new CreatorInformations(
                    this.CreatorInformations.FirstName,
                    this.CreatorInformations.LastName,
                    this.CreatorInformations.Email,
                    this.CreatorInformations.GUID
                    )
            };
        }

    }

    public class CreatorInformations
    {
        public CreatorInformations(string? firstName, string? lastName, string? email, string? guid)
        {
            FirstName = firstName;
            LastName = lastName;
            Email = email;
            GUID = guid;
        }

        public string? FirstName { get; set; }
        public string? LastName { get; set; }
        public string? Email { get; set; }
        public string? GUID { get; set; }
    }
}
