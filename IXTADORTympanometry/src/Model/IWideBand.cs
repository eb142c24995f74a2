/*
 * Data contracts for wideband tympanometry: a custom frequency-range average with its peak, the
 * selected sub-test tab, absorbance graph options, average-peak display flags, absorbance curves,
 * difference curves and norm definitions. They declare only properties and hold no behavior.
 */
using System.Collections.Generic;

using ValbeLia.IxtadorCore.Domain.Model;

namespace ValbeLia.IxtadorTympanometry.Domain.Model
{
    public interface IWBCustomFreqAvg
    {
        bool Enabled { set; get; }
        int MinFrequency { set; get; }
        int MaxFrequency { set; get; }
        /// <summary>
        /// PeakPressure is an int, while the absorbance interfaces below use double pressures, so
        /// copying between them can drop a fraction.
        /// </summary>
        int PeakPressure { get; set; }
        double PeakAbsorbance { get; set; }
    }
    public interface IWBUserTab
    {
        WideBandSubTestType WideBandSubTestType { get; set; }
    }
    public interface IWBAbsData
    {
        double Pressure { get; set; }
        WbAbsGraphType WbAbsGraphType { get; set; }
        bool Peak { get; set; }
        bool Ambient { get; set; }
        bool ShowNorm { get; set; }
        System.Guid WbNormId { get; set; }
    }
    public interface IWbtAveragePeak
    {
        /// <summary>
        /// Also an int, so a double pressure such as -12.5 stored here becomes -12 or -13,
        /// depending on the conversion used.
        /// </summary>
        int Pressure { get; set; }
        double Absorbance { get; set; }
        int WbtFrequency { get; set; }
        bool ShowWbtCurve { get; set; }
        bool ShowFrequencyCurve { set; get; }
        bool ShowCustAvgCurve { set; get; }
    }
    public interface IWBAsorbanceData
    {
        double Pressure { get; set; }
        double AdultAvg { get; set; }
        double ChildAvg { get; set; }
        /// <summary>
        /// The same absorbance appears both as one string and as three double lists, so a writer
        /// must keep them consistent.
        /// </summary>
        string AsorbanceData { get; set; }
        List<double> AsorbanceDatasP1 { get; set; }
        List<double> AsorbanceDatasP2 { get; set; }
        List<double> AsorbanceDatasP3 { get; set; }
    }
    public interface IWBDiffData
    {
        WbAbsGraphType WbAbsGraphType { get; set; }
        double Pressure { get; set; }
        double SavedPressure { get; set; }
        /// <summary>
        /// Operands are plain strings, not typed values.
        /// </summary>
        string OperandLeft { get; set; }
        string OperandRight { get; set; }
        System.Guid WbNormId { get; set; }
        string CurveData { get; set; }
    }
    public interface IWBNorm
    {
        string Title { get; set; }
        string Description { get; set; }
        string ClientAge { get; set; }
        /// <summary>
        /// Settable as a whole, so the point list is replaced rather than edited through this
        /// interface.
        /// </summary>
        IEnumerable<WideBandNormDataPoint> PointList { get; set; }
        System.Guid Id { get; set; }
        string Version { get; set; }
    }
}
