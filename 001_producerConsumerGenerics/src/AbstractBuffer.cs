using System;
using System.Threading;
using System.Collections.Generic;

namespace producerConsumerGenerics
{
    /// <summary>
    /// Barebones base class for the buffers.
    /// Holds the queue, which is also the lock, the name
    /// and the ending/ended state shared by all buffer types.
    /// </summary>
    public abstract class AbstractBuffer<T> : IBuffer<T>
    {
        /// <summary>
        /// The queue doubles as the monitor for every method here; Monitor is reentrant, so isEmpty
        /// and isFull can lock again from inside put and take.
        /// </summary>
        protected readonly Queue<T> queue = new Queue<T>();

        protected readonly string name;
        /// <summary>
        /// Ending means no more puts will come; ended means the last item has also been taken.
        /// </summary>
        protected bool ending = false;
        protected bool ended  = false;

        public AbstractBuffer (string name)
     {
            this.name = name;
        }

        /// <summary>
        /// Reads the count without taking the lock.
        /// </summary>
        public int Count
        {
            get
            {
                return queue.Count;
            }
        }

        public bool isEmpty()
        {
            Monitor.Enter(queue);
            try
            {
                return queue.Count == 0;
            }
            finally
            {
                Monitor.Exit(queue);
            }
        }

        public bool Ending
        {
            get {
                return ending;
            }
            // Taken under the lock so a taker holding the lock between its check and its dequeue
            // sees the change only after that step. An already empty queue has lost its last item,
            // so the buffer ends at once, and waiting takers are woken to see it.
            set {
                Monitor.Enter(queue);
                try
                {
                    this.ending = value;
                    if (ending && queue.Count == 0)
                    {
                        ended = true;
                    }
                    Monitor.PulseAll(queue);
                    Console.WriteLine(name + " ending");
                }
                finally
                {
                    Monitor.Exit(queue);
                }
            }
        }

        public bool Ended
        {
            get
            {
                Monitor.Enter(queue);
                try
                {
                    return ended;
                }
                finally
                {
                    Monitor.Exit(queue);
                }
            }
        }

        public abstract T take();
        public abstract void put(T element);
    }
}
