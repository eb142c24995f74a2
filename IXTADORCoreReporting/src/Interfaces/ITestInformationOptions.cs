/*
 * Lists the test information fields a report can include, such as date, time, instrument details,
 * location, examiner, reliability, physician and age at test, each held as an OrderedOption.
 */
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorCoreReporting.Interfaces
{
    public interface ITestInformationOptions
    {
        OrderedOption TestDate { get; set; }
        OrderedOption TestTime { get; set; }
        OrderedOption Instrument { get; set; }
        OrderedOption InstrumentSN { get; set; }
        OrderedOption InstrumentLastCalibration { get; set; }
        OrderedOption Location { get; set; }
        OrderedOption Examiner { get; set; }
        OrderedOption Reliability { get; set; }
        OrderedOption Empty { get; set; }
        OrderedOption PhysicianName { get; set; }
        OrderedOption AgeAtTimeOfTest { get; set; }
    }
}
