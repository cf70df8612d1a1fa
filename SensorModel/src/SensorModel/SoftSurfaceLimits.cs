/*
 * Holds a range in millimetres with lower and upper per-SPAD signal limits in mcps. The range is
 * fixed at construction, both limits can be changed later, and the parameterless constructor
 * zeroes all three.
 */
using System;
using System.Windows.Threading;
using System.Windows;
namespace SensorModel
{
	public class  SoftSurfaceLimits
	{
		private float m_range_mm;
		private float m_upperSignalLimitPerSpad_mcps;
		private float m_lowerSignalLimitPerSpad_mcps;

		/// <summary>
		/// The lower limit comes before the upper in the argument list.
		/// </summary>
		public SoftSurfaceLimits(float range_mm, float lowerSignalLimitPerSpad_mcps, float upperSignalLimitPerSpad_mcps) 
		{
			m_range_mm = range_mm;
			m_upperSignalLimitPerSpad_mcps = upperSignalLimitPerSpad_mcps;
			m_lowerSignalLimitPerSpad_mcps = lowerSignalLimitPerSpad_mcps;
        }
        public SoftSurfaceLimits()
		{
			m_range_mm = 0;
			m_upperSignalLimitPerSpad_mcps = 0;
			m_lowerSignalLimitPerSpad_mcps = 0;
        }
		 
		public float Range
		{
			get { return m_range_mm;}
		}
		 
		public float UpperSignalLimitPerSpad_mcps 
		{ 
			get { return m_upperSignalLimitPerSpad_mcps; } 
			set { m_upperSignalLimitPerSpad_mcps = value;} 
		}
		public float LowerSignalLimitPerSpad_mcps 
		{ 
			get { return m_lowerSignalLimitPerSpad_mcps; } 
			set { m_lowerSignalLimitPerSpad_mcps = value;} 
		}
	}
}
