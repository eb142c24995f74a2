using System;
using System.Windows;
using System.Windows.Controls;

namespace ValbeLia.IxtadorSuiteCore.Views.Audiometry
{
    ///<summary>
    /// Interaction logic for MaskingGridView.xaml
    /// </summary>
    public partial class MaskingGridView : UserControl
    {
        /// <summary>
        /// Default is Hidden; the callback runs only on a change, so until then the instance
        /// property keeps its own default.
        /// </summary>
        public static DependencyProperty MaskingEarLabelVisibleProperty =
            DependencyProperty.RegisterAttached("MaskingEarLabelVisible", typeof(Visibility), typeof(MaskingGridView), new PropertyMetadata(Visibility.Hidden, OnMaskingEarLabelVisible));

        ///<summary>
        /// Initializes a new instance of the <see cref="MaskingGridView" /> class.
        ///</summary>
        public MaskingGridView()
        {
            InitializeComponent();
        }

        ///<summary>
        /// Gets or sets the visibility.
        ///</summary>
        ///<value>The masking ear label visible.</value>
        public Visibility MaskingEarLabelVisible { get; set; }


        private static void OnMaskingEarLabelVisible(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var maskingGrid = dependencyObject as MaskingGridView;
            // Setting this on any other element type throws once the value changes.
            if (maskingGrid == null)
            {
                throw new Exception("maskingEarLabelVisible attached property only works on a MaskingGrid type.");
            }
            // Copies into the plain property; setting that property directly leaves the attached
            // value unchanged.
            maskingGrid.MaskingEarLabelVisible = (Visibility)e.NewValue;
        }
    }
}
