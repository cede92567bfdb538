/*
 * A fixed-capacity blocking queue. Put waits while the queue holds capacity items, and take waits
 * while it is empty and not ending; both hold the lock on the shared queue. The take that empties
 * an ending buffer marks it ended, and takes after that throw.
 */
using System;
using System.Threading;

namespace producerConsumerGenerics
{

    /// <summary>
    /// Bounded-Buffer with a capacity.
    /// When the buffer is full put waits until an element is taken.
    /// </summary>
    public class BoundedBuffer<T> : AbstractBuffer<T>
    {
        private readonly int capacity;

        /// <summary>
        /// Zero is rejected too, so the buffer always has at least one slot for isFull and the
        /// capacity - 1 check.
        /// </summary>
        public BoundedBuffer(string name, int capacity) : base(name) {
            if (capacity <= 0)
            {
                throw new ArgumentOutOfRangeException("Negative size: " + capacity);
            }
            this.capacity = capacity;
        }

        public int Capacity
        {
            get
            {
                return capacity;
            }
        }

        public bool isFull()
        {
            Monitor.Enter(queue);
            try
            {
                return queue.Count == capacity;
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

            Monitor.Enter(queue); //lock owned by 'queue'
            try
            {
                // The wait sits in a loop because PulseAll wakes every waiter, and another putter
                // may fill the freed slot before this one gets the lock back.
                while (isFull())
                {
                    Monitor.Wait(queue);    //release the lock and wait until an element is taken
                }
                queue.Enqueue(element);
                Monitor.PulseAll(queue);    //wake all threads waiting on the queue
            }
            finally
            {
                Monitor.Exit(queue);
            }
        }

        public override T take()
        {
            Monitor.Enter(queue);
            try
            {

                // The loop also stops once ending is set. A taker blocked on an empty queue then
                // wakes from the Ending setter's pulse and reaches the ended check instead of
                // waiting forever.
                while (isEmpty() && !ending)
                {
                    Console.WriteLine("Waiting on take");
                    Monitor.Wait(queue);
                }
                if (ended)
                {
                    throw new InvalidOperationException("Trying to take after ended ...");
                }
                var item = queue.Dequeue();
                // Putters wait only on a full queue, so only a take from a full queue needs to
                // wake them. With capacity 4, a take that leaves 3 pulses, and one that leaves 2
                // does not.
                if (queue.Count == capacity - 1)
                {
                    Monitor.PulseAll(queue);
                }
                if (queue.Count == 0 && ending)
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
    }
}
