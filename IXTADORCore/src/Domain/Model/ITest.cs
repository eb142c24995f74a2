using System;
using ValbeLia.IxtadorCore.Domain.ModelProperties;

namespace ValbeLia.IxtadorCore.Domain.Model
{
    /// <summary>
    /// Results and instrument data shared by every test type.
    /// </summary>
    public interface ITest : IKind
    {
        /// <summary>
        /// Gets or sets the test creation date.
        /// </summary>
        DateTime CreationDate { get; set; }

        /// <summary>
        /// Gets or sets the examiner name.
        /// </summary>
        string ExaminerName { get; set; }

        /// <summary>
        /// Gets or sets the examiner license
        /// </summary>
        string ExaminerLicense { get; set; }

        /// <summary>
        /// Gets or sets the facility name where the test was run.
        /// </summary>
        string FacilityName { get; set; }

        /// <summary>
        /// Gets or sets the patient reliability.
        /// </summary>
        string Reliability { get; set; }

        /// <summary>
        /// Gets or sets the symbol set to use when plotting data.
        /// </summary>
        SymbolSets SymbolSet { get; set; }

        /// <summary>
        /// Gets or sets the serial number of the instrument that ran the test.
        /// </summary>
        ShortText InstrumentSerialNumber { get; set; }

        /// <summary>
        /// Gets or sets the description of the instrument that ran the test.
        /// </summary>
        ShortText InstrumentDescription { get; set; }

        /// <summary>
        /// Gets or sets the instrument calibration date.
        /// </summary>
        DateTime InstrumentCalibrationDate { get; set; }

        /// <summary>
        /// Gets or sets the physician name.
        /// </summary>
        string PhysicianName { get; set; }

        /// <summary>
        /// Gets a string of text that describes the test.
        /// </summary>
        string TestDescription { get; }

        /// <summary>
        /// Gets a clone of the test data.
        /// </summary>
        /// <returns></returns>
        ITest Clone();
    }
}
