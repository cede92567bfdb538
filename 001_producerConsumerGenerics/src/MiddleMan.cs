using System;

namespace producerConsumerGenerics
{
    /// <summary>
    /// The MiddleMan takes from the first buffer and puts to the next.
    /// Look at take() and put() to understand why we need seperate "types" IPutBuffer<T> and ITakeBuffer<T>
    /// </summary>
    public class MiddleMan<T>
    {
        private readonly ITakeBuffer<T> fromBuffer;
        private readonly IPutBuffer<T>  toBuffer;

        public MiddleMan(ITakeBuffer<T> fromBuffer, IPutBuffer<T> toBuffer)
        {
            this.fromBuffer = fromBuffer;
            this.toBuffer   = toBuffer;
        }

        public void run()
        {
            // Each item is put into toBuffer before the next take, so a full toBuffer also holds
            // back this stage.
            // A take that throws means fromBuffer ended while this stage waited.
            while (!fromBuffer.Ended)
            {
                T item;
                try
                {
                    item = fromBuffer.take();
                }
                catch (InvalidOperationException)
                {
                    break;
                }
                toBuffer.put(item);
                Console.WriteLine("Middleman handled: " + item);
            }
            // Passes the end on to the next stage once every item from fromBuffer has been
            // forwarded.
            toBuffer.Ending = true;
            Console.WriteLine("MiddleMan is done");
        }
    }
}       
