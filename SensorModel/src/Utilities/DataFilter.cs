using System;
using System.Collections.Generic;

namespace Utilities
{
    //
    // Data filter class
    //
    // Provides ability to filter data
    //  - calculates the mean
    //  - calculates the peak
    //  - calculates the min
    //  - calculates the standard deviation
    //  - calculates the linear least squares gradient
    //
    //  it also provides the ability to apply filter damping
    //
    public class DataFilter : IEnumerable<float>
    {
        //
        // Error codes
        //
        public enum ErrorCode
        {
            /// <summary>
            /// Returned by no method shown here; the empty-filter accessors return 0 or NaN instead
            /// of signalling this code.
            /// </summary>
            Empty,   // No readings stored in filter
        };

        protected List<float>   m_data = null;        // The data being filtered
        protected int           m_maxSize;            // Maximum data size
        protected float         m_peak;               // Peak value
        protected float         m_min;                // Minimum value
        /// <summary>
        /// Sentinels chosen so the first comparison in mean() always replaces them: any finite
        /// reading is above MinValue and below MaxValue.
        /// </summary>
        protected const float   cInvalidPeak = Single.MinValue; // invalid peak
        protected const float   cInvalidMin = Single.MaxValue;  // invalid min
        protected bool          m_damping = false;    // Filter damping
        protected float         m_dampingFactor = 0;  // Damping factor
        protected float         m_lastDampedValue = 0;// Last damped value
        protected float         m_dampedValue = 0;    // Current damped value
        protected const string  cErrorMsgEmpty = "DataFilter::Empty";
        /// <summary>
        /// Damping factor is a percentage of weight given to the previous damped value: 0 means no
        /// smoothing, 100 means the output never moves.
        /// </summary>
        protected const float   cDampingFactorMax = 100;      // max damping factor
        protected const float   cDampingFactorMin = 0;        // min damping factor

        //
        // Constructor
        //
        public DataFilter( int maxSize, bool damping = false )
        {
            // maxSize is the window length; add() trims when Count reaches or exceeds it, so it
            // must be at least 1 for the window to hold.
            m_maxSize = maxSize;                  // store the maxsize
            m_peak = cInvalidPeak;                // reset the peak
            m_min = cInvalidMin;                  // reset the min
            m_data = new List<float>();           // create a data list
            m_damping = damping;
        }

        //
        // Return the enumerator for this object - allows for each syntax
        //
        public IEnumerator<float> GetEnumerator() 
        { 
            return  m_data.GetEnumerator(); 
        } // method - GetEnumerator

        //
        // Return the enumerator for this object - allows for each syntax
        //
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        } // method - IEnumerable.GetEnumerator

        //
        // Set the damping factor
        //
        public void setDampingFactor( float dampingFactor ) 
        { 
            m_dampingFactor = dampingFactor;
            if( m_dampingFactor > cDampingFactorMax )
            {
                m_dampingFactor = cDampingFactorMax;
            }
            else if( m_dampingFactor < cDampingFactorMin )
            {
                m_dampingFactor = cDampingFactorMin;
            }
        } // method - setDampingFactor

        //
        // Return the data
        //
        public List<float> data() 
        { 
            return m_data; 
        } // method - data

        //
        // Add values to the filter
        //
        public void add( float val )
        {
            //
            // Check for valid value
            //
            if( !Single.IsNaN( val ) && !Single.IsInfinity( val ) )
            {
                //
                // Check for a full buffer, remove first element if full
                //
                if( m_data.Count >= m_maxSize )
                {
                    // Drops the oldest readings so the list acts as a sliding window of the most
                    // recent maxSize values.
                    m_data.RemoveRange( 0, m_data.Count - m_maxSize + 1 );
                }
                else if( m_data.Count == 0 )
                {
                    // Seeds peak and min from the first reading so peak() and min() report a real
                    // value before mean() has been called.
                    m_peak = val;
                    m_min = val;
                }

                //
                // Add the value to the buffer.
                //
                m_data.Add( val );

                // Damping is fed every accepted reading, so the damped value lags the raw stream
                // independently of the window size.
                if( m_damping )
                {
                    applyDamping( val );
                }
            }
        } // method - add

        //
        // Clears the filter
        //
        public virtual void clear()
        {
            m_data.Clear();
            // Restores the sentinels; peak() and min() still return NaN while empty, so the
            // sentinels are never exposed.
            m_peak = cInvalidPeak;
            m_min = cInvalidMin;
        } // method - clear

        //
        // Get access to the count
        //
        public int count() 
        { 
            return m_data.Count; 
        } // method count

        //
        // Get access to the max size
        //
        public int size()
        { 
            return m_maxSize; 
        } // method size

        //
        // Resize the filter
        //
        public void resize( int size )
        {
            // Does not trim existing data immediately; if shrunk below Count, the next add()
            // drops the oldest readings down to the new size.
            m_maxSize = size;
        }

        //
        // Get access to the last value added
        //
        public float last()
        {
            // Throws ArgumentOutOfRangeException when empty; callers must check count() first.
            return m_data[m_data.Count-1];
        } // method - last

        //
        // Get access to the mean
        //
        public float mean()
        {
            // Also refreshes peak and min over the whole window as a side effect.
            return mean( m_data.Count );
        } // method - mean

        //
        // Get access to the mean over count samples
        //
        public float mean( int count )
        {
            float mean = 0;

            try
            {
                //
                // Check for no elements
                //
                if( m_data.Count == 0 )
                {
                    return 0;
                }

                // Peak and min are recomputed here over the same span as the mean, so after
                // mean(n) they describe only the last n readings, not the whole window.
                m_peak = cInvalidPeak;
                m_min = cInvalidMin;

                //
                // Calculte the start
                //
                int dataCount = m_data.Count;
                int start = 0;
                if( count < dataCount )
                {
                    // Takes the most recent count readings, e.g. 10 stored and count 4 gives
                    // indexes 6..9.
                    start = dataCount - count;
                }
                else if( count > dataCount )
                {
                    // Clamps so the divisor matches the number of readings actually summed.
                    count = dataCount;
                }

                //
                // Update the peak and minimum
                //
                float total = 0;
                for( int index = start; index < dataCount; index++ )
                {
                    total += m_data[index];
                    if( m_data[index] > m_peak )
                    {
                        m_peak = m_data[index];
                    }
                    if( m_data[index] < m_min )
                    {
                        m_min = m_data[index];
                    }
                }

                //
                // Calculate the mean
                //
                mean = total / count;
            }
            catch( Exception )
            {
            }

            // Returns 0 if the division or indexing throws, e.g. when count is 0 or negative.
            return mean;
        } // method - mean

        //
        // Get access to the peak
        //
        public float peak()
        {
            if( m_data.Count == 0 )
            {
                return Single.NaN;
            }

            // Only reflects values seen by the last mean() call plus the first add(); later
            // additions do not update it until mean() runs again.
            return m_peak;
        } // method - peak

        //
        // Get access to the minimum
        //
        public float min()
        {
            if( m_data.Count == 0 )
            {
                return Single.NaN;
            }

            return m_min;
        } // method - min

        //
        // Get access to the median i.e. the middle number over a period
        //
        public float median()
        {
            //
            // Check for no elements
            //
            if( m_data.Count == 0 )
            {
                return 0;
            }

            float[] array = m_data.ToArray();
            Array.Sort( array );
            // Takes the upper middle element for an even count, e.g. sorted {1,2,3,4} gives 3, not
            // 2.5.
            return array[array.Length / 2];
        } // method - median

        //
        // Get access to the median i.e. the middle number over a period
        //
        public float median( int count )
        {
            //
            // Check for no elements
            //
            if( m_data.Count == 0 )
            {
                return 0;
            }

            if( count > m_data.Count )
            {
                count = m_data.Count; 
            }

            // Takes the newest count readings; a count of 0 or less makes GetRange or the index
            // throw.
            List<float> dataSection = m_data.GetRange( m_data.Count - count, count );

            float[] array = dataSection.ToArray();
            Array.Sort( array );
            return array[array.Length / 2];
        } // method - median

        //
        // Get access to the standard deviation
        //
        public float stdDev()
        {
            int     count = m_data.Count;
            double  diffSum = 0;
            float   resultSD = 0;

            if( count > 1 )
            {
                //
                // Calculate the mean
                //
                float totalMean = mean();

                //
                // Calculate average distance from mean
                //
                float delta = 0;

                for( int index = 0; index < count; index++ )
                {
                    delta = m_data[index] - totalMean;
                    diffSum += delta * delta;
                }
                // Sample deviation (n-1 divisor), e.g. readings 2 and 4 give mean 3, squared sum
                // 2, variance 2, result about 1.414.
                diffSum = diffSum / (count - 1);
                resultSD = (float)Math.Sqrt( diffSum );
            }

            return resultSD;
        } // method - stdDev

        //
        // Get access to the linear least squares fit
        //
        public virtual float gradient()
        {
            //
            // Get access to the point count
            //
            int count = m_data.Count;

            //
            // Initialise the gradient
            //
            float gradient = 0.0f;

            if( count > 1 )
            {
                //
                // Initialise the sum holders
                //
                float sumX = 0.0f;
                float sumY = 0.0f;
                float sumXY = 0.0f;
                float sumXX = 0.0f;

                //
                // Calculate the slope
                //
                for( int index = 0; index < count; index++ )
                {
                    // X is the sample index, so the slope is change per reading, not per unit
                    // time.
                    sumX += index;
                    sumY += m_data[index];
                    sumXY += index * m_data[index];
                    sumXX += index * index;
                }
                // Only zero if count is 1, which the guard above excludes; kept as a
                // divide-by-zero guard.
                double denom = count * sumXX - sumX * sumX;
                if( denom != 0 )
                {
                    gradient = ((count * sumXY) - (sumX * sumY)) / (float)denom;
                    // Rounds to 3 decimal places, e.g. 0.12345 becomes 0.123 and 0.1235 becomes
                    // 0.124.
                    gradient = (float)Math.Floor( (1000 * gradient) + 0.5 ) / 1000;
                }
                else
                {
                    gradient = 0.0f;
                }
            }

            return gradient;
        } // method - gradient

        //
        // Get the damped value
        //
        public float dampedValue()
        {
            return  m_dampedValue;
        }

        //
        // Apply damping to the result
        //
        protected void applyDamping( float val )
        {
            // Weighted blend, e.g. factor 75, new reading 100, previous 20 gives 25 + 15 = 40.
            m_dampedValue = (val * (cDampingFactorMax - m_dampingFactor)/cDampingFactorMax)
                               + ((m_lastDampedValue * m_dampingFactor)/cDampingFactorMax);
            // The first damped value blends against 0, so early outputs start low until the
            // average converges.
            m_lastDampedValue = m_dampedValue;
        }

    }; // class DataFilter
}
