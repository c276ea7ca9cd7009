namespace Daltaria.Service.NoAccountSend
{
    public enum SendToRecordRemoveStatus
    {
        /// <summary>
        /// None is 0 and is the default. Inserting a member shifts the values of all members after
        /// it.
        /// </summary>
        None,
        RecordExpired, // kod czasowy/daty przeterminowane/nieprawidłowe
        MaxSendAttemptsReached, // wyczerpano limit ponowień wysłania
        SendToEmpty, // brak odbiorców
        WrongChecksum,
        Error,
    }
}
