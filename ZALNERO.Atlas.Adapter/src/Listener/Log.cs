/*
 * Describes one change-log row as a serializable, marshal-by-reference IHaveChanged. Each property
 * names its source column through a Column attribute, so a reflection reader such as
 * DataReaderToList can fill it by column name in any column order.
 */
using System;
using System.Data.Linq.Mapping;

namespace ZALNERO.Atlas.Adapter.Listener
{
  [Serializable]
  public class Log : Atlas.Interface.EternalMarshalByRefObject, Atlas.Interface.IHaveChanged
  {
    [Column(Name = "fld_id")]
    public Int32 Id { get; set; }

    [Column(Name = "fld_createdate")]
    public String CreateDate { get; set; }

    [Column(Name = "fld_crud_code")]
    public Int32 Crud { get; set; }

    [Column(Name = "fld_user_id")]
    public Int32 UserId { get; set; }

    [Column(Name = "fld_machinename")]
    public String MachineName { get; set; }

    /// <summary>
    /// Int32 properties need the reader to return a boxed int; a bigint or decimal column would not
    /// convert implicitly here.
    /// </summary>
    [Column(Name = "fld_patient_id")]
    public Int32 PatientId { get; set; }

    [Column(Name = "fld_event_info")]
    public String EventInfo { get; set; }

    [Column(Name = "fld_permission_object_id")]
    public Int32 PermissionObjectId { get; set; }

    [Column(Name = "fld_object_id")]
    public Int32 ObjectId { get; set; }

    [Column(Name = "fld_application_id")]
    public String ApplicationId { get; set; }
  }
}
