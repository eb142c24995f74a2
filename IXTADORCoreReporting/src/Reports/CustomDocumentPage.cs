/*
 * Wraps a WPF visual as a document page that can notify subscribers through Locked, and tears down
 * the view models behind its user controls when disposed. LockPage only raises Locked; the page
 * builders attach the subscribers. Dispose handles either a single UserControl root or a
 * DockPanel, whose UserControl children are each disposed before the panel is emptied.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorCoreReporting.Reports
{
	public class CustomDocumentPage : DocumentPage
	{
		public event Action Locked;

		private Visual _visual;

		#region Constructors
		public CustomDocumentPage(Visual visual)
			: base(visual)
		{
			_visual = visual;
		}

		public CustomDocumentPage(Visual visual, Size pageSize, Rect bleedBox, Rect contentBox)
			: base(visual, pageSize, bleedBox, contentBox)
		{
			_visual = visual;
		}
		#endregion

		public void LockPage()
		{
			if (Locked != null)
				Locked();
		}

		#region IDisposable implementation
		public override void Dispose()
		{
			//Dispose the visual.
			if (_visual is UserControl)
			{
				Dispose((UserControl)_visual);
			}
			else if (_visual is DockPanel)
			{
				DockPanel dockPanel = (DockPanel)_visual;

				foreach (object control in dockPanel.Children)
					if (control is UserControl)
						Dispose((UserControl)control);

				dockPanel.Children.Clear();
			}
			_visual = null;
			base.Dispose();
		}

		private void Dispose(UserControl control)
		{
			if (control == null)
				return;

			// The view model is looked for first in DataContext, then in Content, so either way of
			// binding is covered; only the first match is disposed.
			ViewModel viewModel = (control.DataContext as ViewModel) ?? (control.Content as ViewModel);

			if (viewModel != null)
				viewModel.Dispose();

			control.DataContext = null;
			control.Content = null;
		}
		#endregion
	}
}
