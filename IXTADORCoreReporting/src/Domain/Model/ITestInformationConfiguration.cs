#region Includes

using System.Linq;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCoreReporting.Services;

#endregion

namespace ValbeLia.IxtadorCoreReporting.Domain.Model {
    /// <summary>
    /// This class contains the test information options and whether the data
    /// is from otoscopy.
    /// </summary>
    public interface ITestInformationConfiguration {
        /// <summary>
        /// Both members are settable, so any holder of this interface can change them.
        /// </summary>
        TestInformationOptions TestInformationOptions { get; set; }
        bool IsFromOtoscopy { get; set; }
    }
}
