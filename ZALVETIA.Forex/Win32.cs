/*
 * Declares user32 functions for converting client coordinates to screen coordinates, moving and
 * sizing a window, and bringing a window to the foreground. POINT's sequential two-int layout
 * matches the native structure.
 */
using System;
using System.Windows;
using System.Runtime.InteropServices;

internal static class Win32 {
	[StructLayout(LayoutKind.Sequential)]
	public struct POINT {
		public int X;
		public int Y;

		public POINT(int x, int y) {
			this.X = x;
			this.Y = y;
		}

		public POINT(Point pt) {
			// Convert.ToInt32 rounds halves to even, so 2.5 becomes 2 and 3.5 becomes 4.
			this.X = Convert.ToInt32(pt.X);
			this.Y = Convert.ToInt32(pt.Y);
		}
	};

	[DllImport("user32.dll")]
	internal static extern bool ClientToScreen(IntPtr hWnd, ref POINT lpPoint);

	[DllImport("user32.dll")]
	internal static extern bool MoveWindow(IntPtr hWnd, int X, int Y, int nWidth, int nHeight, bool bRepaint);

	[DllImport("user32.dll")]
	internal static extern bool SetForegroundWindow(IntPtr hWnd);
}
