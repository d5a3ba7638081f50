using System;
using System.Collections.Concurrent;
using System.Threading;

namespace BelraRix.StoreAssistant.Tests.Support
{
    /// <summary>
    /// Plays the UI thread's dispatcher: background workers post their progress and completion
    /// here, and a modal dialog (the progress dialog) runs the posted work until it is closed, as
    /// WPF's dispatcher does while a dialog is shown.
    /// </summary>
    public class TestDispatcher : SynchronizationContext
    {
        private readonly BlockingCollection<Tuple<SendOrPostCallback, object>> _queue = new BlockingCollection<Tuple<SendOrPostCallback, object>>();

        public override void Post(SendOrPostCallback d, object state)
        {
            _queue.Add(Tuple.Create(d, state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            d(state);
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }

        /// <summary>
        /// Runs posted work until the condition holds.
        /// </summary>
        public void RunUntil(Func<bool> done)
        {
            while (!done())
            {
                Tuple<SendOrPostCallback, object> work;
                if (!_queue.TryTake(out work, TimeSpan.FromSeconds(60)))
                {
                    throw new TimeoutException("Nothing was posted to close the dialog.");
                }
                work.Item1(work.Item2);
            }
        }
    }
}
