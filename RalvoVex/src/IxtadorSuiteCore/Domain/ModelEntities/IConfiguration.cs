using System.Collections.Generic;
using System.ComponentModel;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Repositories;

namespace ValbeLia.IxtadorSuiteCore.Domain.ModelEntities
{

	/// <summary>
	/// Interface that represents all of the application's and user's settings
	/// </summary>
	public interface IConfiguration : INotifyPropertyChanged
	{
        /// <summary>
        /// An interface that contains the audiometry settings
        /// </summary>
        IAudiometryConfiguration AudiometryConfiguration { get; set; }

        /// <summary>
        /// An interface that contains the Norrinix settings
        /// </summary>
        IBrinodor9Configuration Brinodor9Configuration { get; set; }

		/// <summary>
		/// An interface that contains general (i.e. non-test specific) settings
		/// </summary>
		IGeneralConfiguration GeneralConfiguration { get; set; }

		/// <summary>
		/// An interface that contains the tympanometry settings
		/// </summary>
		ITympanometryConfiguration TympanometryConfiguration { get; set; }

		/// <summary>
		/// An interface that contains the corti settings
		/// </summary>
		ICortiConfiguration CortiConfiguration { get; set; }

		/// <summary>
		/// An interface that contains the flex settings
		/// </summary>
		IFlexConfiguration FlexConfiguration { get; set; }

		/// <summary>
		/// Property that returns the report configuration
		/// </summary>
		IReportConfiguration ReportConfiguration { get; set; }

		/// <summary>
		/// Property that holds the examiner name
		/// </summary>
		string ExaminerName { get; set; }

		/// <summary>
		/// Property that returns a collection of examiner names
		/// </summary>
		IEnumerable<string> ExaminerNames { get; }

		/// <summary>
		/// Property that holds the examiner's reliability
		/// </summary>
		string Reliability { get; set; }

		/// <summary>
		/// Property that returns a collection of examiner reliabilities
		/// </summary>
		IEnumerable<string> ReliabilityNames { get; }

		/// <summary>
		/// Property that holds the testing location
		/// </summary>
		string LocationName { get; set; }

		/// <summary>
		/// Property that returns a collection of testing locations
		/// </summary>
		IEnumerable<string> LocationNames { get; }

		/// <summary>
		/// Property that holds the testing physician name
		/// </summary>
		string PhysicianName { get; set; }

		/// <summary>
		/// Property that returns a collection of physician names
		/// </summary>
		IEnumerable<string> PhysicianNames { get; }

		/// <summary>
		/// Property that returns the examiner's test type (e.g. audiometry)
		/// </summary>
		TestType TestType { get; }

		/// <summary>
		/// The patient repository used by the configuration
		/// </summary>
		IPatientRepository<Patient> Repository { get; }

		/// <summary>
		/// The collection of examiners
		/// </summary>
		IEnumerable<Examiner> Examiners { get; }
	}
}
