namespace OBVATO.Utilities
{
    /// <summary>
    /// Turns objects of type T into bytes and back, for a cache that stores bytes; callers that
    /// give none get JSON.
    /// </summary>
    public interface IJCObjectSerializer<T>
    {
        byte[] SerializeObject(T item);

        T DeserializeObject(byte[] data);
    }
}
