/*
 * Keeps region, credentials, sender and message texts together; Assign copies them from another
 * instance, and InsertFileNameToSubject fills the subject's placeholder with a file name.
 */
namespace Shared.DataTypes
{
    public class SESConfig
    {
        public string RegionSystemName { get; set; }
        public string AccessKey { get; set; }
        public string SecretKey { get; set; }
        public string SessionToken { get; set; }
        public string FromName { get; set; }
        public string FromEmail { get; set; }
        public string MessageSubject { get; set; }
        public string MessageTextBody { get; set; }
        public string MessageHtmlBody { get; set; }
        /// <summary>
        /// Copies all nine properties from config, overwriting current values; a null config
        /// throws.
        /// </summary>
        public void Assign(SESConfig config)
        {
            RegionSystemName = config.RegionSystemName;
            AccessKey = config.AccessKey;
            SecretKey = config.SecretKey;
            SessionToken = config.SessionToken;
            FromName = config.FromName;
            FromEmail = config.FromEmail;
            MessageSubject = config.MessageSubject;
            MessageTextBody = config.MessageTextBody;
            MessageHtmlBody = config.MessageHtmlBody;
        }
        public void InsertFileNameToSubject(string fileName)
        {
            // Replaces every %%FILENAME%% in place, e.g. "Report %%FILENAME%%" with "a.pdf"
            // becomes "Report a.pdf"; later calls find no marker left.
            MessageSubject = MessageSubject.Replace("%%FILENAME%%", fileName);
        }
    }
}
