/*
 * Holds one immutable gradient entry: an integer value with its upper and lower transition points,
 * all fixed by the constructor and exposed read-only. No ordering between the three is checked.
 */
using API;

namespace SensorModel
{
    public class RangeColourGradientItem
    {
        //===========================================================
        // Local data
        //===========================================================

        int m_value;

        int m_upperTransition;
        int m_lowerTransition;

        //===========================================================
        // Interface
        //===========================================================

        // Constructor
        public RangeColourGradientItem(int value, int upperTransition, int lowerTransition)
        {
            m_value = value;

            m_upperTransition = upperTransition;
            m_lowerTransition = lowerTransition;
        }

        /// <summary>
        /// Data returns the constructor's value argument.
        /// </summary>
        public int Data
        {
            get { return m_value; }
        }
        public int UpperTransition
        {
            get { return m_upperTransition; }
        }
        public int LowerTransition
        {
            get { return m_lowerTransition; }
        }
    }
}
