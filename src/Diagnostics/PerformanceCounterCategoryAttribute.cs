/*
 * Marks a class with the name, help text and category type of a performance counter category. Each
 * shorter constructor chains to the three-argument one, passing null for missing help and
 * PerformanceCounterCategoryType.Unknown for a missing type.
 */
using System;
using System.Diagnostics;

namespace At.Soldera.Sms2.Shared.Utils.Diagnostics
{
    [AttributeUsage(AttributeTargets.Class)]
    public class PerformanceCounterCategoryAttribute : Attribute
    {
        // Fields
        private string name;
        private string help;
        private PerformanceCounterCategoryType categoryType;

        // Methods
        public PerformanceCounterCategoryAttribute(string name)
            : this(name, null, PerformanceCounterCategoryType.Unknown)
        {
        }

        public PerformanceCounterCategoryAttribute(string name, string help)
            : this(name, help, PerformanceCounterCategoryType.Unknown)
        {
        }

        public PerformanceCounterCategoryAttribute(string name, PerformanceCounterCategoryType categoryType)
            : this(name, null, categoryType)
        {
        }

        public PerformanceCounterCategoryAttribute(
            string name,
            string help,
            PerformanceCounterCategoryType categoryType)
        {
            // Values are stored as given. Unlike the counter attribute, there is no instance name,
            // and neither name nor help is replaced when null, so Name and Help can return null.
            this.name = name;
            this.help = help;
            this.categoryType = categoryType;
        }

        // Properties
        public string Name
        {
            get
            {
                return this.name;
            }
        }

        public string Help
        {
            get
            {
                return this.help;
            }
        }

        public PerformanceCounterCategoryType CategoryType
        {
            get
            {
                return this.categoryType;
            }
        }
    }
}
