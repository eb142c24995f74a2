using System;

namespace ValbeLia.Instruments.OAE.Corti
{
    /// <summary>
    /// Parser state for the incoming byte stream: plain waiting, or waiting after an escape byte so
    /// the next byte is read as data.
    /// </summary>
    internal enum InputState
    {
        Waiting,
        WaitingGotEscape
    }

    internal enum PrintSaveMode
    {
        SaveLastMode, // Save only the last pass/fail test
        SaveAllMode // Save every test
    }

    public interface IDspClockMemory
    {
        UInt32 PointerWrite { get; }
        UInt32 PointerRead { get; }
        UInt32 PointerLeft { get; }
        UInt32 PointerRight { get; }
        bool IsSaveAllMode { get; }
        bool NamesPresent { get; }
        bool HasPointerLeftTest { get; }
        bool HasPointerRightTest { get; }
    }

    /// <summary>
    /// Values match the device's raw pass code; PassTest maps them onto TestStatus, and anything
    /// outside -4..1 becomes None.
    /// </summary>
    internal enum PastTest
    {
        CannotObtainingP = -4, // test pressure never got reached
        SealError = -3, // ear probe not sealed properly
        BadTest = -2, // lots of noise
        Disable = -1, // failed because test disabled
        Refer = 0, // refer response
        Pass = 1, // pass response
        None = 2, // test didn't finish
    }
}
