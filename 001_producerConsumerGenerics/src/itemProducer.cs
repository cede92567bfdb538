using System;

namespace producerConsumerGenerics
{
    /// <summary>
    /// Specialized IntegerFactory that makes ints
    /// </summary>
    public class IntegerFactory : ItemFactory<int> {
        public int createItem(int element)
        {
            return element;
        }
    }

    /// <summary>
    /// Producer puts items to buffer using a factory.
    /// When producing is done sets buffer.Ending = true.
    /// 
    /// When Consumer takes the last item from the ending buffer
    /// the consumer thread ends because
    /// buffer.Ended == true
    /// </summary>
    public class Producer<T>
    {
        private readonly IPutBuffer<T> buffer;
        private readonly int howMany;
        private readonly ItemFactory<T> factory;

        public Producer(IPutBuffer<T> buffer, int howMany, ItemFactory<T> factory)
        {
            this.buffer = buffer;
            this.howMany = howMany;
            this.factory = factory;
        }

        public void run()
        {
            // Items are created from the indices 0 to howMany - 1, so howMany of zero puts nothing
            // and only ends the buffer.
            for (int i = 0; i < howMany; ++i)
            {
                T item = factory.createItem(i);
                buffer.put(item);
                Console.WriteLine("Producer put " + item);
            }
            // Set only after the last put, because put refuses any element once the buffer is
            // ending.
            buffer.Ending = true;
            Console.WriteLine("Producer is done");
        }
    }
}
