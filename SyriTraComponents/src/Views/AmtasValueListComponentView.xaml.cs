/*
 * Code-behind for a list control that registers `ItemsSource` as an ordinary dependency property,
 * and grid-line visibility and a warning highlight as attached properties. When the grid-line
 * attached property is set on this control, its change callback copies the new value into the
 * field-backed `GridLinesVisibility`.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace ValbeLia.SyriTra.Views
{
    /// <summary>
    /// Interaction logic for AmtasValueListComponentView.xaml
    /// </summary>
    public partial class AmtasValueListComponentView : UserControl
    {
        /// <summary>
        /// Defaults to null; the wrapper below reads and writes it with `GetValue` and `SetValue`.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
                DependencyProperty.Register("ItemsSource", typeof(object), typeof(AmtasValueListComponentView),
                    new FrameworkPropertyMetadata(null));

        /// <summary>
        /// The change callback accepts only `AmtasValueListComponentView` targets and throws on any
        /// other element.
        /// </summary>
        public static DependencyProperty GridLinesVisibilityProperty =
                DependencyProperty.RegisterAttached("GridLinesVisibility", typeof(Visibility), typeof(AmtasValueListComponentView), new
                    PropertyMetadata(OnGridLinesVisibile));


        public static DependencyProperty AmtasValueWarningHighlightProperty =
                DependencyProperty.RegisterAttached("AmtasValueWarningHighlight", typeof(bool), typeof(AmtasValueListComponentView),
                    new FrameworkPropertyMetadata(null));

        private Visibility gridLinesVisibility = Visibility.Hidden;

        public AmtasValueListComponentView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Throws a general `Exception` when the target is another type; otherwise it stores the
        /// new value as a `Visibility`.
        /// </summary>
        private static void OnGridLinesVisibile(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var castComponent = dependencyObject as AmtasValueListComponentView;
            if (!(dependencyObject is AmtasValueListComponentView))
            {
                throw new Exception("GridLinesVisibilityProperty attached property only works on a AmtasValueListComponentView type.");
            }

            castComponent.GridLinesVisibility = (Visibility)e.NewValue;
        }

        #region Dependency Properties
        public object ItemsSource
        {
            get { return GetValue(ItemsSourceProperty); }
            set
            {
                SetValue(ItemsSourceProperty, value);
            }
        }

        /// <summary>
        /// Backed by a plain field that starts as `Hidden`; `OnGridLinesVisibile` writes to it.
        /// </summary>
        public Visibility GridLinesVisibility
        {
            get
            {
                return gridLinesVisibility;
            }

            set
            {
                gridLinesVisibility = value;
            }
        }

        public bool AmtasValueWarningHighlight { get; set; }
        #endregion
    }
}
