using System.Linq;
using System.Configuration;

namespace At.Soldera.Sms2.Shared.Utils.Configuration
{
	[ConfigurationCollection(typeof(SmsObjectIdElement))]
	public class ThumbnailTriggerCollection : ConfigurationElementCollection
	{
		public ThumbnailTriggerElement[] AllIds
		{
		    get
		    {
                return BaseGetAllKeys().Cast<ThumbnailTriggerElement>().ToArray();
            }
		}

		protected override ConfigurationElement CreateNewElement()
		{
		    return new ThumbnailTriggerElement();
		}

		/// <summary>
		/// The element itself is the key, so BaseGetAllKeys returns the elements and the cast in
		/// AllIds holds; change both together.
		/// </summary>
		protected override object GetElementKey(ConfigurationElement element)
		{
		    return (ThumbnailTriggerElement) element;
		}
	}

    // this configuration element represents a device to which we have to refresh the thumbnail.
    // lists of connection uris are available, in order to make configuration of redundant networks possible.
    public class ThumbnailTriggerElement : SmsObjectIdElement
	{
		/// <summary>
		/// Optional; several uris per trigger let one device be reached over redundant networks.
		/// </summary>
		[ConfigurationProperty("uris", IsRequired = false)]
		public UriElementCollection Uris
		{
			get
			{
				return (UriElementCollection)this["uris"];
			}
			set
			{
				this["uris"] = value;
			}
		}
	}

	// this configuration element represents settings that are related to the thumbnail cache.
	public class ThumbnailElement : ConfigurationElement
	{
		// reference to a set of one or more Sms2 Devices for which thumbnails have to be cached.
		[ConfigurationProperty("thumbnailTriggers", IsRequired = false)]
		public ThumbnailTriggerCollection ThumbnailTriggers
		{
			get { return (ThumbnailTriggerCollection)this["thumbnailTriggers"]; }
			set { this["thumbnailTriggers"] = value; }
		}
	}
}
