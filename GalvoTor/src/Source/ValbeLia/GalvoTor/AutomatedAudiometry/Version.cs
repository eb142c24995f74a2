using System;
using System.Linq;
using System.Text;

namespace ValbeLia.Source.ValbeLia.GalvoTor.AutomatedAudiometry
{
    /// <summary>
    /// Holds the instrument identity that automated testing reads.
    /// </summary>
    public class Version : global::ValbeLia.Source.ValbeLia.AutomatedAudiometry.IVersion
    {
        /// <summary>
        /// Gets or sets the calibration date.
        /// </summary>
        /// <value>
        /// The calibration date.
        /// </value>
        public DateTime CalDate
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the version.
        /// </summary>
        /// <value>
        /// The version.
        /// </value>
        string global::ValbeLia.Source.ValbeLia.AutomatedAudiometry.IVersion.Version { get; set; }

        /// <summary>
        /// Gets or sets the serial number.
        /// </summary>
        /// <value>
        /// The serial number.
        /// </value>
        public string SerialNumber { get; set; }

        /// <summary>
        /// Gets or sets the model.
        /// </summary>
        /// <value>
        /// The model.
        /// </value>
        public string Model { get; set; }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Output is four comma-separated fields: model, serial number, the fixed text "1",
            // then the calibration date.
            StringBuilder str = new StringBuilder();

            // A null Model or SerialNumber appends nothing, leaving that field empty.
            str.Append(this.Model);
            str.Append(",");
            str.Append(this.SerialNumber);
            str.Append(",");
            // Always "1", whatever value the explicit IVersion.Version holds.
            str.Append("1");
            str.Append(",");
            // DateTime is formatted with the current culture, so the date text changes with
            // regional settings.
            str.Append(this.CalDate);

            return str.ToString();
        }
    }
}
