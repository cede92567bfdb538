/*
 * Wires producers, consumers and an optional middle stage to buffers, then runs each on its own
 * thread; Main starts only the three-stage pipeline. The start methods return at once without
 * joining. The process stays alive until these foreground threads finish.
 */
using System;
using System.Threading;

namespace producerConsumerGenerics
{
    class Program
    {
        private static ItemFactory<int> integerFactory = new IntegerFactory();

        static void Main(string[] args)
        {
            producerMiddlemanConsumer();
        }

        private static void simpleProducerConsumer()
        {
            // With 40 slots and only 5 items, the producer never blocks on a full buffer.
            IBuffer<int> buffer    = new BoundedBuffer<int>("Buffer", 40);
            Producer<int> producer = new Producer<int>(buffer, 5, integerFactory);
            Consumer<int> consumer = new Consumer<int>(buffer);

            Thread producerThread = new Thread(producer.run);
            Thread consumerThread = new Thread(consumer.run);
            producerThread.Start(); consumerThread.Start();
        }

        /// <summary>
        /// Producer produces until limit then ends buffer.
        /// Consumer takes from buffer until end.
        /// </summary>
        private static void ProducerConsumerUnboundedBuffer()
        {
            IBuffer<int> buffer    = new UnboundedBuffer<int>("Buffer");
            Producer<int> producer = new Producer<int>(buffer, 10, integerFactory);
            Consumer<int> consumer = new Consumer<int>(buffer);

            Thread producerThread = new Thread(new ThreadStart(producer.run));
            Thread consumerThread = new Thread(new ThreadStart(consumer.run));
            producerThread.Start(); consumerThread.Start();
        }

        private static void Producer2Consumers()
        {
            IBuffer<int> buffer    = new UnboundedBuffer<int>("Buffer");
            Producer<int> producer = new Producer<int>(buffer, 10, integerFactory);
            Consumer<int> consumer1 = new Consumer<int>(buffer);
            // Both consumers share one buffer. Since take dequeues under the lock, each of the 10
            // items goes to exactly one of them.
            Consumer<int> consumer2 = new Consumer<int>(buffer);

            Thread producerThread = new Thread(new ThreadStart(producer.run));
            Thread consumerThread1 = new Thread(new ThreadStart(consumer1.run));
            Thread consumerThread2 = new Thread(new ThreadStart(consumer2.run));

            producerThread.Start(); consumerThread1.Start(); consumerThread2.Start();
        }

        private static void producerMiddlemanConsumer() {
            // Items 0 to 9 flow from producer to buffer1, then to the middleman, buffer2 and the
            // consumer. Buffer1's 4 slots hold at most 4 produced items waiting for the middleman.
            IBuffer<int> buffer1         = new BoundedBuffer<int>("Buffer1", 4);
            IBuffer<int> buffer2         = new BoundedBuffer<int>("Buffer2", 5);
            Producer<int> producer       = new Producer<int>(buffer1, 10, integerFactory);
            MiddleMan<int> middleman     = new MiddleMan<int>(buffer1, buffer2);
            Consumer<int> consumer       = new Consumer<int>(buffer2);

            Thread producerThread        = new Thread(producer.run);
            Thread middleThread          = new Thread(middleman.run);
            Thread consumerThread        = new Thread(consumer.run);
            // The end passes down the chain: the producer ends buffer1, and the middleman sets
            // buffer2 ending once buffer1 has ended.
            producerThread.Start(); middleThread.Start(); consumerThread.Start();
        }
    }
}
