/*
 * Marks a field with the name, help text, counter type and instance name of a performance counter.
 * The shorter constructors all chain to the four-argument one, which stores the values that the
 * read-only properties return.
 */
using System;
using System.Diagnostics;

namespace At.Soldera.Sms2.Shared.Utils.Diagnostics
{
    [AttributeUsage(AttributeTargets.Field)]
    public class PerformanceCounterAttribute : Attribute
    {
        // Fields
        private string name;
        private string help;
        private string instance;
        private PerformanceCounterType type;

        // Methods
        public PerformanceCounterAttribute(string name)
            : this(name, null, PerformanceCounterType.NumberOfItems64, null)
        {
        }

        public PerformanceCounterAttribute(string name, PerformanceCounterType type)
            : this(name, null, type, null)
        {
        }

        public PerformanceCounterAttribute(string name, PerformanceCounterType type, string instance)
            : this(name, null, type, instance)
        {
        }

        public PerformanceCounterAttribute(string name, string help, PerformanceCounterType type)
            : this(name, help, type, null)
        {
        }

        /// <summary>
        /// Omitted arguments arrive as null, and the name-only overload supplies NumberOfItems64 as
        /// the type. Help may stay null, but a null instance becomes an empty string, so Instance
        /// never returns null.
        /// </summary>
        public PerformanceCounterAttribute(string name, string help, PerformanceCounterType type, string instance)
        {
            this.name = name;
            this.instance = instance ?? string.Empty;
            this.help = help;
            this.type = type;
        }

        // Properties
        public string Name
        {
            get
            {
                return this.name;
            }
        }

        public string Instance
        {
            get
            {
                return this.instance;
            }
        }

        public string Help
        {
            get
            {
                return this.help;
            }
        }

        public PerformanceCounterType Type
        {
            get
            {
                return this.type;
            }
        }
    }
}
