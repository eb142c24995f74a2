/*
 * Signals a named system-wide event that another process can wait on, then pauses briefly before
 * exiting.
 */
using System;
using System.Threading;
namespace KillInstrumentService
{
    static class Program
    {
        private const string EwhName = "Global\\TerminateInstrumentService";
        private static EventWaitHandle _ewh;
        static void Main()
        {
            // OpenExisting throws when no event has this name, and the empty catch then lets the
            // program end quietly.
            try
            {
                //Termino el proceso de la aplicación
                _ewh = EventWaitHandle.OpenExisting(EwhName);

                _ewh?.Set();
                _ewh?.Dispose();

                Thread.Sleep(1000);
            }
            catch (Exception)
            {
            }
        }
    }
}
