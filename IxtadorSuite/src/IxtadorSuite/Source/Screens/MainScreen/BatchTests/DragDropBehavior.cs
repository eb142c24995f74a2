using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace ValbeLia.IxtadorSuite.Source.Screens.MainScreen.BatchTests
{
    /// <summary>
    /// Drop Position Details
    /// </summary>
    public class DropIndicationDetails : ViewModelBase
    {
        private DropPosition currentDropPosition;
        private object currentDraggedOverItem;
        private int count;

        /// <summary>
        /// Gets or sets the current item being dragged over.
        /// </summary>
        /// <value>
        /// The current dragged over item.
        /// </value>
        public object CurrentDraggedOverItem
        {
            get
            {
                return currentDraggedOverItem;
            }
            set
            {
                // The object != operator compares references, so a distinct but equal item, or a
                // freshly boxed value, still raises the notification.
                if (currentDraggedOverItem != value)
                {
                    currentDraggedOverItem = value;
                    OnPropertyChanged(nameof(CurrentDraggedOverItem));
                }
            }
        }

        /// <summary>
        /// Gets or sets the drop index.
        /// </summary>
        /// <value>
        /// The drop index.
        /// </value>
        public int DropIndex { get; set; }

        /// <summary>
        /// Gets or sets the state of the current drop.
        /// </summary>
        /// <value>
        /// The state of the current drop.
        /// </value>
        public DropPosition CurrentDropPosition
        {
            get
            {
                return currentDropPosition;
            }
            set
            {
                if (currentDropPosition != value)
                {
                    currentDropPosition = value;
                    OnPropertyChanged(nameof(CurrentDropPosition));
                }
            }
        }

        /// <summary>
        /// Gets or sets the drop count.
        /// </summary>
        /// <value>
        /// The drop count.
        /// </value>
        public int DropCount
        {
            get
            {
                return count;
            }

            // Raises the notification even when the count is unchanged, and also notifies Message,
            // because that text is built from the count.
            set
            {
                count = value;
                OnPropertyChanged(nameof(DropCount));
                OnPropertyChanged(nameof(Message));
            }
        }

        /// <summary>
        /// Gets the message.
        /// </summary>
        /// <value>
        /// The message.
        /// </value>
        public string Message
        {
            get
            {
                // Only a count of exactly 1 picks the singular resource; 0, 3 or a negative count
                // all use AssigningTestsPhrase.
                if (count == 1)
                {
                    return string.Format(Properties.Resources.AssigningTestPhrase, count);
                }

                return string.Format(Properties.Resources.AssigningTestsPhrase, count);
            }
        }
    }

    /// <summary>
    /// drag and drop behavior
    /// </summary>
    public class DragDropBehavior
    {
        /// <summary>
        /// The presenter carries this name.
        /// </summary>
        private const string DropPositionFeedbackElementName = "DragInSideRowFeedback";
        private Grid dropPositionFeedbackPresenterHost;
        private Border feedbackRect;

        /// <summary>
        /// Initializes a new instance of the <see cref="DragDropBehavior"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public DragDropBehavior(RadGridView owner)
        {
            Owner = owner;
            
            // Created here but not placed in any panel until AttachDropPositionFeedback finds a
            // host Grid.
            DropOffFeedbackPrenter = new ContentPresenter
            {
                Name = DropPositionFeedbackElementName,
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top,
                RenderTransformOrigin = new Point(0.5, 0.5)
            };
        }

        /// <summary>
        /// Gets the owner.
        /// </summary>
        /// <value>
        /// The owner.
        /// </value>
        public RadGridView Owner { get; private set; }

        /// <summary>
        /// Gets or sets the drop off feedback prenter.
        /// </summary>
        /// <value>
        /// The drop off feedback prenter.
        /// </value>
        public ContentPresenter DropOffFeedbackPrenter { get; set; }
        
        /// <summary>
        /// Gets the drop position from point.
        /// </summary>
        /// <param name="absoluteMousePosition">The absolute mouse position.</param>
        /// <param name="row">The row.</param>
        /// <returns>the drop position</returns>
        public virtual DropPosition GetDropPositionFromPoint(Point absoluteMousePosition, GridViewRow row)
        {
            // Ignores the point and the row and always reports Inside; derived classes can
            // override it.
            return DropPosition.Inside;
        }

        /// <summary>
        /// Determines whether [is drop position feedback available].
        /// </summary>
        /// <returns>
        /// <c>true</c> if [is drop position feedback available]; otherwise, <c>false</c>.
        /// </returns>
        private bool IsDropPositionFeedbackAvailable()
        {
            // The host is set only by AttachDropPositionFeedback and cleared by
            // DetachDropPositionFeedback, so feedback works only between those two calls.
            return dropPositionFeedbackPresenterHost != null &&
                    DropOffFeedbackPrenter != null;
        }

        /// <summary>
        /// Shows the drop position feedback presenter.
        /// </summary>
        /// <param name="gridView">The grid view.</param>
        /// <param name="row">The row.</param>
        /// <param name="lastRowDropPosition">The last row drop position.</param>
        public void ShowDropPositionFeedbackPresenter(GridViewDataControl gridView, GridViewRow row, DropPosition lastRowDropPosition)
        {
            // This is a silent no-op before a host is found or after detaching. Whenever this
            // check passes, feedbackRect exists, because it is created in the same Attach call
            // that finds the host.
            if (IsDropPositionFeedbackAvailable() == false)
            {
                return;
            }

            feedbackRect.Height = row.ActualHeight;
            feedbackRect.Width = row.ActualWidth;

            DropOffFeedbackPrenter.Visibility = Visibility.Visible;
            // The presenter is one unit larger than the row in each direction; for example, a 30 x
            // 400 row gives a 31 x 401 presenter.
            DropOffFeedbackPrenter.Width = row.ActualWidth + 1;
            DropOffFeedbackPrenter.Height = row.ActualHeight + 1;
            DropOffFeedbackPrenter.RenderTransform = new TranslateTransform
            {
                X = 0,
                Y = this.GetDropPositionFeedbackOffset(row, lastRowDropPosition)
            };
        }

        /// <summary>
        /// Hides the drop position feedback presenter.
        /// </summary>
        public void HideDropPositionFeedbackPresenter()
        {
            // Uses the presenter without a check; DetachDropPositionFeedback keeps the presenter,
            // so this may also run after detaching.
            DropOffFeedbackPrenter.RenderTransform = new TranslateTransform
            {
                X = 0,
                Y = 0
            };

            DropOffFeedbackPrenter.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Gets the drop position feedback offset.
        /// </summary>
        /// <param name="row">The row.</param>
        /// <param name="dropPosition">The drop position.</param>
        /// <returns>drop position offset</returns>
        private double GetDropPositionFeedbackOffset(GridViewRow row, DropPosition dropPosition)
        {
            // The row's top-left corner in host coordinates. TransformToVisual throws if the row
            // and the host share no visual ancestor.
            double offsetY = row.TransformToVisual(dropPositionFeedbackPresenterHost).Transform(new Point(0, 0)).Y;

            if (dropPosition == DropPosition.After)
            {
                offsetY += row.ActualHeight;
            }

            // ActualHeight comes from the last layout pass, not from the Height just set. Example:
            // a row top of 120 and an ActualHeight of 31 give 135.5, or 165.5 for After on a
            // 30-high row.
            offsetY += this.DropOffFeedbackPrenter.ActualHeight / 2;

            return offsetY;
        }

        /// <summary>
        /// Detaches the drop position feedback.
        /// </summary>
        public void DetachDropPositionFeedback()
        {
            if (this.IsDropPositionFeedbackAvailable())
            {
                // After this, Show becomes a no-op until Attach finds a host again.
                this.dropPositionFeedbackPresenterHost.Children.Remove(this.DropOffFeedbackPrenter);
                this.dropPositionFeedbackPresenterHost = null;
            }
        }

        /// <summary>
        /// Attaches the drop position feedback.
        /// </summary>
        public void AttachDropPositionFeedback()
        {
            // Null when the grid view has no Grid ancestor; the presenter then stays out of any
            // panel and feedback remains unavailable.
            dropPositionFeedbackPresenterHost = Owner.ParentOfType<Grid>();

            if (this.dropPositionFeedbackPresenterHost != null)
            {
                // Rebuilt on every call, which also replaces feedbackRect with a new rectangle.
                DropOffFeedbackPrenter.Content = this.CreateDefaultDropPositionFeedback();

                if (dropPositionFeedbackPresenterHost != null && !dropPositionFeedbackPresenterHost.Children.Contains(this.DropOffFeedbackPrenter))
                {
                    this.dropPositionFeedbackPresenterHost.Children.Add(this.DropOffFeedbackPrenter);
                }
            }

            this.HideDropPositionFeedbackPresenter();
        }

        /// <summary>
        /// Creates the default drop position feedback.
        /// </summary>
        private UIElement CreateDefaultDropPositionFeedback()
        {
            // Sized to the grid view's height at creation time. It is not hit-test visible, so it
            // takes no mouse input meant for the rows beneath it.
            Grid panel = new Grid
            {
                Height = Owner.ActualHeight,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                IsHitTestVisible = false,
                VerticalAlignment = VerticalAlignment.Stretch
            };

            panel.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(Owner.RowHeight) });
            panel.ColumnDefinitions.Add(new ColumnDefinition());

            Ellipse indicator = new Ellipse
            {
                Stroke = new SolidColorBrush(Colors.Blue),
                StrokeThickness = 2,
                Fill = new SolidColorBrush(Colors.Blue),
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
                Width = 8,
                Height = 8
            };

            this.feedbackRect = new Border
            {
                BorderBrush = new SolidColorBrush(Colors.LightGoldenrodYellow),
                Background = new SolidColorBrush(Colors.LightGoldenrodYellow),
                VerticalAlignment = VerticalAlignment.Stretch,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Height = Owner.RowHeight,
                MinWidth = 100
            };

            Grid.SetColumn(indicator, 0);
            Grid.SetColumn(feedbackRect, 1);

            panel.Children.Add(indicator);
            panel.Children.Add(feedbackRect);

            Canvas.SetZIndex(panel, 10000);

            return panel;
        }
    }
}
