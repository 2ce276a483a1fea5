/*
 * Checks the loaders of two library sections against the test project's App.config. It covers the
 * optimized-state-request value, the choice among tester sections by a configuration argument or
 * by machine name, and the errors both loaders raise when the configuration has neither section.
 * The log list collects the messages the loaders hand to their callback; xUnit builds a new
 * instance for each test, so it starts empty every time. One test rewrites the App.config on disk
 * and restores it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using At.Soldera.Sms2.Shared.Utils.Configuration;
using Xunit;

namespace At.Soldera.Sms2.Shared.Utils.Tests
{
    /// <summary>
    /// Reads the test project's App.config; one class, so that its cases never run side by side.
    /// </summary>
    public class AppConfigTests
    {
        private readonly List<string> log = new List<string>();

        [Fact]
        public void OptimizedStateRequestSectionIsRead()
        {
            // The loader reports through the callback which section it used, so the log can be
            // compared word for word.
            var section = SsdOptimizedStateRequestSection.LoadConfiguration(log.Add);

            Assert.Equal(5, section.Value);
            Assert.Equal(new[] { "Using Configuration optimizedStateRequest" }, log);
        }

        [Fact]
        public void TesterConfigurationPicksDefaultOrTheNamedSection()
        {
            var chosen = Sms2SsdTesterConfigurationSection.LoadConfiguration(null, log.Add);
            Assert.Equal("default.def", chosen.SsdDefFile);
            Assert.True(chosen.ExitAllowed);
            Assert.Equal(3079, chosen.Language);

            // The configuration entry names the section to use, here lab instead of default.
            chosen = Sms2SsdTesterConfigurationSection.LoadConfiguration(new Dictionary<string, string> { { "configuration", "lab" } }, log.Add);
            Assert.Equal("lab.def", chosen.SsdDefFile);
            Assert.False(chosen.ExitAllowed);
            Assert.Equal(1033, chosen.Language);

            // Cleared so that the check below sees only the messages of the next call.
            log.Clear();
            // The name is matched case-sensitively: Lab does not find lab, so the loader logs the
            // miss and returns the default section.
            chosen = Sms2SsdTesterConfigurationSection.LoadConfiguration(new Dictionary<string, string> { { "configuration", "Lab" } }, log.Add);
            Assert.Equal("default.def", chosen.SsdDefFile);
            Assert.Contains("No configuration section with name Lab found. => using default!", log);
        }

        [Fact]
        public void TesterConfigurationPicksTheSectionNamedAfterThisMachine()
        {
            var configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            var machine = (Sms2SsdTesterConfigurationSection)configuration.GetSectionGroup("sms2ssdtesterconfiguration").Sections["machine"];
            var name = machine.Name;
            // Renames the machine section to this machine's lowercased name, the form under which
            // the loader picks it when no section is named.
            machine.Name = Environment.MachineName.ToLowerInvariant();
            configuration.Save();
            try
            {
                Assert.Equal("machine.def", Sms2SsdTesterConfigurationSection.LoadConfiguration(null, log.Add).SsdDefFile);
            }
            finally
            {
                // Restores the name and saves again, so later tests and runs read the file as it
                // was.
                machine.Name = name;
                configuration.Save();
            }
        }

        [Fact]
        public void BothSectionsAreRefusedWhenTheConfigurationLacksThem()
        {
            var file = Path.GetTempFileName();
            File.WriteAllText(file, "<configuration />");
            // A domain's configuration file is fixed when the domain is created, so a fresh domain
            // is the only way to read a configuration that lacks both sections.
            var domain = AppDomain.CreateDomain("without sections", null, new AppDomainSetup
            {
                ApplicationBase = AppDomain.CurrentDomain.BaseDirectory,
                ConfigurationFile = file
            });
            try
            {
                // LoadWithoutSections runs inside the other domain and returns its errors through
                // SetData, joined into one string so the value can cross the domain boundary.
                domain.DoCallBack(LoadWithoutSections);
                Assert.Equal("No Section with name \"optimizedStateRequest\" found.|" +
                    "No SectionGroup with name \"sms2ssdtesterconfiguration.default\" found.", domain.GetData("errors"));
            }
            finally
            {
                AppDomain.Unload(domain);
                File.Delete(file);
            }
        }

        private static void LoadWithoutSections()
        {
            var errors = new List<string>();
            // Each loader gets its own try block, so the second still runs after the first throws.
            try { SsdOptimizedStateRequestSection.LoadConfiguration(s => { }); }
            catch (ConfigurationErrorsException e) { errors.Add(e.Message); }
            try { Sms2SsdTesterConfigurationSection.LoadConfiguration(null, s => { }); }
            catch (ConfigurationErrorsException e) { errors.Add(e.Message); }
            AppDomain.CurrentDomain.SetData("errors", string.Join("|", errors));
        }
    }
}
