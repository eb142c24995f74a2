/*
 * Fixed set of fields that a report file name can be built from, each with a key and a localized
 * phrase, with PatientID as the default. An instance is written through ISerializer as a single
 * Value entry holding its key. CreateReportFileOption reads that entry back and passes it to
 * Enumeration.Convert.
 */
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Properties;

namespace ValbeLia.IxtadorCore.Configurations
{
  public class ReportFileNameOptions : Enumeration<ReportFileNameOptions>, ISerializable
  {
    public static readonly ReportFileNameOptions PatientID =
      new ReportFileNameOptions("PatientID", Resources.PatientIdPhrase);
    public static readonly ReportFileNameOptions FirstName =
      new ReportFileNameOptions("FirstName", Resources.FirstNamePhrase);

    public static readonly ReportFileNameOptions LastName =
      new ReportFileNameOptions("LastName", Resources.LastNamePhrase);

    public static readonly ReportFileNameOptions SessionDate =
      new ReportFileNameOptions("SessionDate", Resources.SessionDatePhrase);

    public static readonly ReportFileNameOptions SessionTime =
      new ReportFileNameOptions("SessionTime", Resources.SessionTimePhrase);

    /// <summary>
    /// The key here is DOB rather than the field name, so stored values use that string.
    /// </summary>
    public static readonly ReportFileNameOptions Birthdate =
      new ReportFileNameOptions("DOB", Resources.BirthDatePhrase);

    public const string MonikerClass = "ReportFileNameOptions";

    private const string ValueMoniker = "Value";


    static ReportFileNameOptions()
    {
      DefaultValue = ReportFileNameOptions.PatientID;
    }

    private ReportFileNameOptions( string moniker, string linguaFranca ) : base( moniker, linguaFranca )
    {
    }
    
    /// <summary>
    /// A null serializer is ignored without error. The key is written under Value, and the element
    /// name is set to MonikerClass afterwards.
    /// </summary>
    public virtual void Serialize( ISerializer serializer )
    {
      if( serializer == null )
        return;

      // this class performs very straightforward serialization, so it is self
      // contained... if this class had subcomponents which were serializable
      // they would be serialized within this function using
      // serializer.WriteObject on each subcomponent.

      serializer.WriteValue( ValueMoniker, Key );

      serializer.Name = MonikerClass;
    }

    /// <summary>
    /// A missing Value entry becomes an empty string, so Convert is never given null.
    /// </summary>
    public static ReportFileNameOptions CreateReportFileOption( IObjectSource objectSource )
    {
      objectSource.Choose( ValueMoniker, out string value );
      if( value == null )
      {
        value = string.Empty;
      }

      return Enumeration<ReportFileNameOptions>.Convert(value);
    }
  }
}
