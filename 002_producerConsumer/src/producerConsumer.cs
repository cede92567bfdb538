/*
 * Moves integers between threads through blocking buffers. A producer puts a counting sequence and
 * then the shared marker value, and consumers, middlemen and duplicators take from and put into
 * buffers until they see that marker. Each buffer uses its own queue as the monitor lock. Take
 * waits while the queue is empty, and the bounded Put waits while it is full. After the marker is
 * taken, the buffer returns the marker to every later taker. Program wires these pieces into
 * several thread or task layouts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;

namespace producerConsumer{ 
public interface IBuffer {
    int Count { get; }
    bool IsEmpty();
    int Take();
    void Put(int element);
};
/// <summary>
/// The Queue instance is both the storage and the lock object for Monitor, so every subclass must
/// lock on it around each access.
/// </summary>
public abstract class AbstractBuffer : IBuffer {

    public int Count { get { return Queue.Count; } }
    
    public bool IsEmpty()
    {
        // Monitor is reentrant, so Put and Take can call this while already holding the lock on
        // Queue.
        Monitor.Enter(Queue);
        try
        {
            return Queue.Count == 0;
        }
        finally
        {
            Monitor.Exit(Queue);
        }
    }
	
	public abstract void Put(int element);
    
    public abstract int Take();

    protected readonly Queue<int> Queue = new Queue<int>();
}
public class BoundedBuffer : AbstractBuffer {
    public BoundedBuffer(int capacity)
    {
        if (capacity <= 0)
            throw new ArgumentOutOfRangeException("Negative size: " + capacity);
        _capacity = capacity;
    }

    private readonly int _capacity;
	/// <summary>
	/// Becomes true once the marker has been dequeued and is never reset.
	/// </summary>
	private bool _ending = false;
    public int Capacity { get { return _capacity; } }

    /// <summary>
    /// Returns true if the buffer is full
    /// </summary>
    /// <returns>true if the buffer is full, and false otherwise</returns>
    public bool IsFull()
    {
        Monitor.Enter(Queue);
        try
        {
            return Queue.Count == _capacity;
        }
        finally
        {
            Monitor.Exit(Queue);
        }
    }
    public override void Put(int element)
    {
		// This flag is read before the lock is acquired.
		if(_ending){
			throw new InvalidOperationException("Trying to put after putting the STOP_VALUE");
		}
		
        Monitor.Enter(Queue);
        try
        {
            // The loop re-checks after every wake because PulseAll wakes every waiter, and another
            // thread may have filled the queue first.
            while (IsFull())
                Monitor.Wait(Queue);

            Queue.Enqueue(element);
            // Takers only wait when the queue is empty, so a pulse is needed only when the count
            // goes from zero to one.
            if (Queue.Count == 1)
                Monitor.PulseAll(Queue);
        }
        finally
        {
            Monitor.Exit(Queue);
        }
    }
    public override int Take()
    {
        Monitor.Enter(Queue);
        try
        {
            // Waiting ends when an item arrives or when another taker has consumed the marker and
            // pulsed.
            while (IsEmpty() && !_ending)
                Monitor.Wait(Queue);
			// After the end, the marker is returned without dequeuing, so each later Take stops at
			// once.
			if(_ending){
				return Producer.LastItem;
			}
				
			int result = Queue.Dequeue();
			// The marker is matched by value, so -1 must never be put as an ordinary item.
			// Taking it wakes every waiting taker, so each returns the marker too.
			if(result == Producer.LastItem){
				_ending = true;
				Monitor.PulseAll(Queue);
			}
			
            // Putters only wait when the queue is full. With capacity 4, a dequeue that leaves 3
            // items is the full-to-not-full transition that wakes them.
            if (Queue.Count == _capacity - 1)
                Monitor.PulseAll(Queue);
			
            return result;
        }
        finally
        {
            Monitor.Exit(Queue);
        }
    }
}
/// <summary>
/// Run blocks on Take and prints each value. It exits after printing the marker.
/// </summary>
public class Consumer {
private readonly IBuffer _buffer;

    public Consumer(IBuffer buffer){
        _buffer = buffer;
    }
    
    public void Run(){
        while(true){
            int taken = _buffer.Take();
            Console.WriteLine("Consumer take: " + taken);
            if(taken == Producer.LastItem)
                break;
        }
        
    }
}
public class Duplicator{
    private readonly IBuffer _incoming;
    private readonly IBuffer _outgoing1;
    private readonly IBuffer _outgoing2;

    public Duplicator (IBuffer incoming, IBuffer outgoing1, IBuffer outgoing2)
    {
        _incoming = incoming;
        _outgoing1 = outgoing1;
        _outgoing2 = outgoing2;
    }
    
    /// <summary>
    /// Each item goes to the first output and then the second. A full output blocks the loop, so a
    /// slow consumer stalls both branches.
    /// </summary>
    public void Run(){
        while(true){
            int consumed = _incoming.Take();
            Console.WriteLine("Duplicator consumed {0}", consumed);
            if(consumed == Producer.LastItem){
                break;
            }
            _outgoing1.Put(consumed);
            _outgoing2.Put(consumed);
        }
        // The marker is not copied inside the loop, so it is put here once per output so that each
        // downstream reader stops.
        _outgoing1.Put(Producer.LastItem);
        _outgoing2.Put(Producer.LastItem);
    }
}
/// <summary>
/// part of producer-middleman-consumer pattern, which
/// consumes from the producer and produces in the consumer
/// </summary>
public class MiddleMan {
    private readonly IBuffer _fromBuffer;
    private readonly IBuffer _toBuffer;

    public MiddleMan (IBuffer fromBuffer, IBuffer toBuffer)
    {
        _fromBuffer = fromBuffer;
        _toBuffer = toBuffer;
    }
    
    public void Run(){
        while(true){
            int got = _fromBuffer.Take();
            // The marker is forwarded before the loop breaks, so the next stage also stops.
            _toBuffer.Put(got);
            Console.WriteLine("Middleman handled: {0}", got);
            if(got == Producer.LastItem)
                break;
        }
        
    }
}

public class Producer {
    private readonly IBuffer _buffer;
    private readonly int _howMany;

    public Producer (IBuffer buffer, int howMany)
    {
        if(buffer == null)
            throw new ArgumentNullException("buffer");
        if(howMany < 0)
            throw new ArgumentOutOfRangeException("howMany", howMany, "howMany must be a positive number");
        _buffer = buffer;
        _howMany = howMany;
    }
	
	public static int LastItem = -1;
    
    /// <summary>
    /// Puts 0 through howMany-1 and then the marker. With howMany 0, only the marker is put.
    /// </summary>
    public void Run(){
        for(int i = 0; i < _howMany; i++){
            _buffer.Put(i);
            Console.WriteLine("Producer put " + i);
        }
        _buffer.Put(LastItem);
    }
}
/// <summary>
/// Main program with different variations
/// </summary>
class Program{
    /// <summary>
    /// Only one of the scenarios is run. The others are not called.
    /// </summary>
    static void Main(){
        ProducerDuplicatorConsumer();
        
    }
    
	private static void SimpleProducerConsumer(){
		
		IBuffer bb = new BoundedBuffer(4);
		var producer = new Producer(bb, 10);
		var consumer = new Consumer(bb);

		var producerTh = new Thread(producer.Run);
		var consumerTh = new Thread(consumer.Run);

		// These are foreground threads, so the process keeps running until both threads finish.
		producerTh.Start();
		consumerTh.Start();
		

	}
	/// <summary>
	/// Only one consumer dequeues the marker. The ending flag then makes the other consumer's Take
	/// return the marker too, so both threads end.
	/// </summary>
	private static void Producer2Consumers()
    {
        IBuffer bb = new BoundedBuffer(5);
        var producer = new Producer(bb, 10);
        var consumer1 = new Consumer(bb);
        var consumer2 = new Consumer(bb);

        var producerTh = new Thread(producer.Run);
        var consumerTh = new Thread(consumer1.Run);
        var consumerTh2 = new Thread(consumer2.Run);

        producerTh.Start();
        consumerTh.Start();
        consumerTh2.Start();


    }
    private static void ProducerMiddlemanConsumer(){
        IBuffer bb1 = new BoundedBuffer(4);
        IBuffer bb2 = new BoundedBuffer(5);
        var producer = new Producer(bb1, 10);
        MiddleMan mm = new MiddleMan(bb1, bb2);
        var consumer = new Consumer(bb2);

        var producerTh = new Thread(producer.Run);
        var middlemanTh = new Thread(mm.Run);
        var consumerTh = new Thread(consumer.Run);

        producerTh.Start();
        middlemanTh.Start();
        consumerTh.Start();
    }
    private static void ProducerConsumerUnboundedBuffer(){
        IBuffer ub = new UnboundedBuffer();
        var producer = new Producer(ub, 10);
        var consumer = new Consumer(ub);

        var producerTh = new Thread(producer.Run);
        var consumerTh = new Thread(consumer.Run);

        producerTh.Start();
        consumerTh.Start();
    }
    /// <summary>
    /// The two output buffers have different capacities, so the consumers can progress at different
    /// rates within those limits.
    /// </summary>
    private static void ProducerDuplicatorConsumer(){
        IBuffer bb = new BoundedBuffer(3);
        IBuffer bbCons1 = new BoundedBuffer(4);
        IBuffer bbCons2 = new BoundedBuffer(2);

        Producer prod = new Producer(bb, 10);
        Duplicator dup = new Duplicator(bb, bbCons1, bbCons2);
        Consumer cons1 = new Consumer(bbCons1);
        Consumer cons2 = new Consumer(bbCons2);
        
        // StartNew runs each Run on a thread-pool thread. These are background threads that end
        // when the process exits.
        Task.Factory.StartNew(prod.Run);
        Task.Factory.StartNew(dup.Run);
        Task.Factory.StartNew(cons1.Run);
        Task.Factory.StartNew(cons2.Run);
		
		// Main returns after this pause, and the process ends whether or not the tasks have
		// finished.
		Thread.Sleep(1000);

    }
}

/// <summary>
/// Has no capacity limit, so Put never waits. Take follows the same marker rules as BoundedBuffer.
/// </summary>
public class UnboundedBuffer : AbstractBuffer {
	private bool _ending = false;
    public override int Take()
    {
        Monitor.Enter(Queue);
        try
        {
            while (IsEmpty() && !_ending)
                Monitor.Wait(Queue);
			if(_ending){
				return Producer.LastItem;
			}
				
			int result = Queue.Dequeue();
			if(result == Producer.LastItem){
				_ending = true;
				Monitor.PulseAll(Queue);
			}

			return result;
        }
        finally
        {
            Monitor.Exit(Queue);
        }
    }
    public override void Put(int element)
    {
		if(_ending){
			throw new InvalidOperationException("Trying to put after putting the STOP_VALUE");
		}
        Monitor.Enter(Queue);
        try
        {
            Queue.Enqueue(element);
            // Count reads Queue.Count directly, and that is covered by the lock taken above.
            if (Count == 1)
                Monitor.PulseAll(Queue);
        }
        finally
        {
            Monitor.Exit(Queue);
        }
    }
}
}
