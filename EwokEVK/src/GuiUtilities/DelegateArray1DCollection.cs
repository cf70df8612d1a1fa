namespace GuiUtilities
{
    /// <summary>
    /// Indexed view whose elements are fetched through a delegate on every read, so a binding
    /// path such as "Name[3]" always shows the owner's current value.
    /// </summary>
    public class DelegateArray1DCollection<T>
    {
        public delegate T getValDelegate(int index);

        private getValDelegate m_getVal;

        public DelegateArray1DCollection(getValDelegate getVal)
        {
            m_getVal = getVal;
        }

        public T this[int index]
        {
            get { return m_getVal(index); }
        }
    }
}
