/*
 * Names the connection states an instrument link can be in.
 */
namespace ValbeLia.Instruments.Common
{ 
  public enum ConnectionStatus
  {
    Disconnected = 0,

    Connecting = 1,

    Connected = 2,
    Uninitialized = 3,
  }
}
