using System;
using System.ComponentModel;
using System.Configuration;
using System.Runtime.CompilerServices;
using log4net;

namespace At.Soldera.Sms2.Shared.Utils.Configuration
{
    // this configuration element represents debug settings
	public class DebugElement : ConfigurationElement, INotifyPropertyChanged
    {
        private static readonly ILog logger = LogManager.GetLogger(typeof(DebugElement));
        /// <summary>
        /// Raised only by the setters of showDebugTooltip, decryptVideo, disableLicense,
        /// showLocalWebcams, showCameraState, preloadMediaSource and screensToIgnore; the other
        /// setters change their values without notifying.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        // not used at the moment
		[ConfigurationProperty("idleTime", IsRequired = false, DefaultValue = 120)]
		public int IdleTime
		{
            get { return (int) this["idleTime"]; }
            set { this["idleTime"] = value; }
        }

        // not used at the moment
		[ConfigurationProperty("autoDumpThreshold", IsRequired = false, DefaultValue = UInt64.MaxValue)]
		public ulong AutoDumpThreshold
		{
			// Default UInt64.MaxValue, the largest value an ulong can hold.
			get { return (ulong)this["autoDumpThreshold"]; }
			set { this["autoDumpThreshold"] = value; }
		}

        // not used at the moment
		[ConfigurationProperty("gfxDirectX", IsRequired = false, DefaultValue = true)]
        public bool GfxDirectX
        {
            get { return (bool)this["gfxDirectX"]; }
            set { this["gfxDirectX"] = value; }
        }

        // not used at the moment
		[ConfigurationProperty("pixelWiseScrolling", IsRequired = false, DefaultValue = true)]
		public bool PixelWiseScrolling
		{
			get { return (bool)this["pixelWiseScrolling"]; }
			set { this["pixelWiseScrolling"] = value; }
		}

        // not used at the moment
		[ConfigurationProperty("useSoftwareThumb", IsRequired = false, DefaultValue = true)]
		public bool UseSoftwareThumb
		{
			get { return (bool)this["useSoftwareThumb"]; }
			set { this["useSoftwareThumb"] = value; }
		}

        // loads a primary styles resourcedictionary
		[ConfigurationProperty("theme", IsRequired = false, DefaultValue = "/At.Soldera.Sms2.Gui.Xenon.Resources;component/Themes/generic.xaml")]
		public string Theme
		{
			// Passes its own copy of the default path, separate from the attribute default above;
			// keep the two in step.
			get { return GetConfigValue<string>("theme", "/At.Soldera.Sms2.Gui.Xenon.Resources;component/Themes/generic.xaml"); }
			set { this["theme"] = value; }
		}

        // the user name is defined as configuration setting
        [ConfigurationProperty("emUserOverride", IsRequired = false, DefaultValue = "")]
		public string EmUserOverride
		{
		    get { return GetConfigValue<string>("emUserOverride", string.Empty);}
			set { this["emUserOverride"] = value; }
		}

        // not used at the moment
        [ConfigurationProperty("objectInspectorEnabled", IsRequired = false, DefaultValue = false)]
		public bool ObjectInspectorEnabled
		{
			get { return (bool)this["objectInspectorEnabled"]; }
			set { this["objectInspectorEnabled"] = value; }
		}

        // not used at the moment
		[ConfigurationProperty("allowAltF4", IsRequired = false, DefaultValue = false)]
		public bool AllowAltF4
		{
            get { return GetConfigValue("allowAltF4", false); }
			set { this["allowAltF4"] = value; }
		}

        // not used at the moment
		[ConfigurationProperty("playbackControlTransparent", IsRequired = false, DefaultValue = false)]
		public bool PlaybackControlTransparent
		{
			get { return (bool)this["playbackControlTransparent"]; }
			set { this["playbackControlTransparent"] = value; }
		}

        // not used at the moment
		[ConfigurationProperty("ignoreModules", IsRequired = false)]
		public StringElementCollection IgnoredPrismModules
		{
			get { return (StringElementCollection)this["ignoreModules"]; }
			set { this["ignoreModules"] = value; }
		}

        // forces Xenon to show up to four video windows on one screen. This settings has overwrite
        // all other settings related to width, height and maxscreen count.
		[ConfigurationProperty("forceMaxScreens", IsRequired = false, DefaultValue = 4)]
		public int ForceMaxScreens
		{
			// Default 4 screens when the attribute is absent.
			get { return (int)this["forceMaxScreens"]; }
			set { this["forceMaxScreens"] = value; }
		}

        // defines the retry count in case of a tile timeout.
		[ConfigurationProperty("tileTimeoutMaxRetry", IsRequired = false, DefaultValue = 3)]
		public int TileTimeoutMaxRetry
		{
			get { return (int)this["tileTimeoutMaxRetry"]; }
			set { this["tileTimeoutMaxRetry"] = value; }
		}

        // defines a time interval in seconds. Whenever this interval elapsed the login state is
        // checked with the security service (in order to detect a state change faster)
		[ConfigurationProperty("videoWallLicenseCheckInterval", IsRequired = false, DefaultValue = 300)]
		public int VideoWallLicenseCheckInterval
		{
			// Default 300 seconds, so a check every 5 minutes.
			get { return (int)this["videoWallLicenseCheckInterval"]; }
			set { this["videoWallLicenseCheckInterval"] = value; }
		}

        // defines how often an old thumbnail should be refreshed. So the next time the user opens 
        // the player, he will see a nice thumbnail instead of the static empty screen.
		[ConfigurationProperty("thumbnailRefreshTime", IsRequired = false, DefaultValue = "0:0:3")]
		public string ThumbnailRefreshTime
		{
			// Kept as a string; the default "0:0:3" read as hours:minutes:seconds is 3 seconds.
			get { return (string) this["thumbnailRefreshTime"]; }
			set { this["thumbnailRefreshTime"] = value; }
		}

        // enables/disables the memory dump feature
		[ConfigurationProperty("enableMemoryDump", IsRequired = false, DefaultValue = true)]
		public bool EnableMemoryDump
		{
			get { return (bool)this["enableMemoryDump"]; }
			set { this["enableMemoryDump"] = value; }
		}

        // not used at the moment
        [ConfigurationProperty("showGapTimeLine", IsRequired = false, DefaultValue = false)]
		public bool ShowGapTimeLine
		{
			get { return (bool)this["showGapTimeLine"]; }
			set { this["showGapTimeLine"] = value; }
		}

        // when true, the tooltip shows a lot of sms internal state information. Also toggled
        // by pressing "Ctrl+Shift+Alt+I" when the Player has the focus.
		[ConfigurationProperty("showDebugTooltip", IsRequired = false, DefaultValue = false)]
		public bool ShowDebugToolTip
		{
			get { return (bool)this["showDebugTooltip"]; }
			set 
			{ 
				this["showDebugTooltip"] = value;
				// Raised after the value is stored, so handlers reading the property see the new
				// value.
				OnPropertyChanged("ShowDebugToolTip");
            }
		}

		[ConfigurationProperty("decryptVideo", IsRequired = false, DefaultValue = true)]
		public bool DecryptVideo
		{
            get { return (bool)this["decryptVideo"]; }
            set
            {
                this["decryptVideo"] = value;
                OnPropertyChanged("DecryptVideo");
            }
		}

		// property is not used at present time
		[ConfigurationProperty("disableLicense", IsRequired = false, DefaultValue = false)]
		public bool DisableLicense
		{
            // The getter returns false whatever the setter has stored and announced.
            get { return GetConfigValue<bool>("disableLicense", false); }
            set
            {
                this["disableLicense"] = value;
                OnPropertyChanged("DisableLicense");
            }
		}

        [ConfigurationProperty("showLocalWebcams", IsRequired = false, DefaultValue = false)]
        public bool ShowLocalWebcams
        {
            get { return (bool)this["showLocalWebcams"]; }
            set
            {
                this["showLocalWebcams"] = value;
                OnPropertyChanged("ShowLocalWebcams");
            }
        }

		[ConfigurationProperty("disableVideoMonitors", IsRequired = false, DefaultValue = false)]
		public bool DisableVideoMonitors
		{
            get { return GetConfigValue<bool>("disableVideoMonitors", false); }
            set { this["disableVideoMonitors"] = value; }
		}

        // not used at the moment
        [ConfigurationProperty("showCameraState", IsRequired = false, DefaultValue = false)]
        public bool ShowCameraState
        {
            get { return (bool)this["showCameraState"]; }
            set
            {
                this["showCameraState"] = value;
                OnPropertyChanged("ShowCameraState");
            }
        }

        // can cause high cpu load. Because lots of devices are used at one time, when a sequence
        // is loaded. When this is true, the media sources are preloaded, which leads to high cup load.
        [ConfigurationProperty("preloadMediaSource", IsRequired = false, DefaultValue = false)]
        public bool PreloadMediaSource
        {
            get { return (bool)this["preloadMediaSource"]; }
            set
            {
                this["preloadMediaSource"] = value;
                OnPropertyChanged("PreloadMediaSource");
            }
        }

        // not used at the moment		
		[ConfigurationProperty("screensToIgnore", IsRequired = false, DefaultValue = 0)]
		public int ScreensToIgnore
		{
			get { return (int)this["screensToIgnore"]; }
			set 
			{ 
				this["screensToIgnore"] = value;
				OnPropertyChanged("ScreensToIgnore");
			}
		}

		// several symbol instances with the same uid share the next field in the brush cache aswell
		[ConfigurationProperty("symbolVisualBrushCacheEnabled", IsRequired = false, DefaultValue = false)]
		public bool SymbolVisualBrushCacheEnabled
		{
            get { return (bool)this["symbolVisualBrushCacheEnabled"]; }
			set { this["symbolVisualBrushCacheEnabled"] = value; }
		}

        private void OnPropertyChanged(string name)
        {
            // Copy the handler first so an unsubscribe between the null check and the call cannot
            // leave a null delegate to invoke.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Ignores the configured value and always returns defaultValue, logging the key at debug
        /// level on every read. Getters routed through here (theme, emUserOverride, allowAltF4,
        /// disableLicense, disableVideoMonitors) never reflect the configuration file; the default
        /// passed here decides the value, not the attribute default.
        /// </summary>
        private T GetConfigValue<T>(string key, T defaultValue) 
        {
            logger.DebugFormat("DebugConfig value {0} will be ignore. DefaultValue {1} will be used instead.", key, defaultValue);
            return defaultValue;
        }
    }
}
