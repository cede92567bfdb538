namespace producerConsumerGenerics
{
    /// <summary>
    /// A full buffer joins both sides, so one instance can be the put side of one stage and the
    /// take side of the next.
    /// </summary>
    public interface IBuffer<T> : IPutBuffer<T>, ITakeBuffer<T> { }

    /// <summary>
    /// The putting side of a buffer.
    /// </summary>
    public interface IPutBuffer<T>
    {
        int Count {get;}
        bool isEmpty();
        void put(T element);
        bool Ending {get; set;}
        bool Ended {get;}
    }

    //ended prevents taking after it.
    public interface ITakeBuffer<T>
    {
        int Count{ get; }
        bool isEmpty();
        T take();
        bool Ending { get; set; }
        bool Ended { get; }
    }
}
