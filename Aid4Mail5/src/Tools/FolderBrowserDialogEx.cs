/*
 * Adds ShowDialog overloads to FolderBrowserDialog that can first send a synthetic Right-arrow
 * key-down through user32 keybd_event, so the keystroke is queued before the modal dialog opens
 * and reaches it once shown. PressKey sends a key-down, or a key-up when up is true.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Aid4Mail5.Tools {

internal static class FolderBrowserDialogEx {

	[DllImport("user32.dll", EntryPoint = "keybd_event", SetLastError = true)]
	private static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, UIntPtr dwExtraInfo);


	public static void PressKey(Keys key, bool up) {
		const int KEYEVENTF_EXTENDEDKEY = 0x1;
		const int KEYEVENTF_KEYUP = 0x2;

		if (up) {
			// Release combines the extended-key flag with the key-up flag.
			keybd_event((byte)key, 0x45, KEYEVENTF_EXTENDEDKEY | KEYEVENTF_KEYUP, UIntPtr.Zero);
		}
		else {
			keybd_event((byte)key, 0x45, KEYEVENTF_EXTENDEDKEY, UIntPtr.Zero);
		}
	}

	public static DialogResult ShowDialog(this FolderBrowserDialog dialog, bool scrollIntoView) {
		return ShowDialog(dialog, null, scrollIntoView);
	}

	public static DialogResult ShowDialog(this FolderBrowserDialog dialog, IWin32Window owner, bool scrollIntoView) {
		if (scrollIntoView) {
			PressKey(Keys.Right, false);
		}

		return dialog.ShowDialog(owner);
	}
}
}
