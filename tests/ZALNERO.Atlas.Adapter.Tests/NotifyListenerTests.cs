/*
 * Checks that DataReaderToList turns the rows of a data reader into Log objects, matching the fld_
 * columns to properties.
 */
using System;
using System.Data;
using ZALNERO.Atlas.Adapter.Listener;
using Xunit;

namespace ZALNERO.Atlas.Adapter.Tests
{
  public class NotifyListenerTests
  {
    [Fact]
    public void TheChangedRowIsMappedByItsColumns()
    {
      var table = new DataTable();
      foreach (var column in new[] { "fld_id", "fld_crud_code", "fld_user_id", "fld_patient_id", "fld_permission_object_id", "fld_object_id" })
      {
        table.Columns.Add(column, typeof(int));
      }
      foreach (var column in new[] { "fld_createdate", "fld_machinename", "fld_event_info", "fld_application_id" })
      {
        table.Columns.Add(column, typeof(string));
      }
      // The DBNull patient id in this row is expected to map to 0.
      table.Rows.Add(7, 2, 3, DBNull.Value, 2048, 9, "2024-01-02", "PC1", "ReportLanguage", "Suite");
      table.Rows.Add(8, 2, 3, 4, 2048, 9, "2024-01-03", "PC2", "Other", "Suite");

      // Of the two rows, only the first is expected back, with its id, permission object, event
      // info and machine name mapped.
      var rows = NotifyListener<Log>.DataReaderToList<Log>(table.CreateDataReader());

      var log = Assert.Single(rows);
      Assert.Equal(7, log.Id);
      Assert.Equal(0, log.PatientId);
      Assert.Equal(2048, log.PermissionObjectId);
      Assert.Equal("ReportLanguage", log.EventInfo);
      Assert.Equal("PC1", log.MachineName);
    }
  }
}
