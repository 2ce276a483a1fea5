using System.Linq;
using System.Configuration;

namespace At.Soldera.Sms2.Shared.Utils.Configuration
{
    // this configuration element represents an external application				
	[ConfigurationCollection(typeof(ExternalApplicationElement))]
	public class ExternalApplicationElementCollection : ConfigurationElementCollection
	{
		public ExternalApplicationElement[] AllIds
		{
			get { return BaseGetAllKeys().Cast<ExternalApplicationElement>().ToArray(); }
		}

		protected override ConfigurationElement CreateNewElement()
		{
			return new ExternalApplicationElement();
		}

		/// <summary>
		/// The element itself is the key, which lets AllIds cast the keys back to elements.
		/// </summary>
		protected override object GetElementKey(ConfigurationElement element)
		{
			return (ExternalApplicationElement)element;
		}
	}

	/// <summary>
	/// This class represent an External Application element definition in the configuration file
	/// An External Application can be either embedded (SMS II SSD) or launched in a seperate window.
	/// </summary>
	public class ExternalApplicationElement : ConfigurationElement
	{
		// Either chose ApplicationInProcess or ApplicationInExternalProc
		[ConfigurationProperty("mode", IsRequired = true)]
		public ExternalApplicationMode Mode
		{
			// Read as an ExternalApplicationMode; text outside that enum fails when the
			// configuration is loaded.
			get { return (ExternalApplicationMode) this["mode"]; }
			set { this["mode"] = value; }
		}

		// holds the path to the extetanal application
		[ConfigurationProperty("path", IsRequired = true)]
		public string Path
		{
			get { return (string) this["path"]; }
			set { this["path"] = value; }
		}


		/// <summary>
		/// The string default is converted to the bool true when the attribute is absent.
		/// </summary>
		[ConfigurationProperty("isembedded", IsRequired = false, DefaultValue = "true")]
		public bool IsEmbedded
		{
			get { return (bool) this["isembedded"]; }
			set { this["isembedded"] = value; }
		}


		[ConfigurationProperty("args", IsRequired = false, DefaultValue = "")]
		public string Args
		{
			// Empty string when the attribute is absent.
			get { return (string) this["args"]; }
			set { this["args"] = value; }
		}

		// this property holds the text that should be displayed for this external application in the sms toolbox.
		[ConfigurationProperty("text", IsRequired = true)]
		public string Text
		{
			get { return (string) this["text"]; }
			set { this["text"] = value; }
		}
	}
}
