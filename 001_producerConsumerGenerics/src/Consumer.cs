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
            // The loop stops only once a take has emptied an ending buffer, so every item put
            // before Ending is set is taken first.
            while (!buffer.Ended)
            {
                T element = buffer.take();
                Console.WriteLine("Consumer take: " + element);
            }
            Console.WriteLine("Consumer is done");
        }
    }
}
