/*
 * Watches a SQL Server query through SqlDependency and raises Changed with the current changed
 * record each time the query's result changes. The constructor starts the dependency listener and
 * makes the first subscription. A SqlDependency fires only once, so after every notification the
 * handler subscribes again: after a change (unless a handler declines) or after a subscription
 * timeout. Other subscription failures go to Error and leave nothing subscribed until Restart is
 * called. Dispose stops the listener for the connection string.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Linq.Mapping;
using System.Data.SqlClient;
using System.Linq;
using ZALNERO.Atlas.Adapter.Service_References.Listener;

// ReSharper disable CheckNamespace
namespace ZALNERO.Atlas.Adapter.Listener
  // ReSharper restore CheckNamespace 
{
  public class NotifyListener<TEntity> : IDisposable where TEntity : class
  {
    private readonly string connectionString;
    /// <summary>
    /// Supplies three SQL texts: the registration query that is subscribed, the query that reads
    /// the changed record, and GetCommand, which is reported as Sql on errors.
    /// </summary>
    private readonly INotifierCommandProvider notifierCommandProvider;
    private SqlDependency dependency;
    /// <summary>
    /// Backing delegates for the public events; the custom accessors below keep any one handler
    /// from being attached twice.
    /// </summary>
    private event EventHandler<DatabaseChangeEventArgs<TEntity>> changed;
    private event EventHandler<NotifierErrorEventArgs> error;


    public event EventHandler<NotifierErrorEventArgs> Error
    {
      add
      {
        // A handler already in the invocation list is ignored, so each delegate runs once per
        // error, and a single remove detaches it completely.
        if (error == null || error.GetInvocationList().All(element => element != value))
        {
          error += value;
        }
      }
      remove { error -= value; }
    }


    public event EventHandler<DatabaseChangeEventArgs<TEntity>> Changed
    {
      add
      {
        // Same duplicate guard as Error, so a handler subscribed twice still sees each change only
        // once.
        if (changed == null || changed.GetInvocationList().All(element => element != value))
        {
          changed += value;
        }
      }
      remove { changed -= value; }
    }

    public NotifyListener(string connectionString, INotifierCommandProvider notifierCommandProvider)
    {
      this.connectionString = connectionString;
      this.notifierCommandProvider = notifierCommandProvider;
      // SqlDependency.Start must run for this connection string before any SqlDependency is
      // created, which RegisterNotification does next.
      SqlDependency.Stop(connectionString);
      SqlDependency.Start(connectionString);
      RegisterNotification();
    }

    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        // Only the managed path stops the listener; no finalizer is declared, so Dispose(false)
        // does nothing.
        SqlDependency.Stop(connectionString);
      }
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Needed after Error or after a handler cleared ContinueListening, because no subscription
    /// remains then; it restarts the listener and subscribes again.
    /// </summary>
    public void Restart()
    {
      SqlDependency.Stop(connectionString);
      SqlDependency.Start(connectionString);
      RegisterNotification();
    }

    private void RegisterNotification()
    {
      using (var con = new SqlConnection(connectionString))
      {
        using (var cmd = new SqlCommand(notifierCommandProvider.GetNewRegistrationCommand))
        {
          // A timeout of 0 puts no client-side limit on the registration query.
          cmd.CommandTimeout = 0;
          cmd.Connection = con;
          con.Open();
          // The dependency must be bound to the command before it runs; only the most recent
          // dependency is kept in the field.
          dependency = new SqlDependency(cmd);
          dependency.OnChange += SQLDependencyOnOnChange;
          // The reader is never read. Executing the command is what sends the subscription to the
          // server, and the connection closes when the using block ends.
          cmd.ExecuteReader();
        }
      }
    }

    private void SQLDependencyOnOnChange(object sender, SqlNotificationEventArgs e)
    {
      // A Subscribe-type notification means the server would not register the query, and Info
      // Error means the subscription failed; neither reports a data change.
      if (e.Type == SqlNotificationType.Subscribe || e.Info == SqlNotificationInfo.Error)
      {
        // A timed-out subscription is simply renewed. Any other failure is reported and not
        // renewed.
        if (e.Source != SqlNotificationSource.Timeout)
        {
          var errorEvent = new NotifierErrorEventArgs {Reason = e, Sql = notifierCommandProvider.GetCommand};
          OnError(errorEvent);
        }
        else
        {
          RegisterNotification();
        }
      }
      else
      {
        // ContinueListening starts as true, so the listener keeps subscribing unless a handler
        // sets it to false. Result is null when the changed-record query returns no row.
        var changeEvent = new DatabaseChangeEventArgs<TEntity> {Result = GetCurrent(), ContinueListening = true};
        OnChanged(changeEvent);
        if (changeEvent.ContinueListening)
        {
          // The notification just handled has used up its dependency, so a new subscription is
          // needed to hear the next change.
          RegisterNotification();
        }
      }
    }

    /// <summary>
    /// Runs the changed-record query and maps its first row to TEntity through DataReaderToList.
    /// With no rows it returns null, because TEntity is a class.
    /// </summary>
    private TEntity GetCurrent()
    {
      using (var con = new SqlConnection(connectionString))
      {
        using (var cmd = new SqlCommand(notifierCommandProvider.GetChangedRecordCommand))
        {
          // The read has a 60-second limit, unlike the unlimited registration query.
          cmd.CommandTimeout = 60;
          cmd.Connection = con;
          con.Open();
          var dr = cmd.ExecuteReader();
          if (dr.HasRows)
          {
            return DataReaderToList<TEntity>(dr).FirstOrDefault();
          }
        }
      }
      return default(TEntity);
    }

    /// <summary>
    /// Handlers run synchronously on the thread that delivered the notification, before the
    /// decision to subscribe again.
    /// </summary>
    protected virtual void OnChanged(DatabaseChangeEventArgs<TEntity> e)
    {
      if (changed != null)
      {
        changed(this, e);
      }
    }

    protected virtual void OnError(NotifierErrorEventArgs e)
    {
      if (error != null)
      {
        error(this, e);
      }
    }

    /// <summary>
    /// Creates T through its public parameterless constructor and copies each column named by a
    /// property's ColumnAttribute into that property. Matching is by name, so column order does not
    /// matter. Properties without the attribute are skipped, and null or DBNull columns leave the
    /// default value. A column missing from the reader raises IndexOutOfRangeException, which is
    /// caught so that property also keeps its default.
    /// </summary>
    public static List<T> DataReaderToList<T>(IDataReader dr)
    {
      var lst = new List<T>();
      while (dr.Read())
      {
        var t = Activator.CreateInstance<T>();

        // Loop through all properties.
        foreach (var p in t.GetType().GetProperties().Select(p => p))
        {
          // See if the current property has the Column attribute.
          var attributes = p.GetCustomAttributes(typeof(ColumnAttribute), true);
          if (attributes.Length == 0) continue;
          // if so get the column attribute.
          try
          {
            var column = (ColumnAttribute)attributes[0];
            // Check to make sure the current column has a value in the datasource.
            if ((dr[column.Name] != null) && (dr[column.Name] != DBNull.Value))
            {
              // Set the value of the property. We didn't have to worry if the columns were out of order this way.
              p.SetValue(t, dr[column.Name], null);
            }
          }
          catch (IndexOutOfRangeException)
          {
            // ignored.   This will allow us to load this table if it is missing a property attribute from this class.
          }
        }
        lst.Add(t);
        return lst;
      }
      return lst;
    }
  }
}
