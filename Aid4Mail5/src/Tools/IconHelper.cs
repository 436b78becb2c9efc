/*
 * Edits a WPF window's native styles by reading and rewriting its Win32 style words through user32
 * calls on the window handle.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Aid4Mail5.Tools
{
	/// <summary>
	/// Removes the icon and the minimize button from a window's title bar. Call from
	/// OnSourceInitialized, once the window has a handle.
	/// </summary>
	public static class IconHelper
	{
		const int GWL_STYLE = -16, GWL_EXSTYLE = -20;
		const int WS_MINIMIZEBOX = 0x20000, WS_EX_DLGMODALFRAME = 0x0001;
		const int SWP_NOSIZE = 0x0001, SWP_NOMOVE = 0x0002, SWP_NOZORDER = 0x0004, SWP_FRAMECHANGED = 0x0020;
		const uint WM_SETICON = 0x0080;

		[DllImport("user32.dll")]
		static extern int GetWindowLong(IntPtr hwnd, int index);

		[DllImport("user32.dll")]
		static extern int SetWindowLong(IntPtr hwnd, int index, int newStyle);

		[DllImport("user32.dll")]
		static extern bool SetWindowPos(IntPtr hwnd, IntPtr hwndInsertAfter, int x, int y, int width, int height, uint flags);

		[DllImport("user32.dll")]
		static extern IntPtr SendMessage(IntPtr hwnd, uint msg, IntPtr wParam, IntPtr lParam);

		public static void RemoveIcon(Window window)
		{
			IntPtr hwnd = new WindowInteropHelper(window).Handle;
			// ORing into the current value keeps every other extended style bit as it was.
			SetWindowLong(hwnd, GWL_EXSTYLE, GetWindowLong(hwnd, GWL_EXSTYLE) | WS_EX_DLGMODALFRAME);
			// A wParam of 1 targets the big icon and 0 the small one; a zero lParam leaves no icon
			// in their place.
			SendMessage(hwnd, WM_SETICON, new IntPtr(1), IntPtr.Zero);
			SendMessage(hwnd, WM_SETICON, IntPtr.Zero, IntPtr.Zero);
			// The frame picks up the style change only after SWP_FRAMECHANGED; the other flags
			// make the zero position, size and insert-after arguments ignored.
			SetWindowPos(hwnd, IntPtr.Zero, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE | SWP_NOZORDER | SWP_FRAMECHANGED);
		}

		public static void RemoveMinIcon(Window window)
		{
			IntPtr hwnd = new WindowInteropHelper(window).Handle;
			// ANDing with the inverted bit clears only the minimize box, leaving the other style
			// bits as read.
			SetWindowLong(hwnd, GWL_STYLE, GetWindowLong(hwnd, GWL_STYLE) & ~WS_MINIMIZEBOX);
		}
	}
}
