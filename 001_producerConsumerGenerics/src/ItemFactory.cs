/*
 * Turns a producer's loop index into the item it puts.
 */
namespace producerConsumerGenerics
{
    public interface ItemFactory<T>
    {
        T createItem(int element);
    }
}
