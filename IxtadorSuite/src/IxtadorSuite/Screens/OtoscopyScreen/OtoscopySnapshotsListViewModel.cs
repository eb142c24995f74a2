/*
 * Holds up to 24 snapshots captured from the live video and keeps a header text and a count event
 * in step with them. Each capture arriving through LiveVideoViewModel's ImageCapturedEvent, each
 * delete and each clear changes Snapshots. Each one then raises CapturedImagesCountChanged with
 * the new count and whether the limit is reached, and rewrites HeaderText. The delete and expand
 * commands find the ListView inside the sending view, select the row under the mouse and act on
 * its index.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuite.Services;
using ValbeLia.IxtadorSuite.Source.Screens.OtoscopyScreen;
using Telerik.Windows.Controls;

namespace ValbeLia.IxtadorSuite.Screens.OtoscopyScreen
{
	public class OtoscopySnapshotsListViewModel: ViewModel
	{
		/// <summary>
		/// Once Count equals this, further captures are dropped without notice.
		/// </summary>
		private const int MaximumCapturedImages = 24;
		private const int NoSelectedIndex = -1;
		private static readonly Type ClassType;
		private readonly PropertyFactory<OtoscopySnapshotsListViewModel> propertyFactory;
		private const string HeaderTextPropertyName = "HeaderText";
		private readonly Property<string> headerTextProperty;
		private readonly LiveVideoViewModel viewModel;
		public event EventHandler<CapturedImagesChangedEventArgs> CapturedImagesCountChanged;
		public static readonly RoutedUICommand DeleteImageCommand;
		public static readonly RoutedUICommand ExpandImageCommand;
		public ObservableCollection<Snapshot> Snapshots { get; }

		public string HeaderText
		{
			get { return headerTextProperty.Value; }
			private set { headerTextProperty.Value = value; }
		}

		public bool HasUnassignedSnapshots
		{
			get
			{
				return Snapshots.Any(s => s.ImageAssigned.Equals(false));
			}
		}

		public int UnassignedSnapshotsCount
		{
			get
			{
				return Snapshots.Count(s => s.ImageAssigned.Equals(false));
			}
		}

		static OtoscopySnapshotsListViewModel()
		{
			ClassType = typeof (OtoscopySnapshotsListViewModel);
			DeleteImageCommand = GuiUtil.CreateRoutedUICommand(ClassType, Properties.Resources.DeletePhrase);
			ExpandImageCommand = GuiUtil.CreateRoutedUICommand(ClassType, Properties.Resources.ExpandImagePhrase);
		}

		public OtoscopySnapshotsListViewModel(LiveVideoViewModel liveVideoViewModel)
		{
			viewModel = liveVideoViewModel;
			viewModel.ImageCapturedEvent += OnSnapshotCaptured;
			RegisterClassCommandBinding(ClassType, DeleteImageCommand, DeleteImageCommandExecuted, null);
			RegisterClassCommandBinding(ClassType, ExpandImageCommand, ExpandImageCommandExecuted, null);

			// Snapshots must exist before the header is built, because GetFormattedHeaderText
			// reads its Count; the header starts at 0 of the maximum.
			Snapshots = new ObservableCollection<Snapshot>();
			propertyFactory = new PropertyFactory<OtoscopySnapshotsListViewModel>(OnPropertyChangedEvent);
			propertyFactory.CreateProperty(HeaderTextPropertyName, out headerTextProperty, GetFormattedHeaderText());
		}

		public void DeleteSnapshots()
		{
			Snapshots.Clear();
			OnCapturedImageCountChanged(new CapturedImagesChangedEventArgs(Snapshots.Count, Snapshots.Count == MaximumCapturedImages));
			HeaderText = GetFormattedHeaderText();
		}

		private string GetFormattedHeaderText()
		{
			return string.Format(Properties.Resources.CapturedImagesPhrase, Snapshots.Count, MaximumCapturedImages);
		}

		private void OnSnapshotCaptured(object sender, ImageCapturedEventArgs e)
		{
			if (Snapshots.Count.Equals(MaximumCapturedImages))
			{
				return;
			}
			// The timestamp is local time when the event reaches this handler, and each new
			// snapshot starts unassigned.
			var snapshot = new Snapshot
			{
				Image = e.BitmapSource,
				TimeStamp = DateTime.Now,
				ImageAssigned = false
			};
			Snapshots.Add(snapshot);
			OnCapturedImageCountChanged(new CapturedImagesChangedEventArgs(Snapshots.Count, Snapshots.Count == MaximumCapturedImages));
			HeaderText = GetFormattedHeaderText();
		}

		private void DeleteImageCommandExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			// Null if sender is not an OtoscopySnapshotsListView or contains no ListView.
			var snapshotListView = GetDescendentOfType<ListView>(sender as OtoscopySnapshotsListView);

			// First throws InvalidOperationException if no row reports IsMouseOver; selecting the
			// row makes SelectedIndex point at it.
			var item = snapshotListView.ChildrenOfType<ListViewItem>().First(childItem => childItem.IsMouseOver);

			item.IsSelected = true;

			var selectedIndex = snapshotListView.SelectedIndex;

			// The list index is applied to Snapshots, so the rows must be in the same order as
			// Snapshots.
			Snapshots.RemoveAt(selectedIndex);
			OnCapturedImageCountChanged(new CapturedImagesChangedEventArgs(Snapshots.Count, Snapshots.Count == MaximumCapturedImages));
			HeaderText = GetFormattedHeaderText();
		}

		public void ExpandImageCommandExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			var snapshotListView = GetDescendentOfType<ListView>(sender as OtoscopySnapshotsListView);

			var item = snapshotListView.ChildrenOfType<ListViewItem>().First(childItem => childItem.IsMouseOver);

			item.IsSelected = true;

			if (snapshotListView.SelectedIndex.Equals(NoSelectedIndex))
			{
				return;
			}

			var expandImageService = new ExpandImageService(snapshotListView);
			expandImageService.ShowDialog();
		}

		/// <summary>
		/// Depth-first search: each child is tested, and a non-matching child's whole subtree is
		/// searched before its next sibling, so the first match in visual-tree order is returned.
		/// </summary>
		private static T GetDescendentOfType<T>(DependencyObject parent) where T : FrameworkElement
		{
			if (parent == null)
			{
				return null;
			}

			for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
			{
				var child = VisualTreeHelper.GetChild(parent, i);
				var result = (child as T) ?? GetDescendentOfType<T>(child);
				if (result != null)
				{
					return result;
				}
			}

			return null;
		}

		protected virtual void OnCapturedImageCountChanged(CapturedImagesChangedEventArgs e)
		{
			CapturedImagesCountChanged?.Invoke(this, e);
		}

		public void UpdateSnapshots(AssignedImageDeletedEventArgs e)
		{
			// A matching snapshot drops the deleted id; then any snapshot whose set is empty,
			// matching or not, is marked unassigned. E.g. a snapshot assigned to ids A and B loses
			// A and stays assigned, and a later deletion of B empties the set and clears
			// ImageAssigned.
			foreach (var snapshot in Snapshots)
			{
				if (IsSameImage(e.Image, snapshot.Image))
				{
					snapshot.ImageAssignedTo.Remove(e.ImageId);
				}
				if (!snapshot.ImageAssignedTo.Any())
				{
					snapshot.ImageAssigned = false;
				}
			}
		}

		/// <summary>
		/// Compares content, not references: both images are PNG-encoded and the Base64 texts
		/// compared, and each call encodes the deleted image again.
		/// </summary>
		private bool IsSameImage(BitmapSource image1, BitmapSource image2)
		{
			string image1String = BitmapSourceToString(image1, new PngBitmapEncoder());
			string image2String = BitmapSourceToString(image2, new PngBitmapEncoder());
			return image1String.Equals(image2String);
		}

		private string BitmapSourceToString(BitmapSource bitmapSource, BitmapEncoder bitmapEncoder)
		{
			// A fresh encoder is needed per image because an encoder keeps every frame added to it
			// and can be saved only once.
			using (var stream = new System.IO.MemoryStream())
			{
				bitmapEncoder.Frames.Add(BitmapFrame.Create(bitmapSource));
				bitmapEncoder.Save(stream);

				return Convert.ToBase64String(stream.ToArray());
			}
		}

		public override void Dispose()
		{
			base.Dispose();
			propertyFactory.Dispose();
			// Unsubscribing stops captures reaching this instance and drops the live video view
			// model's reference to it.
			Snapshots.Clear();
			viewModel.ImageCapturedEvent -= OnSnapshotCaptured;
		}
	}
}
