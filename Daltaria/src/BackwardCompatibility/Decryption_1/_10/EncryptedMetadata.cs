/*
 * Models for the decrypted metadata JSON of version 1 and 1.1 files, each holding a DocumentID.
 */
namespace Daltaria.BackwardCompatibility.Decryption_1._10
{
    public class EncryptedMetadata_1
    {
        public string DocumentID { get; set; }
    }

    public class EncryptedMetadata_1_1
    {
        public string DocumentID { get; set; }
    }
}
