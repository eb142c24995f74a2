/*
 * Rebuilds the grid's columns as star-sized columns whose widths come from MaskingGridHelper,
 * using the DisplayFrequency of each table value, the current ActualWidth and FrequencyRange. A
 * change to either dependency property, or to the width, leads to RecreateGridCells. That method
 * rebuilds only when the helper reports that the columns can be updated. A flag guards against a
 * nested rebuild while the layout pass inside the rebuild runs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Ixtador.Audiogram.Helpers;
using Ixtador.Audiogram.Models;
using ValbeLia.IxtadorSuiteCore.Source.Domain.ModelEntities;

namespace Ixtador.Audiogram.Controls
{
    /// <summary>
    /// Represents a <see cref="Grid"/> whose cells are created based on <see cref="MaskingTableValue"/> items.
    /// </summary>
    public class MaskingGrid : Grid
    {
        #region BindableProperties

        public static readonly DependencyProperty TableValuesProperty =
            DependencyProperty.Register("TableValues",
              typeof(IEnumerable<MaskingTableValue>), typeof(MaskingGrid), new PropertyMetadata(null, OnTableValuesChanged));

        /// <summary>
        /// The default is a fresh DoubleRange, so the grid can build columns before any range is
        /// bound.
        /// </summary>
        public static readonly DependencyProperty FrequencyRangeProperty =
            DependencyProperty.Register("FrequencyRange",
              typeof(DoubleRange), typeof(MaskingGrid), new PropertyMetadata(new DoubleRange(), OnFrequencyRangeChanged));
        #endregion

        /// <summary>
        /// True only during a rebuild, so re-entrant calls return at once instead of clearing
        /// columns mid-build.
        /// </summary>
        private bool _inUpdateGridCells;

        public MaskingGrid()
        {
            // Column widths depend on ActualWidth, so resizing must rebuild them.
            SizeChanged += OnSizeChanged;
        }

        /// <summary>
        /// Gets or sets the table values that are used to calculate the cells of the grid.
        /// </summary>
        /// <value>
        /// The table values.
        /// </value>
        public IEnumerable<MaskingTableValue> TableValues
        {
            get => (IEnumerable<MaskingTableValue>)GetValue(TableValuesProperty);
            set => SetValue(TableValuesProperty, value);
        }

        /// <summary>
        /// Gets or sets the frequency range.
        /// </summary>
        /// <value>
        /// The frequency range.
        /// </value>
        public DoubleRange FrequencyRange
        {
            get => (DoubleRange)GetValue(FrequencyRangeProperty);
            set => SetValue(FrequencyRangeProperty, value);
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // A change to height alone leaves the widths unchanged, so it is ignored.
            if (e.WidthChanged)
            {
                RecreateGridCells();
            }
        }

        private static void OnTableValuesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var maskingTable = d as MaskingGrid ?? throw new System.Exception(@"TableValues attached property only works on a MaskingGrid type.");
            // The equality check skips the rebuild when the same value is set again.
            if (!Equals(e.NewValue, e.OldValue))
            {
                maskingTable.RecreateGridCells();
            }
        }

        private static void OnFrequencyRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var maskingTable = d as MaskingGrid ?? throw new System.Exception(@"FrequencyRange attached property only works on a MaskingGrid type.");
            if (!Equals(e.NewValue, e.OldValue))
            {
                maskingTable.RecreateGridCells();
            }
        }

        /// <summary>
        /// Recreates the grid cells.
        /// </summary>
        private void RecreateGridCells()
        {
            if (_inUpdateGridCells)
            {
                return;
            }

            // A null TableValues passes a null sequence to the helper, which decides whether to
            // rebuild.
            if (MaskingGridHelper.CanUpdateColumns(TableValues?.Select(x => x.DisplayFrequency), ActualWidth, FrequencyRange))
            {
                _inUpdateGridCells = true;
                // Columns are cleared first so that new definitions replace the old ones rather
                // than add to them.
                ColumnDefinitions.Clear();

                foreach (var newWidth in MaskingGridHelper.GetColumnWidths(TableValues?.Select(x => x.DisplayFrequency), ActualWidth, FrequencyRange))
                {
                    // Star units make each column a proportional share of the width, not a fixed
                    // pixel size.
                    ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(newWidth, GridUnitType.Star) });
                }

                UpdateLayout();
                _inUpdateGridCells = false;
            }
        }
    }
}
