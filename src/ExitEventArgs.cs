/*
 * Event data with a single settable Restart flag for handlers to read.
 */
namespace At.Soldera.Sms2.Shared.Utils 
{
	using System;
	
    public class ExitEventArgs : EventArgs
    {
        public bool Restart { get; set; }
    }
}
