/*
 * Shows one snapshot from a snapshots ListView at full size and lets the user step to the previous
 * or next one or delete the shown one. Every command reads or moves the ListView's SelectedIndex.
 * UpdateProperties then copies the selected Snapshot's image and timestamp into the bindable
 * properties. The three routed commands are created once per type, and each instance registers its
 * handlers for them in the constructor.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuite.Source.Screens.OtoscopyScreen;
using ValbeLia.IxtadorSuite.Properties;

namespace ValbeLia.IxtadorSuite.Screens.OtoscopyScreen
{
	public class ExpandImageViewModel : ViewModel
	{
		private static readonly Type ClassType;
		private readonly PropertyFactory<ExpandImageViewModel> propertyFactory;
		/// <summary>
		/// These names match the public properties below and are the keys each property is created
		/// under by the factory.
		/// </summary>
		private const string ImagePropertyName = "Image";
		private const string ImageNameProperty = "ImageName";
		private const string ShortTimestampPropertyName = "ShortTimestamp";
		private const string PreviousButtonVisibilityPropertyName = "PreviousButtonVisibility";
		private const string NextButtonVisibilityPropertyName = "NextButtonVisibility";
		private readonly Property<BitmapSource> imageProperty;
		private readonly Property<string> shortTimestampProperty;
		private readonly Property<bool> previousButtonVisibilityProperty;
		private readonly Property<bool> nextButtonVisibilityProperty;
		private readonly Property<string> imageNameProperty;
		public static readonly RoutedUICommand DeleteImageCommand;
		public static readonly RoutedUICommand NextImageCommand;
		public static readonly RoutedUICommand PreviousImageCommand;
		private readonly ListView snapshotsListView;
		private readonly Action deleteAction;

		public BitmapSource Image
		{
			get { return imageProperty.Value; }
			private set { imageProperty.Value = value; }
		}

		public string ImageName
		{
			get { return imageNameProperty.Value; }
			private set { imageNameProperty.Value = value; }
		}
		public string ShortTimestamp
		{
			get { return shortTimestampProperty.Value; }
			private set { shortTimestampProperty.Value = value; }
		}

		public bool PreviousButtonVisibility
		{
			get { return previousButtonVisibilityProperty.Value; }
			private set { previousButtonVisibilityProperty.Value = value; }
		}

		public bool NextButtonVisibility
		{
			get { return nextButtonVisibilityProperty.Value; }
			private set { nextButtonVisibilityProperty.Value = value; }
		}

		/// <summary>
		/// Builds the three commands once for the type, each labelled with a resource phrase.
		/// </summary>
		static ExpandImageViewModel()
		{
			ClassType = typeof(ExpandImageViewModel);
			DeleteImageCommand = GuiUtil.CreateRoutedUICommand(ClassType, Resources.DeletePhrase);
			NextImageCommand = GuiUtil.CreateRoutedUICommand(ClassType, Resources.NextPhrase);
			PreviousImageCommand = GuiUtil.CreateRoutedUICommand(ClassType, Resources.PreviousPhrase);
		}

		/// <summary>
		/// Chains to the one-argument constructor first, so ShortTimestamp already holds the
		/// selected snapshot's value here. A null deleteAction returns early and leaves both
		/// navigation buttons at their default of visible.
		/// </summary>
		public ExpandImageViewModel(ListView snapshotsListView, Action deleteAction,  string imageId) : this(snapshotsListView)
		{
			this.deleteAction = deleteAction;

			if (deleteAction == null)
			{
				return;
			}

			// With a delete callback both navigation buttons are hidden and the title joins id and
			// timestamp, e.g. id "3" and timestamp "10:15" give "3 - 10:15".
			PreviousButtonVisibility = false;
			NextButtonVisibility = false;
			ImageName = imageId + " - " + ShortTimestamp;
		}
		public ExpandImageViewModel(ListView snapshotsListView)
		{
			this.snapshotsListView = snapshotsListView;
			RegisterClassCommandBinding(ClassType, DeleteImageCommand, DeleteImageCommandExecuted, DeleteImageCommandCanExecute);
			RegisterClassCommandBinding(ClassType, NextImageCommand, NextImageCommandExecuted, NextImageCommandCanExecute);
			RegisterClassCommandBinding(ClassType, PreviousImageCommand, PreviousImageCommandExecuted, PreviousImageCommandCanExecute);

			// The properties must exist before UpdateProperties runs, since the setters write
			// through them; ImageName starts empty and both button flags start true.
			propertyFactory = new PropertyFactory<ExpandImageViewModel>(OnPropertyChangedEvent);
			propertyFactory.CreateProperty(ImagePropertyName, out imageProperty);
			propertyFactory.CreateProperty(ImageNameProperty, out imageNameProperty, string.Empty);
			propertyFactory.CreateProperty(ShortTimestampPropertyName, out shortTimestampProperty);
			propertyFactory.CreateProperty(PreviousButtonVisibilityPropertyName, out previousButtonVisibilityProperty, true);
			propertyFactory.CreateProperty(NextButtonVisibilityPropertyName, out nextButtonVisibilityProperty, true);

			UpdateProperties(snapshotsListView.SelectedItem as Snapshot);
		}

		private int SnapshotsListViewItemCount
		{
			get { return snapshotsListView.Items.Count; }
		}

		private int SnapshotsListViewSelectedIndex
		{
			get { return snapshotsListView.SelectedIndex; }
		}

		private void DeleteImageCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// Enabled only while the list has a row and one is selected, since SelectedIndex is -1
			// when nothing is selected.
			var canExecute = (SnapshotsListViewItemCount >= 1) && (SnapshotsListViewSelectedIndex >= 0);
			e.CanExecute = canExecute;
		}

		private void DeleteImageCommandExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			// The index is read before removal because removing the selected row can change
			// SelectedIndex.
			var selectedIndex = SnapshotsListViewSelectedIndex;
			RemoveImage(selectedIndex);
			SelectNextAvailableImage(selectedIndex);
			UpdateProperties(snapshotsListView.SelectedItem as Snapshot);
		}

		private void UpdateProperties(Snapshot snapshot)
		{
			Image = snapshot?.Image;
			ShortTimestamp = snapshot?.ShortTimestamp;
			// ImageName mirrors the timestamp, which replaces any id prefix set by the
			// three-argument constructor.
			ImageName = ShortTimestamp;
		}

		private void RemoveImage(int currentSelectedIndex)
		{
			
			// SourceCollection is the ItemsSource when one is set, and WPF forbids removing
			// through Items while an ItemsSource is in use, so a bound
			// ObservableCollection<Snapshot> is edited directly and the ListView follows its
			// change notification.
			var snapshotsListViewSource = snapshotsListView.Items.SourceCollection as ObservableCollection<Snapshot>;

			if (snapshotsListViewSource == null)
			{
				// Other sources are edited through Items, and only this branch notifies
				// deleteAction.
				snapshotsListView.Items.RemoveAt(currentSelectedIndex);

				deleteAction?.Invoke();
				return;
			}

			snapshotsListViewSource?.RemoveAt(currentSelectedIndex);
		}

		private void SelectNextAvailableImage(int currentSelectedIndex)
		{
			if (SnapshotsListViewItemCount == 0)
			{
				snapshotsListView.SelectedIndex = -1;
				return;
			}

			// After deleting row 0, the old row 1 has moved into index 0 and is selected;
			// otherwise the row before the deleted one is selected, e.g. deleting index 3 of 5
			// rows selects index 2.
			if (currentSelectedIndex == 0)
			{
				snapshotsListView.SelectedIndex = currentSelectedIndex;
				return;
			}

			snapshotsListView.SelectedIndex = currentSelectedIndex - 1;
		}

		private void PreviousImageCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// Needs a row before the current one: with 3 rows, indexes 1 and 2 enable Previous and
			// index 0 does not.
			var canExecute = (SnapshotsListViewItemCount > 1) && (SnapshotsListViewSelectedIndex > 0);
			e.CanExecute = canExecute;
		}

		private void PreviousImageCommandExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			snapshotsListView.SelectedIndex -= 1;
			UpdateProperties(snapshotsListView.SelectedItem as Snapshot);
		}

		private void NextImageCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// Needs a row after the current one: with 3 rows, only indexes 0 and 1 pass; with 2
			// rows and nothing selected, -1 also passes and Next selects row 0.
			var canExecute = (SnapshotsListViewItemCount > 1) && (SnapshotsListViewSelectedIndex < SnapshotsListViewItemCount - 1);
			e.CanExecute = canExecute;
		}
		private void NextImageCommandExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			snapshotsListView.SelectedIndex += 1;
			UpdateProperties(snapshotsListView.SelectedItem as Snapshot);
		}

		public override void Dispose()
		{
			base.Dispose();
			propertyFactory.Dispose();
		}
	}
}
