using System;
using System.Threading;

namespace producerConsumerGenerics
{
    public class UnboundedBuffer<T> : AbstractBuffer<T>
    {
        public UnboundedBuffer(string name) : base(name)
        {
        }

        /// <summary>
        /// Blocks while the queue is empty and not ending; the last take after Ending is set marks
        /// the buffer ended, and a take on an ended buffer throws.
        /// </summary>
        public override T take() {
            Monitor.Enter(queue);
            try
            {
                // Re-checked in a loop because PulseAll wakes every waiting taker and another
                // taker may empty the queue first.
                while (isEmpty() && !ending)
                {
                    Monitor.Wait(queue);
                }
                if (ended)
                {
                    throw new InvalidOperationException("Trying to take after ending");
                }
                var item = queue.Dequeue();
                if (ending && queue.Count == 0)
                {
                    ended = true;
                }
                return item;
            }
            finally
            {
                Monitor.Exit(queue);
            }
        }

        public override void put(T element)
        {
            if (ending)
            {
                throw new InvalidOperationException("Trying to put after putting the STOP_VALUE");
            }

            Monitor.Enter(queue);
            try
            {
                queue.Enqueue(element);
                // Waiters exist only while the queue is empty, so pulsing when the first element
                // arrives is enough to wake them.
                if (Count == 1)
                {
                    Monitor.PulseAll(queue);
                }
            }
            finally
            {
                Monitor.Exit(queue);
            }
        }
    }
}
