/*
 * Binds one WCF endpoint entry of the application configuration to typed properties, and each
 * property reads and writes the base element's indexer by attribute name. Only serverPort is
 * required. The others fall back to their declared defaults when the attribute is absent.
 * EncryptionMode is the one property that guards its read: it logs a warning and falls back to
 * None when the stored value cannot be cast to WcfEncryptionMode.
 */
using System;
using System.Configuration;
using System.Reflection;
using log4net;

using At.Soldera.Sms2.Shared.Utils.WCF;


namespace At.Soldera.Sms2.Shared.Utils.Configuration
{
    public class WcfElement : ConfigurationElement
    {
        [ConfigurationProperty("serverPort", IsRequired = true)]
        public int ServerPort
        {
            get { return (int)this["serverPort"]; }
            set { this["serverPort"] = value; }
        }

        [ConfigurationProperty("name", IsRequired = false)]
        public string Name
        {
            get { return (string)this["name"]; }
            set { this["name"] = value; }
        }

        [ConfigurationProperty("serverIp", IsRequired = false, DefaultValue = "127.0.0.1")]
        [StringValidator(MinLength = 3, MaxLength = 15,  InvalidCharacters = "~!@#$%^&*()[]{}/;'\"|\\")]
        public string ServerIp
        {
            get { return (string)this["serverIp"]; }
            set { this["serverIp"] = value; }
        }

        /// <summary>
        /// Reads and writes the same "name" attribute as Name, so both properties always return the
        /// same value. This one adds a character validator and an empty default.
        /// </summary>
        [StringValidator(InvalidCharacters = "~!#$%^&*()[]{}/;'\"|\\")]
        [ConfigurationProperty("name", IsRequired = false, DefaultValue = "")]
        public string ServiceName
        {
            get { return (string)this["name"]; }
            set { this["name"] = value; }
        }


        /// <summary>
        /// Shared by every instance. The logger is named after WcfElement, found through reflection
        /// on the current method.
        /// </summary>
        public static readonly ILog Logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        [ConfigurationProperty("reconnectTime", IsRequired = false, DefaultValue = 10000)]
        public int ReconnectTime
        {
            get { return (int)this["reconnectTime"]; }
            set { this["reconnectTime"] = value; }
        }


        [ConfigurationProperty("encryptionMode", IsRequired = false, DefaultValue = "None")]
        public WcfEncryptionMode EncryptionMode
        {
            get
            {
                // A failed cast is caught here instead of reaching the caller, so a bad setting
                // gives WcfEncryptionMode.None and a log entry instead of an exception.
                WcfEncryptionMode encryptionMode;
                try
                {
                    encryptionMode = (WcfEncryptionMode)this["encryptionMode"];
                }
                catch (Exception exception)
                {
                    Logger.Warn("EncryptionMode is invalid !", exception);
                    encryptionMode = WcfEncryptionMode.None;
                }

                return encryptionMode;
            }
            set
            {
                this["encryptionMode"] = value;
            }
        }

        [ConfigurationProperty("serverCertificate", IsRequired = false, DefaultValue = "AvaSys")]
        public string ServerCertificate
        {
            get { return (string)this["serverCertificate"]; }
            set { this["serverCertificate"] = value; }
        }

        [ConfigurationProperty("receiveTimeOut", IsRequired = false, DefaultValue = 60)]
        public int ReceiveTimeOut
        {
            get { return (int)this["receiveTimeOut"]; }
            set { this["receiveTimeOut"] = value; }
        }

        [ConfigurationProperty("channelCreationUsingOwnThread", IsRequired = false, DefaultValue = true)]
        public bool ChannelCreationUsingOwnThread
        {
            get { return (bool)this["channelCreationUsingOwnThread"]; }
            set { this["channelCreationUsingOwnThread"] = value; }
        }
    }
}
