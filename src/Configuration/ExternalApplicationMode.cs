namespace At.Soldera.Sms2.Shared.Utils.Configuration
{
    // how an external application runs: embedded in this process or in a process of its own.
    public enum ExternalApplicationMode
    {
        ApplicationInProcess,
        ApplicationInExternalProc
    }
}
