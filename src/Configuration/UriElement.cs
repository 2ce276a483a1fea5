/*
 * Holds a single required uri attribute, exposed as a Uri, for one configured connection address.
 */
using System;
using System.Configuration;

namespace At.Soldera.Sms2.Shared.Utils.Configuration
{
	public class UriElement : ConfigurationElement
	{
		[ConfigurationProperty("uri", IsRequired = true, DefaultValue = "")]
		public Uri Uri
		{
			get { return (Uri)this["uri"]; }
			set { this["uri"] = value; }
		}
	}
}
