/*
 * Deserializes XML fragments into a section of the tests' own that declares the library's
 * elements, then checks what the elements report. The cases cover attribute values and defaults,
 * how collections are keyed, which duplicates and out-of-type values are refused, getters that
 * replace given or unreadable values with defaults, and the update agent's path and extension-list
 * handling. Every test builds its text and calls Read, so each one gets a fresh section and no
 * App.config is involved.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml;
using At.Soldera.Sms2.Shared.Utils.Configuration;
using At.Soldera.Sms2.Shared.Utils.WCF;
using Xunit;

namespace At.Soldera.Sms2.Shared.Utils.Tests
{
    /// <summary>
    /// A section of the tests' own that holds the library's elements, the way its callers declare
    /// theirs; Read takes the section's XML text.
    /// </summary>
    public class TestSection : ConfigurationSection
    {
        /// <summary>
        /// DeserializeSection is protected on ConfigurationSection and reachable here because
        /// TestSection derives from it; it parses the fragment exactly as the configuration system
        /// would parse a section in a file.
        /// </summary>
        public static TestSection Read(string xml)
        {
            var section = new TestSection();
            section.DeserializeSection(XmlReader.Create(new StringReader(xml)));
            return section;
        }

        /// <summary>
        /// None of these properties is required, so an element absent from the fragment still
        /// yields an element holding only its defaults.
        /// </summary>
        [ConfigurationProperty("ad")]
        public AdSyncElement Ad => (AdSyncElement)this["ad"];

        [ConfigurationProperty("webApi")]
        public WebApiElement WebApi => (WebApiElement)this["webApi"];

        [ConfigurationProperty("accessmodule")]
        public AccessModuleElement AccessModule => (AccessModuleElement)this["accessmodule"];

        [ConfigurationProperty("archiveService")]
        public ArchiveServiceElement ArchiveService => (ArchiveServiceElement)this["archiveService"];

        [ConfigurationProperty("dataAccessService")]
        public DataAccessServiceElement DataAccessService => (DataAccessServiceElement)this["dataAccessService"];

        [ConfigurationProperty("debug")]
        public DebugElement Debug => (DebugElement)this["debug"];

        [ConfigurationProperty("dvsReplicates")]
        public DvsReplicateElementCollection DvsReplicates => (DvsReplicateElementCollection)this["dvsReplicates"];

        [ConfigurationProperty("externalApplications")]
        public ExternalApplicationElementCollection ExternalApplications => (ExternalApplicationElementCollection)this["externalApplications"];

        [ConfigurationProperty("sessionManager")]
        public SessionManagerElement SessionManager => (SessionManagerElement)this["sessionManager"];

        [ConfigurationProperty("ssd")]
        public SsdElement Ssd => (SsdElement)this["ssd"];

        [ConfigurationProperty("thumbnail")]
        public ThumbnailElement Thumbnail => (ThumbnailElement)this["thumbnail"];

        [ConfigurationProperty("updateAgent")]
        public UpdateAgentElement UpdateAgent => (UpdateAgentElement)this["updateAgent"];

        [ConfigurationProperty("wcfs")]
        public WcfElementCollection Wcfs => (WcfElementCollection)this["wcfs"];
    }

    public class ConfigurationTests
    {
        /// <summary>
        /// Guid texts used as attribute values and parsed back with new Guid for comparison.
        /// </summary>
        private const string Company = "98495c64-226b-4464-98af-1179dda4b27b";
        private const string ObjectId = "500c9f69-181f-4b9a-98fc-53961b598fa3";

        [Fact]
        public void ReadsElementsAndTheirDefaults()
        {
            // Only some attributes are given, so the assertions below check the supplied values
            // and the defaults side by side.
            var section = TestSection.Read(
                "<test>" +
                "<ad><smsObjectId company='" + Company + "' objectId='" + ObjectId + "' /></ad>" +
                "<webApi><smsObjectId metaObject='" + Company + "' /><locale code='de-DE' /><http serverPort='8080' name='WebApi' /></webApi>" +
                "<ssd><generic /><enableMutingLog objectId='" + ObjectId + "' logLevel='Debug' /></ssd>" +
                "</test>");

            Assert.Equal(new Guid(Company), section.Ad.SmsObjectId.Company);
            Assert.Equal(new Guid(ObjectId), section.Ad.SmsObjectId.ObjectId);
            // Division was not given, so it reads as its declared default.
            Assert.Equal(Guid.Empty, section.Ad.SmsObjectId.Division);
            Assert.Equal(new Guid(Company), section.WebApi.SmsObjectId.MetaObject);
            // DvsHiId is not in the fragment at all, yet the property returns an element with
            // default values.
            Assert.Equal(Guid.Empty, section.WebApi.DvsHiId.ObjectId);
            Assert.Equal("de-DE", section.WebApi.Locale.Code);
            Assert.Equal(8080, section.WebApi.HttpBinding.ServerPort);
            // The http element's name attribute is reported as ServiceName.
            Assert.Equal("WebApi", section.WebApi.HttpBinding.ServiceName);
            // The server address, reconnect time, encryption mode and own-thread flag below were
            // all left out and come back as the binding's defaults.
            Assert.Equal("127.0.0.1", section.WebApi.HttpBinding.ServerIp);
            Assert.Equal(10000, section.WebApi.HttpBinding.ReconnectTime);
            Assert.Equal(WcfEncryptionMode.None, section.WebApi.HttpBinding.EncryptionMode);
            Assert.True(section.WebApi.HttpBinding.ChannelCreationUsingOwnThread);
            Assert.Equal(new Guid(ObjectId), section.Ssd.EnableMutingLog.ObjectId);
            Assert.Equal("Debug", section.Ssd.EnableMutingLog.LogLevel);
            Assert.NotNull(section.Ssd.Generic);
        }

        [Fact]
        public void CollectionsAreKeyedAsDeclared()
        {
            // Two replicates, two named wcfs, one thumbnail trigger with two uris and two external
            // applications, each collection checked in document order below.
            var section = TestSection.Read(
                "<test>" +
                "<dvsReplicates>" +
                "<add><wcf serverPort='1' serverIp='10.0.0.1' /><targetConnectionString><add value='a' /><add value='b' /></targetConnectionString></add>" +
                "<add><wcf serverPort='1' serverIp='10.0.0.2' /><targetConnectionString><add value='c' /></targetConnectionString></add>" +
                "</dvsReplicates>" +
                "<wcfs><add name='one' serverPort='1' /><add name='two' serverPort='1' /></wcfs>" +
                "<thumbnail><thumbnailTriggers><add objectId='" + ObjectId + "'><uris><add uri='net.tcp://host-a:1/' /><add uri='net.tcp://host-b:1/' /></uris></add></thumbnailTriggers></thumbnail>" +
                "<externalApplications><add mode='ApplicationInExternalProc' path='a.exe' text='A' /><add mode='ApplicationInProcess' path='b.exe' text='B' args='-x' isembedded='false' /></externalApplications>" +
                "</test>");

            var targets = section.DvsReplicates.Cast<DvsReplicateElement>().ToList();
            // Entries are returned in the order they appear in the fragment.
            Assert.Equal(new[] { "10.0.0.1", "10.0.0.2" }, targets.Select(t => t.DataAccessService.ServerIp));
            Assert.Equal(new[] { "a", "b" }, targets[0].ConnectionString.Cast<StringElement>().Select(s => s.Value));
            Assert.Equal(new[] { "one", "two" }, section.Wcfs.Cast<WcfElement>().Select(w => w.Name));

            // AllIds casts the keys back to elements; Mono's BaseGetAllKeys turns every key into a
            // string, so the elements are read by enumeration here.
            var trigger = section.Thumbnail.ThumbnailTriggers.Cast<ThumbnailTriggerElement>().Single();
            Assert.Equal(new Guid(ObjectId), trigger.ObjectId);
            Assert.Equal(new[] { new Uri("net.tcp://host-a:1/"), new Uri("net.tcp://host-b:1/") }, trigger.Uris.Cast<UriElement>().Select(u => u.Uri));

            var applications = section.ExternalApplications.Cast<ExternalApplicationElement>().ToList();
            Assert.Equal(ExternalApplicationMode.ApplicationInExternalProc, applications[0].Mode);
            // The first application omits isembedded and args, which read as true and an empty
            // string.
            Assert.True(applications[0].IsEmbedded);
            Assert.Equal("", applications[0].Args);
            Assert.Equal(ExternalApplicationMode.ApplicationInProcess, applications[1].Mode);
            Assert.False(applications[1].IsEmbedded);
            Assert.Equal("-x", applications[1].Args);
        }

        [Fact]
        public void DuplicateKeysAndValuesOutsideTheirTypeAreRefused()
        {
            // Two wcf entries with the same name collide on their key.
            Assert.Throws<ConfigurationErrorsException>(() => TestSection.Read(
                "<test><wcfs><add name='one' serverPort='1' /><add name='one' serverPort='2' /></wcfs></test>"));
            // These two replicates differ only in their port, yet they are still refused as
            // duplicates.
            Assert.Throws<ConfigurationErrorsException>(() => TestSection.Read(
                "<test><dvsReplicates>" +
                "<add><wcf serverPort='1' serverIp='10.0.0.1' /><targetConnectionString /></add>" +
                "<add><wcf serverPort='2' serverIp='10.0.0.1' /><targetConnectionString /></add>" +
                "</dvsReplicates></test>"));
            // Elsewhere is not a name of ExternalApplicationMode, so loading fails.
            Assert.Throws<ConfigurationErrorsException>(() => TestSection.Read(
                "<test><externalApplications><add mode='Elsewhere' path='a.exe' text='A' /></externalApplications></test>"));
            // An encryption mode that is no member of the enum is refused at load; compare the
            // stored value read back as None further down.
            Assert.Throws<ConfigurationErrorsException>(() => TestSection.Read(
                "<test><wcfs><add name='one' serverPort='1' encryptionMode='Unknown' /></wcfs></test>"));
        }

        [Fact]
        public void GettersFallBackToTheirDefaults()
        {
            // Every value here is one the getters replace or keep, as asserted below.
            var section = TestSection.Read(
                "<test>" +
                "<accessmodule><persons demo='true' /></accessmodule>" +
                "<sessionManager timeoutMinutes='0' loginTimeoutSeconds='-5' />" +
                "<updateAgent preserveBackup='-3'><wcf serverPort='1' /></updateAgent>" +
                "<dataAccessService><wcf serverPort='1' /><sql /></dataAccessService>" +
                "<debug theme='mine' emUserOverride='me' allowAltF4='true' disableLicense='true' disableVideoMonitors='true' forceMaxScreens='2'>" +
                "<ignoreModules><add value='A' /></ignoreModules></debug>" +
                "</test>");

            Assert.True(section.AccessModule.Persons.Demo);
            // A timeout of 0 minutes reads as 180, and a login timeout of -5 seconds reads as 20.
            Assert.Equal(180, section.SessionManager.TimeoutMinutes);
            Assert.Equal(20, section.SessionManager.LoginTimeoutSeconds);
            // A negative preserveBackup reads as 0, whereas an unreadable one reads as 7 in the
            // test further down.
            Assert.Equal(0, section.UpdateAgent.PreserveBackup);
            // The empty sql element and the absent Redis settings leave the Redis server and
            // listen flag at their defaults.
            Assert.Equal("127.0.0.1:9000", section.DataAccessService.Redis.Server);
            Assert.False(section.DataAccessService.Redis.Listen);

            var debug = section.Debug;
            // Only forceMaxScreens and the ignored module list come through as given; the theme,
            // emUserOverride and the three flags set to true all read as their defaults.
            Assert.Equal("/At.Soldera.Sms2.Gui.Xenon.Resources;component/Themes/generic.xaml", debug.Theme);
            Assert.Equal("", debug.EmUserOverride);
            Assert.False(debug.AllowAltF4);
            Assert.False(debug.DisableLicense);
            Assert.False(debug.DisableVideoMonitors);
            Assert.Equal(2, debug.ForceMaxScreens);
            Assert.Equal("A", debug.IgnoredPrismModules.Cast<StringElement>().Single().Value);
        }

        /// <summary>
        /// Each constructor writes a raw object under the attribute's name through the protected
        /// indexer, so the getter meets a value of a type it cannot read.
        /// </summary>
        private class StoredPersons : PersonsElement
        {
            public StoredPersons(object demo) { this["demo"] = demo; }
        }

        private class StoredWcf : WcfElement
        {
            public StoredWcf(object encryptionMode) { this["encryptionMode"] = encryptionMode; }
        }

        private class StoredUpdateAgent : UpdateAgentElement
        {
            public StoredUpdateAgent(object preserveBackup) { this["preserveBackup"] = preserveBackup; }
        }

        [Fact]
        public void GettersTurnAnUnreadableStoredValueIntoTheirDefault()
        {
            // .NET Framework keeps an unparsable attribute until it is read; Mono refuses it at
            // load, so the value the getter cannot read is stored through a subclass here.
            Assert.False(new StoredPersons("maybe").Demo);
            // Aes is no WcfEncryptionMode value, so the getter gives None.
            Assert.Equal(WcfEncryptionMode.None, new StoredWcf("Aes").EncryptionMode);
            Assert.Equal(7, new StoredUpdateAgent("x").PreserveBackup);
        }

        [Fact]
        public void UpdateAgentResolvesItsPathsAndExtensionLists()
        {
            // The first element sets absolute paths and a padded extension list with a blank
            // entry; the others give a relative path or nothing.
            var configured = TestSection.Read(
                "<test><updateAgent supportPath='/srv/support' commonDatabasePath='/srv/db' dumpFileExtensions=' .dmp, ,.bak'><wcf serverPort='1' /></updateAgent></test>").UpdateAgent;
            var relative = TestSection.Read("<test><updateAgent supportPath='relative'><wcf serverPort='1' /></updateAgent></test>").UpdateAgent;
            var empty = TestSection.Read("<test><updateAgent><wcf serverPort='1' /></updateAgent></test>").UpdateAgent;

            Assert.Equal("/srv/support", configured.SupportPath);
            // InfoPath and DataPath are SupportPath with Info and Data appended.
            Assert.Equal("/srv/support/Info", configured.InfoPath);
            Assert.Equal("/srv/support/Data", configured.DataPath);
            Assert.Equal("/srv/db", configured.CommonDatabasePath);
            Assert.Equal("/srv/support", empty.SupportPath);
            // Without commonDatabasePath, the path is the support path followed by Data.
            Assert.Equal("/srv/support/Data", empty.CommonDatabasePath);
            // A relative supportPath is not used; the default support folder takes its place, and
            // InfoPath follows it.
            Assert.Equal(Constants.DefaultSupportFolder, relative.SupportPath);
            Assert.Equal(Path.Combine(Constants.DefaultSupportFolder, "Info"), relative.InfoPath);

            // The list is split at commas, each entry trimmed and blanks dropped: ' .dmp, ,.bak'
            // gives .dmp and .bak.
            Assert.Equal(new[] { ".dmp", ".bak" }, configured.DumpFileExtension);
            // Without the attributes, the dump list holds .dmp and the log list holds .log and
            // .txt.
            Assert.Equal(new[] { ".dmp" }, empty.DumpFileExtension);
            Assert.Equal(new[] { ".log", ".txt" }, empty.LogFileExtension);
            // The setter drops the empty entry, so reading back gives .1 and .2.
            empty.LogFileExtension = new List<string> { ".1", "", ".2" };
            Assert.Equal(new[] { ".1", ".2" }, empty.LogFileExtension);
            empty.LogFileExtension = new List<string>();
            Assert.Empty(empty.LogFileExtension);
            // Both an empty string and null are dropped, leaving an empty list.
            empty.DumpFileExtension = new List<string> { "", null };
            Assert.Empty(empty.DumpFileExtension);
        }
    }
}
