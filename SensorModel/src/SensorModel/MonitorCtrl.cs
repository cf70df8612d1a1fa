/*
 * Sets display brightness by writing Windows gamma ramps through gdi32 and user32 calls on the
 * screen device context. The constructor reads the current ramp into m_dfltRamp and throws if that
 * read fails. SetBrightness writes a linear ramp scaled by a byte, and SetDefaultBrightness writes
 * the saved ramp back.
 */
using System;
using System.IO.Ports;
using System.Windows.Forms;
using System.Threading;
using System.Runtime.InteropServices;

namespace SensorModel
{
	// Wrapper for Monitor Contrast and Brightness
	public class MonitorCtrl
	{
		public struct GammaRamp
		{
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
			public ushort[] red;

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
			public ushort[] green;

			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
			public ushort[] blue;
		}

		[DllImport("gdi32.dll")]
		public static extern bool SetDeviceGammaRamp(IntPtr hDC, ref GammaRamp lpRamp);

		[DllImport("gdi32.dll")]
		public static extern bool GetDeviceGammaRamp(IntPtr hDC, ref GammaRamp lpRamp);

		[DllImport("user32.dll")]
		private static extern IntPtr GetDC(IntPtr hWnd);

		/// <summary>
		/// Filled by GetMonitorParameters in the constructor, and written back unchanged by
		/// SetDefaultBrightness.
		/// </summary>
		private GammaRamp m_dfltRamp = new GammaRamp();

		public MonitorCtrl()
		{
			bool success = false;

			success = GetMonitorParameters();

			if (!success)
			{
				throw new Exception("MonitorCtrl failed in constructor.");
			}
		}

		public bool GetMonitorParameters()
		{
			bool success = GetDeviceGammaRamp(GetDC(IntPtr.Zero), ref m_dfltRamp);
			return success;
		}

		public bool SetGammaRamp(GammaRamp ramp)
		{
			bool success = false;

			success = SetDeviceGammaRamp(GetDC(IntPtr.Zero), ref ramp);

			return success;
		}

		public bool SetBrightness(byte brightness)
		{
			bool success = false;

			GammaRamp ramp = new GammaRamp();

			ramp.red = new ushort[256];
			ramp.blue = new ushort[256];
			ramp.green = new ushort[256];
			
			for (int i = 0; i < 256; i++)
			{
				// The slope is brightness plus 128. For example, brightness 0 gives entry 255 =
				// 255 * 128 = 32640, and brightness 128 gives 255 * 256 = 65280.
				int huevalue = i * (brightness + 128);
				
				// Larger brightness values can exceed the ushort range, for example 255 * 383 =
				// 97665, so they are capped at 65535.
				if (huevalue > 65535)
				{
					huevalue = 65535;
				}

				ramp.red[i] = (ushort)huevalue;
				ramp.blue[i] = (ushort)huevalue;
				ramp.green[i] = (ushort)huevalue;
			}

			SetGammaRamp(ramp);

			return success;
		}

		public bool SetDefaultBrightness()
		{
			bool success = false;

			success = SetGammaRamp(m_dfltRamp);

			return success;
		}
	}
}
