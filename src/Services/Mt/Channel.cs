/*
 * A hand-off queue where a producer writes items and then calls Complete, while a consumer
 * enumerates ReadAll, which polls the concurrent queue and pauses about a millisecond whenever it
 * is empty.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace PriraRa.Installer.Services.Mt
{
    public class Channel<T>
    {
        private readonly ConcurrentQueue<T> _queue = new ConcurrentQueue<T>();
        private volatile bool _isCompleted;

        public void Write(T item)
        {
            _queue.Enqueue(item);
        }

        public IEnumerable<T> ReadAll(CancellationToken cancellationToken)
        {
            // Keeps reading after Complete until the queue drains, so items written before
            // Complete are still yielded; a cancelled token ends the loop at once.
            while ((!_isCompleted || !_queue.IsEmpty) && !cancellationToken.IsCancellationRequested)
            {
                if (_queue.TryDequeue(out var item))
                {
                    yield return item;
                    continue;
                }

                TaskEx.Delay(1, cancellationToken).Wait(cancellationToken);
            }
        }

        public void Complete()
        {
            _isCompleted = true;
        }
    }
}
