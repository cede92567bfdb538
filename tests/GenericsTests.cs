/*
 * Tests the generic producer-consumer program in three ways: as a separate process, through its
 * private scenario methods called by reflection via Run, and by using both buffer kinds directly.
 * Program and scenario output is reduced to the numbers printed after "Consumer take: " and
 * compared with the expected run. The buffer tests show that setting Ending makes put refuse new
 * items, and that Ended becomes true only once the buffer is also empty.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using producerConsumerGenerics;
using Xunit;

namespace Tests
{
    public class GenericsTests
    {
        /// <summary>
        /// Builds new, empty buffers on every call, so each test loop starts clean. The bounded one
        /// has capacity 4.
        /// </summary>
        private static AbstractBuffer<int>[] BothBuffers()
        {
            return new AbstractBuffer<int>[] { new BoundedBuffer<int>("Bounded", 4), new UnboundedBuffer<int>("Unbounded") };
        }

        [Fact]
        public void ProgramPassesEveryItemThroughBothStagesAndEnds()
        {
            string output = Run.Program("producerConsumerGenerics.dll");
            Assert.Equal(Enumerable.Range(0, 10), Run.Taken(output));
            Assert.Contains("MiddleMan is done", output);
            Assert.Contains("Consumer is done", output);
        }

        [Theory]
        [InlineData("simpleProducerConsumer", 5, 1)]
        [InlineData("ProducerConsumerUnboundedBuffer", 10, 1)]
        [InlineData("Producer2Consumers", 10, 2)]
        public void EveryScenarioTakesEachItemOnceAndEnds(string scenario, int howMany, int consumers)
        {
            var program = typeof(Consumer<>).Assembly.GetType("producerConsumerGenerics.Program")!;
            int[] taken = Run.Taken(Run.Scenario(program, scenario, "Consumer is done", consumers));
            // With several consumers the print order depends on thread timing, so only the sorted
            // numbers are compared. A single consumer must print 0 to howMany - 1 in order.
            Assert.Equal(Enumerable.Range(0, howMany), consumers == 1 ? taken : taken.OrderBy(i => i));
        }

        [Fact]
        public async Task EndingAnEmptyBufferEndsItAndWakesAWaitingTaker()
        {
            foreach (var buffer in BothBuffers())
            {
                // LongRunning gives the blocking take its own thread. The 100 ms sleep lets it
                // start waiting before Ending is set.
                var taker = Task.Factory.StartNew(buffer.take, TaskCreationOptions.LongRunning);
                Thread.Sleep(100);
                buffer.Ending = true;
                Assert.True(buffer.Ended);
                await Assert.ThrowsAsync<InvalidOperationException>(() => taker.WaitAsync(TimeSpan.FromSeconds(5)));
            }
        }

        [Fact]
        public void EndingBufferRefusesPutsAndEndedBufferRefusesTakes()
        {
            Assert.Throws<ArgumentOutOfRangeException>(() => new BoundedBuffer<int>("Buffer", 0));
            foreach (var buffer in BothBuffers())
            {
                buffer.put(7);
                buffer.Ending = true;
                // The buffer still holds 7, so it is ending but not yet ended. Taking that last
                // item is what ends it.
                Assert.False(buffer.Ended);
                Assert.Throws<InvalidOperationException>(() => buffer.put(8));
                Assert.Equal(7, buffer.take());
                Assert.True(buffer.Ended);
                Assert.Throws<InvalidOperationException>(() => buffer.take());
            }
        }
    }
}
