/*
 * Reports a failed subscription to handlers, pairing the SQL notification details with the query
 * text involved.
 */
using System;
using System.Data.SqlClient;

// ReSharper disable CheckNamespace
namespace ZALNERO.Atlas.Adapter.Listener
// ReSharper restore CheckNamespace 
{
  public class NotifierErrorEventArgs : EventArgs
  {
    public SqlNotificationEventArgs Reason { get; set; }
    public string Sql { get; set; }
  }
}
