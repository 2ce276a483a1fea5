using System;
using System.Reflection;

namespace At.Soldera.Sms2.Shared.Utils.Events
{
    /// <summary>
    /// Represents a weak event handler.
    /// </summary>
    public sealed class WeakEventHandler
    {
        /// <remarks>A weak reference to the target of the callback.</remarks>
        private readonly WeakReference weakreference;
        /// <remarks>The callback method detail.</remarks>
        private readonly MethodInfo method;

        /// <summary>
        /// Initializes a new instance of the <see cref="WeakEventHandler"/> class.
        /// </summary>
        /// <param name="callback">The callback to invoke when notified.</param>
        public WeakEventHandler(EventHandler callback)
        {
            // Only the method and the target are kept, not the delegate itself, so this handler
            // does not keep the subscriber alive. A static callback has a null target and is
            // therefore never invoked.
            this.method = callback.Method;
            this.weakreference = new WeakReference(callback.Target, trackResurrection: true);
        }

        /// <summary>
        /// Handles the event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="state"></param>
        public void Handler(object sender, EventArgs state)
        {
            // Target is read once into a local so the object cannot be collected between the null
            // check and the call.
            var target = weakreference.Target;

            if (target != null)
            {
                // Passing true makes a binding failure throw rather than return null.
                var callback = (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), target, method, true);
                if (callback != null)
                {
                    callback(sender, state);
                }
            }
        }
    }
}
