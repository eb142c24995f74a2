using System.ComponentModel;
using System.Windows.Controls;

namespace ValbeLia.IxtadorSuite.Source.Screens.MainScreen.BatchTests
{
    /// <summary>
    /// Holds the last column header sort state of a list
    /// </summary>
    internal class HeaderClickSortData
    {
        public HeaderClickSortData()
        {
            // Starts ascending, while LastHeaderClicked and LastSortBy stay null until first set,
            // so code reading those two must allow for null before any sort is recorded.
            LastSortDirection = ListSortDirection.Ascending;
        }

        /// <summary>
        /// Gets or sets the last header clicked.
        /// </summary>
        /// <value>
        /// The last header clicked.
        /// </value>
        public GridViewColumnHeader LastHeaderClicked { get; set; }

        /// <summary>
        /// Gets or sets the last sort direction.
        /// </summary>
        /// <value>
        /// The last sort direction.
        /// </value>
        public ListSortDirection LastSortDirection { get; set; }

        /// <summary>
        /// Gets or sets the last sort by.
        /// </summary>
        /// <value>
        /// The last sort by.
        /// </value>
        public string LastSortBy { get; set; }
    }
}
