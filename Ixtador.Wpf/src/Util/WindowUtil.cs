/*
 * Tests whether a positioned window lies wholly inside a single screen.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using Rectangle = System.Drawing.Rectangle;

namespace Ixtador.Wpf.Util {
	public class WindowUtil {

		public static bool IsWindowVisible(Window window) {
			if (window == null || double.IsNaN(window.Left) || double.IsNaN(window.Top)) {
				return false;
			}

			foreach (var screen in Screen.AllScreens) {
				// Auto sizes (NaN) fall back to the rendered size. A window straddling two screens
				// returns false; for example, Left 1800 with Width 200 overruns a 1920-wide
				// screen.
				var windowPositionRect = new Rectangle(Convert.ToInt32(window.Left), Convert.ToInt32(window.Top), Convert.ToInt32(double.IsNaN(window.Width) ? window.ActualWidth : window.Width), Convert.ToInt32(double.IsNaN(window.Height) ? window.ActualHeight : window.Height));
				if (screen.Bounds.Contains(windowPositionRect)) {
					return true;
				}
			}
			return false;
		}
	}
}
