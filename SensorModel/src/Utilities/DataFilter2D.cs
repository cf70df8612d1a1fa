using System;
using System.Collections.Generic;
using System.Drawing;

namespace Utilities
{
    //
    // DataFilter2D - provides a generic data filter that can be used to filter 2D signals such as X,Y plane data
    //
    public class DataFilter2D
    {
        /// <summary>
        /// Two independent windows; a point with a NaN or infinite coordinate is dropped from both
        /// axes so X and Y stay paired.
        /// </summary>
        protected DataFilter m_xAxis;
        protected DataFilter m_yAxis;

        public DataFilter2D( int maxSize )
        {
            m_xAxis = new DataFilter( maxSize, false );
            m_yAxis = new DataFilter( maxSize, false );
        }

        public void add( PointF point )
        {
            if( float.IsNaN( point.X ) || float.IsInfinity( point.X ) ||
                float.IsNaN( point.Y ) || float.IsInfinity( point.Y ) )
            {
                return;
            }
            m_xAxis.add( point.X );
            m_yAxis.add( point.Y );
        }

        public void clear()
        {
            m_xAxis.clear();
            m_yAxis.clear();
        }

        public float meanX()
        {
            return m_xAxis.mean();
        }

        public float meanY()
        {
            return m_yAxis.mean();
        }

        public float stdDevX()
        {
            return m_xAxis.stdDev();
        }

        public float stdDevY()
        {
            return m_yAxis.stdDev();
        }

        /// <summary>
        /// Least-squares slope of Y against X, rounded to 3 decimal places like
        /// DataFilter.gradient().
        /// </summary>
        public float gradient()
        {
            //
            // Initialise the gradient
            //
            float gradient = 0.0f;

            //
            // Get access to the data
            //
            List<float> dataX = m_xAxis.data();
            List<float> dataY = m_yAxis.data();

            //
            // Get access to the point count
            //
            int count = dataX.Count;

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
                    sumX += dataX[index];
                    sumY += dataY[index];
                    sumXY += dataX[index] * dataY[index];
                    sumXX += dataX[index] * dataX[index];
                }
                // Zero when every X is equal (vertical line), in which case 0 is returned instead
                // of an infinite slope.
                double denom = count * sumXX - sumX * sumX;
                if( denom != 0 )
                {
                    gradient = ((count * sumXY) - (sumX * sumY)) / (float)denom;
                    gradient = (float)Math.Floor( (1000 * gradient) + 0.5 ) / 1000;
                }
                else
                {
                    gradient = 0.0f;
                }
            }

            return gradient;
        }
    }
}
