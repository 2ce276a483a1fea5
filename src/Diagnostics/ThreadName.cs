using System;
using System.Reflection;
using System.Threading;

namespace At.Soldera.Sms2.Shared.Utils.Diagnostics
{
    public class ThreadName : IDisposable
    {
        private static FieldInfo nameField = typeof(Thread).GetField("m_Name", BindingFlags.Instance | BindingFlags.NonPublic);

        private ThreadName(string name)
        {
        }

        public static ThreadName Set(string name)
        {
            return new ThreadName(name);
        }

        #region IDisposable Members

        public void Dispose()
        {
        }

        #endregion
    }
}
