/*
 * Runs the library from the command line against the XML document named by its single argument. It
 * prints every property value read from that document, then loads two library sections and the
 * example's own section from the application's configuration. Last, it drives a thread-safe
 * observable collection and prints each change it reports. log4net's basic configurator is set up
 * first, so that the Profiler wrapping the work has somewhere to log when it is disposed. Without
 * exactly one argument naming an existing file, it prints the usage text and returns 1.
 */
using System;
using System.Configuration;
using System.IO;
using System.Xml.Linq;
using At.Soldera.Sms2.Shared.Utils.Collections;
using At.Soldera.Sms2.Shared.Utils.Configuration;
using At.Soldera.Sms2.Shared.Utils.Diagnostics;
using log4net.Config;

namespace At.Soldera.Sms2.Shared.Utils.Example
{
    /// <summary>
    /// The example's own section, holding one WcfElement, declared as the library's callers
    /// declare theirs.
    /// </summary>
    public class ExampleSection : ConfigurationSection
    {
        /// <summary>
        /// Being required, a configuration with an example section but no service element is
        /// refused with a ConfigurationErrorsException when the section is read.
        /// </summary>
        [ConfigurationProperty("service", IsRequired = true)]
        public WcfElement Service
        {
            get { return (WcfElement)this["service"]; }
            set { this["service"] = value; }
        }
    }

    /// <summary>
    /// Uses the library as a caller does: Example.exe &lt;property document&gt;.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Must come before Profiler.Create; otherwise the elapsed-time message written at the
            // end of the using block reaches no appender.
            BasicConfigurator.Configure();
            if (args.Length != 1 || !File.Exists(args[0]))
            {
                Console.WriteLine("Usage: Example.exe <property document>. No such document: " + string.Join(" ", args));
                return 1;
            }

            // Disposing the profiler at the end of the block times everything inside it, including
            // the configuration loads.
            using (Profiler.Create("Example"))
            {
                Console.WriteLine("Properties of " + args[0] + ":");
                foreach (var property in SmsObjectPropertyReaderImpl.GetInstance().GetAllPropertyValues(XDocument.Load(args[0])))
                {
                    Console.WriteLine("  {0} = {1}", property.Key, property.Value);
                }

                var optimizedStateRequest = SsdOptimizedStateRequestSection.LoadConfiguration(Console.WriteLine);
                Console.WriteLine("optimizedStateRequest value = " + optimizedStateRequest.Value);
                // Passing null gives the loader no arguments, so it falls back to the default
                // tester section.
                var tester = Sms2SsdTesterConfigurationSection.LoadConfiguration(null, Console.WriteLine);
                Console.WriteLine("tester ssdDefFile = {0}, language = {1}, exitAllowed = {2}", tester.SsdDefFile, tester.Language, tester.ExitAllowed);
                var service = ((ExampleSection)ConfigurationManager.GetSection("example")).Service;
                Console.WriteLine("service {0} at {1}:{2}, encryption {3}, reconnect after {4} ms",
                    service.Name, service.ServerIp, service.ServerPort, service.EncryptionMode, service.ReconnectTime);

                var doors = new ThreadSafeObservableCollection<string>();
                // The null-conditional indexers are needed because a change that adds nothing,
                // such as a remove or a clear, carries null NewItems, and one that removes nothing
                // carries null OldItems.
                doors.CollectionChanged += (sender, e) => Console.WriteLine("doors {0}: new {1} at {2}, old {3} at {4}",
                    e.Action, e.NewItems?[0], e.NewStartingIndex, e.OldItems?[0], e.OldStartingIndex);
                doors.Add("front");
                doors.Add("back");
                // The list goes front; then front, back; then front, side; the move gives side,
                // front; the remove leaves side; the clear leaves it empty.
                doors[1] = "side";
                doors.Move(0, 1);
                doors.Remove("front");
                doors.Clear();
            }
            return 0;
        }
    }
}
