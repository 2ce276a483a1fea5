/*
 * Adds an extension that raises a collection-changed event from any handler variable.
 */
using System.Collections.Specialized;
using System.Threading;

namespace At.Soldera.Sms2.Shared.Utils.Extensions
{
  public static class CollectionChangedExtensions
  {
    public static void Raise(
      this NotifyCollectionChangedEventHandler handler, object sender, NotifyCollectionChangedEventArgs args)
    {
      NotifyCollectionChangedEventHandler changed = Interlocked.CompareExchange(
        ref handler, null, null
        );

      // A null handler means no subscribers, so the call is skipped.
      if (changed != null)
        changed(sender, args);
    }
  }
}
