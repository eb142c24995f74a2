/*
 * Declares an empty class with no fields or methods.
 */
using System.IO.Ports;

namespace ValbeLia.Source.ValbeLia.GalvoTor.AutomatedAudiometry
{
    class AutomatedAudiometryCallbacks
    {
    }
}
