/*
 * Pairs a record of any type with a buffer status and separate read and write positions.
 */
namespace CyvaRex.Data
{
    public struct BufferRecord<T>
    {
        public BufferRecordStatus Status;
        public int Reads;//Read position
        public int Writes;//Write position
        public T Record;
    }

    public enum BufferRecordStatus
    {
        Readable = 0,
        Writable = 1,
        None = 2
    }
}
