/*
 * Callback signature that receives a new instrument connection status.
 */
namespace ValbeLia.Instruments.Common
{
  public delegate void InstrumentConnectionHandler(ConnectionStatus connectionStatus);
}
