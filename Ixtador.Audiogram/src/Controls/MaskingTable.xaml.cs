using Ixtador.Audiogram.Helpers;
using Ixtador.Audiogram.Models;
using ValbeLia.IxtadorSuiteCore.Source.Domain.ModelEntities;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Ixtador.Audiogram.Controls
{
    //Masking Table.  This is initially being designed for presentation to the RS, but may also
    //be useful to others on the team.  
    //It would show the masking levels when entered into the results lab for the following conditions:
    //AC - Left
    //AC - Right
    //BC - Left
    //BC - Right
    //Comments
    //This would include a "clean" presentation that just showed text values of the masking as well
    //as a "scientific" presentation that showed text masking as well as plateau.  
    //At least in the initial cut, we would have the masking values not be hover-able.  

    /// <summary>
    /// Interaction logic for MaskingTable.xaml
    /// </summary>
    public partial class MaskingTable : UserControl
    {
        /// <summary>
        /// Shows the frequency row under the table when true; the XAML collapses that row, and the
        /// row keeps no space, when false. The default is false, so a host must turn on at least
        /// one frequency row to see any frequencies.
        /// </summary>
        public static readonly DependencyProperty ShowBottomFrequencyValuesProperty = DependencyProperty.Register(
            nameof(ShowBottomFrequencyValues),
            typeof(bool),
            typeof(MaskingTable),
            new PropertyMetadata(false)
        );

        /// <summary>
        /// Shows the frequency row above the table when true. This row and the bottom one draw from
        /// the same TableValues in the same order, so both rows line up column for column.
        /// </summary>
        public static readonly DependencyProperty ShowTopFrequencyValuesProperty = DependencyProperty.Register(
            nameof(ShowTopFrequencyValues),
            typeof(bool),
            typeof(MaskingTable),
            new PropertyMetadata(false)
        );

        /// <summary>
        /// Nothing in the control's XAML or code reads this value, so setting it has no visible
        /// effect here.
        /// </summary>
        public static readonly DependencyProperty SwitchFrequencyLabelRowsProperty = DependencyProperty.Register(
            nameof(SwitchFrequencyLabelRows),
            typeof(bool),
            typeof(MaskingTable),
            new PropertyMetadata(false)
        );

        /// <summary>
        /// The XAML binds nothing to this range. Columns come from the TableValues items alone, so
        /// the range does not filter, sort or pad them.
        /// </summary>
        public static readonly DependencyProperty FrequencyRangeProperty = DependencyProperty.Register(
            nameof(FrequencyRange),
            typeof(DoubleRange),
            typeof(MaskingTable),
            new PropertyMetadata(default(DoubleRange))
        );

        /// <summary>
        /// One item per frequency column. The top labels, the masking values and the bottom labels
        /// all bind to this one source, so their column counts always match. When it is null, all
        /// three rows are empty.
        /// </summary>
        public static readonly DependencyProperty TableValuesProperty = DependencyProperty.Register(
            nameof(TableValues),
            typeof(IEnumerable<MaskingTableValue>),
            typeof(MaskingTable),
            new PropertyMetadata(null)
        );

        /// <summary>
        /// Text for the air-conduction row header in column zero. A null value shows as an empty
        /// header and takes no width in the Auto column.
        /// </summary>
        public static readonly DependencyProperty AcLabelProperty = DependencyProperty.Register(
            nameof(AcLabel),
            typeof(string),
            typeof(MaskingTable), 
            new PropertyMetadata(null)
        );

        public static readonly DependencyProperty BcLabelProperty = DependencyProperty.Register(
            nameof(BcLabel),
            typeof(string),
            typeof(MaskingTable),
            new PropertyMetadata(null)
        );

        public static readonly DependencyProperty UnitsLabelProperty= DependencyProperty.Register(
            nameof(UnitsLabel),
            typeof(string),
            typeof(MaskingTable),
            new PropertyMetadata(null)
        );

        /// <summary>
        /// Centered under the value columns only, not under the header column.
        /// </summary>
        public static readonly DependencyProperty FrequencyLabelProperty= DependencyProperty.Register(
            nameof(FrequencyLabel),
            typeof(string),
            typeof(MaskingTable),
            new PropertyMetadata(null)
        );



        public MaskingTable()
        {
            InitializeComponent();
        }

        public bool ShowBottomFrequencyValues
        {
            get => (bool)GetValue(ShowBottomFrequencyValuesProperty);
            set => SetValue(ShowBottomFrequencyValuesProperty, value);
        }

        public bool ShowTopFrequencyValues
        {
            get => (bool)GetValue(ShowTopFrequencyValuesProperty);
            set => SetValue(ShowTopFrequencyValuesProperty, value);
        }

        public bool SwitchFrequencyLabelRows
        {
            get => (bool)GetValue(SwitchFrequencyLabelRowsProperty);
            set => SetValue(SwitchFrequencyLabelRowsProperty, value);
        }

        public DoubleRange FrequencyRange
        {
            get => (DoubleRange)GetValue(FrequencyRangeProperty);
            set => SetValue(FrequencyRangeProperty, value);
        }

        public IEnumerable<MaskingTableValue> TableValues
        {
            get => (IEnumerable<MaskingTableValue>)GetValue(TableValuesProperty);
            set => SetValue(TableValuesProperty, value);
        }

        public string AcLabel
        {
            get => (string)GetValue(AcLabelProperty);
            set => SetValue(AcLabelProperty, value);
        }

        public string BcLabel
        {
            get => (string)GetValue(BcLabelProperty);
            set => SetValue(BcLabelProperty, value);
        }

        public string UnitsLabel
        {
            get => (string)GetValue(UnitsLabelProperty);
            set => SetValue(UnitsLabelProperty, value);
        }

        public string FrequencyLabel
        {
            get => (string)GetValue(FrequencyLabelProperty);
            set => SetValue(FrequencyLabelProperty, value);
        }
    }
}
