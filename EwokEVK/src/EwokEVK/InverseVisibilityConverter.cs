namespace EwokEVK
{
    /// <summary>
    /// Collapses an element while the bound bool is true and shows it otherwise.
    /// </summary>
    public class InverseVisibilityConverter : VisibilityConverter
    {
        public InverseVisibilityConverter()
        {
            m_inverse = true;
        }
    }
}
