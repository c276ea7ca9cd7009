namespace Daltaria.Service.NoAccountSend
{
    public enum SendToSendStatus
    {
        /// <summary>
        /// None is 0, so an unset send status reads as None, not Fail.
        /// </summary>
        None,
        Success, // wszyscy odbiorcy otrzymali wiadomość
        PartialSuccess, // wysłano do co najmniej 1 odbiorcy
        Fail,
    }
}
