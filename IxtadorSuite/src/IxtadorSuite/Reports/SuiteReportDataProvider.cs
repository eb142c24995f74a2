/*
 * Gathers what report generation needs (session, patient, facility, configuration and report
 * settings), reading the MainOffice and Configuration singletons on each property access instead
 * of caching their values. One ReportDataProvider lives as long as this object. Its
 * ReportConfiguration is fetched again on every read and whenever Configuration raises
 * PropertyChanged, after which listeners are told ReportConfiguration changed.
 */
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorSuite.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorSuiteCore.Reports.Audiometry;
using System.ComponentModel;
using Configuration = ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities.Configuration;

namespace ValbeLia.IxtadorSuite.Reports
{
  /// <summary>
  /// The data from which reports will be generated.
  /// </summary>
  public class SuiteReportDataProvider : NotifyPropertyChanged, ValbeLia.IxtadorSuiteCore.Interfaces.ISuiteDataProvider, IDataProvider
  {
    private readonly IReportDataProvider reportDataProvider;

    /// <summary>
    /// Default constructor.
    /// </summary>
    public SuiteReportDataProvider()
    {
      reportDataProvider = new ReportDataProvider {ReportConfiguration = MainOffice.Instance.GetReportConfiguration()};
      IsDesignTime = false;

      var session = MainOffice.Instance.Session ?? new Session();
      // Holds the session present at construction, or a new empty one; unlike the Session property
      // it is not rebuilt later.
      SessionHolder = new PrincipalHolder<Session>(session);
      
      // Any Configuration property change, whatever its name, refreshes the report configuration.
      Configuration.Instance.PropertyChanged += OnConfigurationChanged;
    }

    /// <summary>
    /// The SessionHolder.
    /// </summary>
    public PrincipalHolder<Session> SessionHolder { get; set; }

    /// <summary>
    /// Session info on the context.
    /// </summary>
    public Session Session
    {
      get
      {
        // Comments come from the current session info objects; a missing info counts as an empty
        // string.
        string clinicalComments = ((SessionInfo)MainOffice.Instance.CurrentClinicalSessionInfo)?.Comments ?? string.Empty;
        var currentClinicalInfo = new ClinicalSessionInfo
          {
            Comments = string.Copy(clinicalComments)
          };
        
        string generalComments = ((SessionInfo)MainOffice.Instance.CurrentGeneralSessionInfo)?.Comments ?? string.Empty;
        var currentGeneralInfo = new GeneralSessionInfo
          {
            Comments = string.Copy(generalComments)
          };

        // The comment infos below are added to the object Clone returns, or to a fresh session
        // when there is none.
        var session = MainOffice.Instance.Session?.Clone() ?? new Session();

        // An info is added only when its comments differ from the clone's; a clone with no
        // clinical info gives null, which differs from the empty string, so an info with empty
        // comments is added.
        if (!Equals(session.FindSessionInfo<ClinicalSessionInfo>()?.Comments, currentClinicalInfo.Comments))
        {
          session.Add(currentClinicalInfo);
        }

        if (!Equals(session.FindSessionInfo<GeneralSessionInfo>()?.Comments, currentGeneralInfo.Comments))
        {
          session.Add(currentGeneralInfo);
        }

        return session;
      }
    }

    /// <summary>
    /// The audiometry specific report settings.
    /// </summary>
    IReportSetup IDataProvider.ReportSetup
    {
      // Null until AudiometrySetup is assigned.
      get { return AudiometrySetup; }
    }

    /// <summary>
    /// The audiometry specific report settings.
    /// </summary>
    public IAudiometryReportSetup AudiometrySetup { get; set; }

    /// <summary>
    /// The configuration.
    /// </summary>
    public IConfiguration Config
    {
      get { return Configuration.Instance; }
    }

    /// <summary>
    /// The report configuration.
    /// </summary>
    public IReportConfiguration ReportConfiguration
    {
      get
      {
        // Fetched again on every read, so callers see the latest report configuration even when no
        // change event has arrived.
        reportDataProvider.ReportConfiguration = MainOffice.Instance.GetReportConfiguration();
        return reportDataProvider.ReportConfiguration;
      }
    }

    /// <summary>
    /// The patient on the current context.
    /// </summary>
    public Patient Patient
    {
      get { return MainOffice.Instance.Patient; }
    }

    /// <summary>
    /// The facility on the context.
    /// </summary>
    public Facility Facility
    {
      get { return FacilityUtil.Instance.GetFacility(); }
    }

    /// <summary>
    /// The report data provider.
    /// </summary>
    public IReportDataProvider ReportDataProvider
    {
      get { return reportDataProvider; }
    }

    /// <summary>
    /// True if in design time.
    /// </summary>
    public bool IsDesignTime { get; set; }
    
    private void OnConfigurationChanged(object sender, PropertyChangedEventArgs args)
    {
      ReportDataProvider.ReportConfiguration = MainOffice.Instance.GetReportConfiguration();
      RaisePropertyChangedEvent("ReportConfiguration");
    }
  }
}
