using System;


namespace producerConsumerGenerics
{
    /// <summary>
    /// Consumer gets the buffer and calls take until the buffer has ended
    /// </summary>
    public class Consumer<T>
    {
        private readonly ITakeBuffer<T> buffer;

        public Consumer(ITakeBuffer<T> buffer)
        {
            this.buffer = buffer;
        }

        public void run()
        {
            // The loop stops only once the buffer has ended, so every item put before Ending is
            // set is taken first. A take that throws means the buffer ended while it waited.
            while (!buffer.Ended)
            {
                T element;
                try
                {
                    element = buffer.take();
                }
                catch (InvalidOperationException)
                {
                    break;
                }
                Console.WriteLine("Consumer take: " + element);
            }
            Console.WriteLine("Consumer is done");
        }
    }
}
