// Stand-in for the DynamicDataDisplay charting library (Microsoft.Research.DynamicDataDisplay)
// used by EwokEVK's data-log tab. It draws nothing and holds only the members the
// project calls.

namespace Microsoft.Research.DynamicDataDisplay.Common
{
    /// <summary>
    /// Fixed-capacity ring of <typeparamref name="T"/>. The project only derives from it and
    /// constructs it, so only the storage is here.
    /// </summary>
    public class RingArray<T>
    {
        private readonly T[] items;

        public RingArray(int capacity)
        {
            items = new T[capacity];
        }
    }
}
