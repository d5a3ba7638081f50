/*
 * An ObservableCollection whose change event can be subscribed from any thread and whose handlers
 * run on the thread that owns their target object. Subscriptions are stored in a private delegate
 * field that is updated with compare-and-swap. OnCollectionChanged raises that field instead of
 * the base event and sends each handler whose target is a DispatcherObject through that object's
 * Dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Windows.Threading;

namespace BelraRix.StoreAssistant.Core.Helper
{
    public class AdvObservableCollection<T>
        : ObservableCollection<T>
    {
        private NotifyCollectionChangedEventHandler _collectionChanged;

        public AdvObservableCollection() : base()
        {
        }

        public AdvObservableCollection(IEnumerable<T> collection) : base(collection)
        {
        }

        public override event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add
            {
                var current = _collectionChanged;
                NotifyCollectionChangedEventHandler oldHandler, combined;

                // This is a lock-free update: combine against the value read, and store the result
                // only if the field still holds that value. If another thread changed the field
                // first, CompareExchange returns the newer value and the loop retries with it, so
                // no subscription is lost.
                do
                {
                    oldHandler = current;
                    combined = (NotifyCollectionChangedEventHandler)Delegate.Combine(oldHandler, value);
                    current = Interlocked.CompareExchange(ref _collectionChanged, combined, oldHandler);
                } while (current != oldHandler);
            }

            remove
            {
                var current = _collectionChanged;
                NotifyCollectionChangedEventHandler oldHandler, combined;

                do
                {
                    oldHandler = current;
                    combined = (NotifyCollectionChangedEventHandler)Delegate.Remove(oldHandler, value);
                    current = Interlocked.CompareExchange(ref _collectionChanged, combined, oldHandler);
                } while (current != oldHandler);
            }
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            using (BlockReentrancy())
            {
                // Reading the field once takes a snapshot, so handlers added or removed during
                // this notification do not affect the current round.
                NotifyCollectionChangedEventHandler vb = _collectionChanged;
                if (vb == null)
                {
                    return;
                }

                var delegates = vb.GetInvocationList();

                foreach (var h in delegates)
                {
                    var handler = (NotifyCollectionChangedEventHandler)h;
                    var dispatcherObject = handler.Target as DispatcherObject;

                    // A handler whose target is a DispatcherObject owned by another thread runs
                    // through Dispatcher.Invoke at DataBind priority, which blocks until the
                    // handler finishes. All other handlers, including those already on the right
                    // thread, are called directly.
                    if (dispatcherObject != null && !dispatcherObject.CheckAccess())
                    {
                        dispatcherObject.Dispatcher.Invoke(DispatcherPriority.DataBind, handler,
                                                           this, e);
                    }
                    else
                    {
                        handler(this, e);
                    }
                }
            }
        }
    }
}
