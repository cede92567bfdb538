/*
 * Tests the non-generic producer-consumer program, where the end of the stream is the value
 * Producer.LastItem, printed as -1. Each scenario is called by reflection and waited on until
 * every consumer has printed taking -1. The taken numbers are then compared with 0 to 9 plus one
 * marker per consumer. Direct buffer tests check argument validation and that taking the marker
 * wakes every waiting taker and ends the buffer.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using producerConsumer;
using Xunit;

namespace Tests
{
    public class ProducerConsumerTests
    {
        [Fact]
        public void ProgramDuplicatesEveryItemAndTheMarkerToBothConsumers()
        {
            int[] taken = Run.Taken(Run.Program("producerConsumer.dll"));
            // Range(-1, 11) gives -1 through 9. Each number appears twice because both consumers
            // print every item and the marker. Sorting removes the thread-dependent order.
            Assert.Equal(Enumerable.Range(-1, 11).SelectMany(i => new[] { i, i }), taken.OrderBy(i => i));
        }

        [Theory]
        [InlineData("SimpleProducerConsumer", 1)]
        [InlineData("Producer2Consumers", 2)]
        [InlineData("ProducerMiddlemanConsumer", 1)]
        [InlineData("ProducerConsumerUnboundedBuffer", 1)]
        public void EveryScenarioEndsEachConsumerAfterEveryItem(string scenario, int consumers)
        {
            var program = typeof(Producer).Assembly.GetType("producerConsumer.Program")!;
            int[] taken = Run.Taken(Run.Scenario(program, scenario, "Consumer take: -1", consumers));
            // For Producer2Consumers, consumers is 2, so the expected values are 0..9 followed by
            // two markers, one for each consumer.
            var expected = Enumerable.Range(0, 10).Concat(Enumerable.Repeat(Producer.LastItem, consumers));
            Assert.Equal(expected.OrderBy(i => i), taken.OrderBy(i => i));
            // The exact order is checked only with one consumer, since two consumers interleave
            // unpredictably.
            if (consumers == 1)
            {
                Assert.Equal(expected, taken);
            }
        }

        [Fact]
        public void ProducerAndBoundedBufferRejectBadArguments()
        {
            Assert.Throws<ArgumentNullException>(() => new Producer(null!, 10));
            Assert.Throws<ArgumentOutOfRangeException>(() => new Producer(new UnboundedBuffer(), -1));
            Assert.Throws<ArgumentOutOfRangeException>(() => new BoundedBuffer(0));
        }

        [Fact]
        public async Task TakenMarkerWakesEveryTakerAndEndsTheBuffer()
        {
            foreach (IBuffer buffer in new IBuffer[] { new BoundedBuffer(4), new UnboundedBuffer() })
            {
                var waiting = new[]
                {
                    Task.Factory.StartNew(buffer.Take, TaskCreationOptions.LongRunning),
                    Task.Factory.StartNew(buffer.Take, TaskCreationOptions.LongRunning),
                };
                Thread.Sleep(100);
                buffer.Put(Producer.LastItem);
                // A single Put of the marker must release both blocked takers, and each receives
                // the marker.
                Assert.Equal(new[] { Producer.LastItem, Producer.LastItem }, await Task.WhenAll(waiting).WaitAsync(TimeSpan.FromSeconds(5)));
                // A later take still returns the marker instead of blocking, and after that Put
                // throws because the buffer has ended.
                Assert.Equal(Producer.LastItem, await Task.Run(buffer.Take).WaitAsync(TimeSpan.FromSeconds(5)));
                Assert.Throws<InvalidOperationException>(() => buffer.Put(1));
            }
        }
    }
}
