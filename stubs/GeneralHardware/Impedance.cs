// Stand-in for GeneralHardware.dll (not served): the impedance (wideband) measurements and the
// calibration records of an instrument, only the types and members that the project's code uses.
// A connected instrument answers these interfaces.
using System;

namespace ZALNERO.Common.GeneralHardware.Impedance
{
    /// <summary>
    /// The raw wideband calibration measurement: one tube at a time, its data back through NewData,
    /// and the computed tables written to the signal processor.
    /// </summary>
    public interface IWidebandCalibrationLowLevel : IMeasurement
    {
        void StartSingle(bool isAdult);

        void SendIncidentDataToDsp(bool largeDiameter, short[] incident, float scaleIncident);

        void SendReflectanceDataToDsp(bool largeDiameter, short[] sourceReflectance, float scaleSourceReflectance);

        event Action<byte[]> NewData;
    }
}

namespace ZALNERO.Common.GeneralHardware.Impedance.Calibration
{
    public enum ErrorCode
    {
        MEASUREMENT_OK = 0,
        INVALID_CALIBRATION = 1
    }

    public struct Point2D
    {
        public Point2D(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }

        public double Y { get; }
    }

    public interface IWBCalibrationResult
    {
        short[] Incident { get; }

        float IncidentScale { get; }

        short[] Reflectance { get; }

        float ReflectanceScale { get; }

        float MaxError { get; }
    }

    public interface IWideBandCalibration2 : IMeasurement
    {
        void Continue();

        void Reset();
    }
}

namespace ZALNERO.Common.GeneralHardware.Calibration
{
    /// <summary>A calibration node of the instrument; SpiritHardware leaves it out of its remote types.</summary>
    public interface ICalibrationNode2
    {
    }
}

namespace ZALNERO.Common.GeneralHardware.HardwareCalibration
{
    public interface ICalibrationInformation
    {
        DateTime LastCalibrationDate { get; }

        DateTime NextCalibrationDate { get; }
    }
}
