/*
 * Kinds of action that a tracking record can describe.
 */
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Daltaria.Service.Tracking
{
    public enum RecordActionType
    {
        Encryption,
        Decryption,
        Sending
    }
}
