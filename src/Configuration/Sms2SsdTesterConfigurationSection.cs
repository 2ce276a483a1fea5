/*
 * Maps one tester setup of attributes (driver, definition and object files, exit permission,
 * customer, site and instance defaults, language) onto typed properties through the base indexer.
 * LoadConfiguration chooses which of several such sections inside the "sms2ssdtesterconfiguration"
 * group of the executable's configuration file is used. A section whose name attribute equals the
 * machine name takes precedence over the section called "default", and a "configuration" entry in
 * the passed properties takes precedence over both when a section of that name exists. Failures
 * while reading are only logged; the method throws only when no section could be resolved.
 */
using System;
using System.Configuration;
using System.Linq;

namespace At.Soldera.Sms2.Shared.Utils.Configuration
{
    public class Sms2SsdTesterConfigurationSection : ConfigurationSection
    {
        [ConfigurationProperty("driverClass", IsRequired = false)]
        public string DriverClass
        {
            get { return (string) base["driverClass"]; }
            set { base["driverClass"] = value; }
        }

        [ConfigurationProperty("driverAssembly", IsRequired = false)]
        public string DriverAssembly
        {
            get { return (string) base["driverAssembly"]; }
            set { base["driverAssembly"] = value; }
        }

        /// <summary>
        /// Required, so the configuration system rejects this section when the ssdDefFile attribute
        /// is absent.
        /// </summary>
        [ConfigurationProperty("ssdDefFile", IsRequired = true)]
        public string SsdDefFile
        {
            get { return (string)base["ssdDefFile"]; }
            set { base["ssdDefFile"] = value; }
        }

        [ConfigurationProperty("ssdObjFile", IsRequired = false)]
        public string SsdObjFile
        {
            get { return (string)base["ssdObjFile"]; }
            set { base["ssdObjFile"] = value; }
        }

        [ConfigurationProperty("ssdObjFile1", IsRequired = false)]
        public string SsdObjFile1
        {
            get { return (string) base["ssdObjFile1"]; }
            set { base["ssdObjFile1"] = value; }
        }

        [ConfigurationProperty("ssdObjFile2", IsRequired = false)]
        public string SsdObjFile2
        {
            get { return (string)base["ssdObjFile2"]; }
            set { base["ssdObjFile2"] = value; }
        }

        [ConfigurationProperty("SsdForeignObjFile", IsRequired = false)]
        public string SsdForeignObjFile
        {
            get { return (string)base["SsdForeignObjFile"]; }
            set { base["SsdForeignObjFile"] = value; }
        }

        [ConfigurationProperty("SsdForeignObjFile1", IsRequired = false)]
        public string SsdForeignObjFile1
        {
            get { return (string)base["SsdForeignObjFile1"]; }
            set { base["SsdForeignObjFile1"] = value; }
        }

        [ConfigurationProperty("SsdForeignObjFile2", IsRequired = false)]
        public string SsdForeignObjFile2
        {
            get { return (string)base["SsdForeignObjFile2"]; }
            set { base["SsdForeignObjFile2"] = value; }
        }

        [ConfigurationProperty("SsdForeignDefFile", IsRequired = false)]
        public string SsdForeignDefFile
        {
            get { return (string)base["SsdForeignDefFile"]; }
            set { base["SsdForeignDefFile"] = value; }
        }

        [ConfigurationProperty("SsdForeignDefFile1", IsRequired = false)]
        public string SsdForeignDefFile1
        {
            get { return (string)base["SsdForeignDefFile1"]; }
            set { base["SsdForeignDefFile1"] = value; }
        }

        [ConfigurationProperty("SsdForeignDefFile2", IsRequired = false)]
        public string SsdForeignDefFile2
        {
            get { return (string)base["SsdForeignDefFile2"]; }
            set { base["SsdForeignDefFile2"] = value; }
        }


        /// <summary>
        /// Being required, the exitAllowed attribute must still appear in the section even though a
        /// default of true is declared.
        /// </summary>
        [ConfigurationProperty("exitAllowed", IsRequired = true,DefaultValue = true)]
        public bool ExitAllowed
        {
            get { return (bool)base["exitAllowed"]; }
            set { base["exitAllowed"] = value; }
        }

        /// <summary>
        /// This name attribute is what LoadConfiguration compares with the machine name; it is
        /// separate from the section's own name in SectionInformation.Name, which is what gets
        /// selected and logged.
        /// </summary>
        [ConfigurationProperty("name", IsRequired = false)]
        
        public string Name
        {
            get { return (string)base["name"]; }
            set { base["name"] = value; }
        }


        /// <summary>
        /// No DefaultValue is given, so an absent attribute yields the int default of 0; the same
        /// holds for SiteDefault and InstanceDefault.
        /// </summary>
        [ConfigurationProperty("customerDefault", IsRequired = false)]
        public int CustomerDefault
        {
            get { return (int) base["customerDefault"]; }
            set { base["customerDefault"] = value; }
        }
        [ConfigurationProperty("siteDefault", IsRequired = false)]
        public int SiteDefault
        {
            get { return (int) base["siteDefault"]; }
            set { base["siteDefault"] = value; }
        }
        [ConfigurationProperty("instanceDefault", IsRequired = false)]
        public int InstanceDefault
        {
            get { return (int) base["instanceDefault"]; }
            set { base["instanceDefault"] = value; }
        }
        [ConfigurationProperty("language", IsRequired = false, DefaultValue = 3079)] // 3079 german
        public int Language
        {
            get { return (int)base["language"]; }
            set { base["language"] = value; }
        }

        [ConfigurationProperty("defaultLanguage", IsRequired = false, DefaultValue = 3079)] // 3079 german
        public int DefaultLanguage
        {
            get { return (int)base["defaultLanguage"]; }
            set { base["defaultLanguage"] = value; }
        }

        [ConfigurationProperty("cstFile", IsRequired = false, DefaultValue = null)] 
        public string CstFile
        {
            get { return (string)base["cstFile"]; }
            set { base["cstFile"] = value; }
        }

        [ConfigurationProperty("serialPortServerObjFile", IsRequired = false, DefaultValue = null)] 
        public string SerialPortServerObjFile
        {
            get { return (string)base["serialPortServerObjFile"]; }
            set { base["serialPortServerObjFile"] = value; }
        }

        /// <summary>
        /// Returns a non-null section or throws ConfigurationErrorsException; properties may be
        /// null, while logger is called unconditionally and receives every found section name and
        /// the final choice.
        /// </summary>
        public static Sms2SsdTesterConfigurationSection LoadConfiguration(System.Collections.Generic.IDictionary<string, string> properties, Action<string> logger)
        {
            Sms2SsdTesterConfigurationSection ssdtesterconfig = null;
            // Fallback section name, kept when neither the machine name nor the properties select
            // another section.
            string activeSectionName = "default";
            var foundNames = new System.Collections.Generic.List<string>();
            try
            {
                ConfigurationSectionGroup configurationSectionGroup =
                    ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).GetSectionGroup("sms2ssdtesterconfiguration");

                if (configurationSectionGroup == null)
                {
                    throw new ConfigurationErrorsException(@"No SectionGroup with name ""sms2ssdtesterconfiguration"" found.");
                }

                // OfType skips sections of other types in the group. Each match overwrites
                // activeSectionName, so when several sections carry the machine name the last one
                // enumerated wins. Example: sections "default" and "lab", where lab's name
                // attribute is "LAB-PC" and the machine is "lab-pc"; the case-insensitive
                // comparison selects "lab".
                foreach (var sect in configurationSectionGroup.Sections.OfType<Sms2SsdTesterConfigurationSection>())
                {
                    if(System.Environment.MachineName.Equals(sect.Name, StringComparison.OrdinalIgnoreCase))
                    {
                        activeSectionName = sect.SectionInformation.Name;
                    }
                    foundNames.Add(sect.SectionInformation.Name);
                    logger(string.Format("Found Configuration {0}", sect.SectionInformation.Name));
                }

                // An explicit "configuration" entry overrides the machine-name choice, but only if
                // it matches a found section name exactly, since List.Contains compares
                // case-sensitively. Example: configuration="Lab" with only "lab" found logs a
                // message and keeps "lab" or "default".
                if (properties != null && properties.ContainsKey("configuration"))
                {
                    var configName = properties["configuration"];
                    if (foundNames.Contains(configName))
                    {
                        activeSectionName = configName;
                    }
                    else
                    {
                        logger("No configuration section with name " + configName + " found. => using " + activeSectionName + "!");
                    }
                }
                // The as-cast yields null when no section of that name exists or it has another
                // type, which leads to the throw below.
                ssdtesterconfig = configurationSectionGroup.Sections[activeSectionName] as Sms2SsdTesterConfigurationSection;
            }
            catch (Exception e)
            {
                // Exceptions from opening the file, from the missing group or from reading a
                // section are swallowed here, leaving ssdtesterconfig null; the caller then sees
                // the exception thrown below instead of the original one.
                logger(string.Format("Error while reading Configuration.\n{0}", e));
            }

            if (ssdtesterconfig == null)
            {
                // Reached both when the selected name had no matching section and when reading
                // failed above; the message names the section that was looked for.
                throw new ConfigurationErrorsException(string.Format(@"No SectionGroup with name ""sms2ssdtesterconfiguration.{0}"" found.", activeSectionName));
            }

            logger(string.Format("Using Configuration {0}", ssdtesterconfig.SectionInformation.Name));
            return ssdtesterconfig;
        }
    }
}
