/*
 * Carries the row read after a database change to Changed handlers; a handler that sets
 * ContinueListening to false stops the listener from subscribing again.
 */
using System;

// ReSharper disable CheckNamespace
namespace ZALNERO.Atlas.Adapter.Listener
// ReSharper restore CheckNamespace 
{
  public class DatabaseChangeEventArgs<T> : EventArgs
  {
    public T Result { get; set; }
    public bool ContinueListening { get; set; }
  }
}
