using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Ixtador.Wpf.Util {
	public static class VisualTreeUtil {
		/// <summary>
		/// Walks up the visual tree and returns the nearest ancestor of type T, or null at the
		/// root; the child itself is never returned.
		/// </summary>
		public static T FindParent<T>(DependencyObject child)
			where T : DependencyObject {
			//get parent item
			var parentObject = VisualTreeHelper.GetParent(child);

			//we've reached the end of the tree
			if (parentObject == null) {
				return null;
			}

			//check if the parent matches the type we're looking for
			var parent = parentObject as T;
			if (parent != null) {
				return parent;
			}
			return FindParent<T>(parentObject);
		}
	
		/// <summary>
		/// Depth-first, lazy search; a match is yielded before its own descendants, and the search
		/// continues below a match.
		/// </summary>
		public static IEnumerable<T> FindChildren<T>(this DependencyObject parent) where T : DependencyObject {
			var count = VisualTreeHelper.GetChildrenCount(parent);
			for (var i = 0; i < count; i++) {
				var child = VisualTreeHelper.GetChild(parent, i);
				if (child as T != null) {
					yield return (T)child;
				}
				foreach (var grandChild in FindChildren<T>(child)) {
					yield return grandChild;
				}
			}
		}
	}
}
