using System;

using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorTympanometry.Domain.Model
{
    /// <summary>
    /// One reflex trace at a single stimulus intensity, with its measured amplitude and the result
    /// given to it.
    /// </summary>
    public interface ITrace
    {
        Decibel Intensity { set; get; }
        Double Amplitude { set; get; }
        ReflexTestResults ReflexResult { set; get; }
    }
    /// <summary>
    /// A multi-frequency test uses its own probe tone and sub-test type instead of the single
    /// ProbeTone of ITympanometry, but keeps the same axis settings.
    /// </summary>
    public interface ITympanometryMultiHz : ITest
    {
        MultiHzProbeTone MultiHzProbeTone { get; set; }
        MultiHzSubTestType MultiHzSubTestType { get; set; }

        string ProbeSerialNumber { get; set; }
        Ear Ear { get; set; }
        TympanometerTypes OriginatingDevice { get; set; }
        double YAxisMinimum { get; set; }
        double YAxisMaximum { get; set; }
        /// <summary>
        /// The first displayed tick is a decimal while the limits are doubles, which keeps tick
        /// labels exact when counting from it in steps of YAxisTickInterval.
        /// </summary>
        decimal YAxisFirstTick { get; set; }
        double YAxisTickInterval { get; set; }
        double XAxisMinimum { get; set; }
        double XAxisMaximum { get; set; }
        decimal XAxisFirstTick { get; set; }
        double XAxisTickInterval { get; set; }
        ScaleRange OrigYScaleRange { get; set; }
    }
    /// <summary>
    /// The axis limits and ticks are kept with the test record, so a saved graph shows the same
    /// scale when it is opened again.
    /// </summary>
    public interface ITympanometry : ITest
    {
        string ProbeSerialNumber { set; get; }
        Ear Ear { get; set; }
        ProbeTone ProbeTone { set; get; }
        TympanometerTypes OriginatingDevice { get; set; }
        ///<summary>
        ///Y-Axis Minimum Value
        ///</summary>
        double YAxisMinimum { get; set; }
        ///<summary>
        ///Y-Axis Maximum Value
        ///</summary>
        double YAxisMaximum { get; set; }
        ///<summary>
        ///Y-Axis First Tick (Displayed)
        ///</summary>
        decimal YAxisFirstTick { get; set; }
        ///<summary>
        ///Y-Axis Tick Interval
        ///</summary>
        double YAxisTickInterval { get; set; }
        ///<summary>
        ///X-Axis Minimum Value
        ///</summary>
        double XAxisMinimum { get; set; }
        ///<summary>
        ///X-Axis Maximum Value
        ///</summary>
        double XAxisMaximum { get; set; }
        ///<summary>
        ///X-Axis First Tick (Displayed)
        ///</summary>
        decimal XAxisFirstTick { get; set; }
        ///<summary>
        ///X-Axis Tick Interval
        ///</summary>
        double XAxisTickInterval { get; set; }
        ///<summary>
        ///An original copy of YScaleRange
        ///</summary>
        ScaleRange OrigYScaleRange { get; set; }
    }
    /// <summary>
    /// The peak of a tympanogram, with admittance status, the pressure where it occurs, and
    /// impedance and phase at that point.
    /// </summary>
    public interface ITympanometryPeak
    {
        AdmittanceStatus Admittance { set; get; }
        Pressure Pressure { set; get; }
        Double Impedance { set; get; }
        Double Phase { set; get; }
    }
    /// <summary>
    /// A wideband test carries DeviceTestGuid to link the record to the test as the device knows
    /// it, alongside the usual axis settings.
    /// </summary>
    public interface ITympanometryWideBand : ITest
    {
        Guid DeviceTestGuid { get; set; }
        string ProbeSerialNumber { get; set; }
        Ear Ear { get; set; }
        TympanometerTypes OriginatingDevice { get; set; }
        ///<summary>
        ///Y-Axis Minimum Value
        ///</summary>
        double YAxisMinimum { get; set; }
        ///<summary>
        ///Y-Axis Maximum Value
        ///</summary>
        double YAxisMaximum { get; set; }
        ///<summary>
        ///Y-Axis First Tick (Displayed)
        ///</summary>
        decimal YAxisFirstTick { get; set; }
        ///<summary>
        ///Y-Axis Tick Interval
        ///</summary>
        double YAxisTickInterval { get; set; }
        ///<summary>
        ///X-Axis Minimum Value
        ///</summary>
        double XAxisMinimum { get; set; }
        ///<summary>
        ///X-Axis Maximum Value
        ///</summary>
        double XAxisMaximum { get; set; }
        ///<summary>
        ///X-Axis First Tick (Displayed)
        ///</summary>
        decimal XAxisFirstTick { get; set; }
        ///<summary>
        ///X-Axis Tick Interval
        ///</summary>
        double XAxisTickInterval { get; set; }
        ///<summary>
        ///An original copy of YScaleRange
        ///</summary>
        ScaleRange OrigYScaleRange { get; set; }
    }
}
