using System;
using System.Reflection;
using System.Threading;

namespace At.Soldera.Sms2.Shared.Utils.Diagnostics
{
    public class ThreadName : IDisposable
    {
        private static FieldInfo nameField = typeof(Thread).GetField("m_Name", BindingFlags.Instance | BindingFlags.NonPublic);

        private readonly string oldName;

        /// <summary>
        /// Writes the name into the thread's own field, since Thread.Name can be set only once.
        /// Where the runtime has no such field the name stays as it is.
        /// </summary>
        private ThreadName(string name)
        {
            oldName = Thread.CurrentThread.Name;
            nameField?.SetValue(Thread.CurrentThread, name);
        }

        public static ThreadName Set(string name)
        {
            return new ThreadName(name);
        }

        #region IDisposable Members

        public void Dispose()
        {
            nameField?.SetValue(Thread.CurrentThread, oldName);
        }

        #endregion
    }
}
