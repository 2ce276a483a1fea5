namespace At.Soldera.Sms2.Shared.Utils.WCF
{
    /// <summary>
    /// How a WCF endpoint encrypts its traffic.
    /// </summary>
    public enum WcfEncryptionMode
    {
        None
    }
}
