using GitymPro = ValbeLia.Instruments.Tympanometers.TympStarPro;
using XmlTSP1_0 = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Zero;
using XmlTSP1_1 = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One;
using XmlTSP1_2_1 = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One;
using XmlTSP2_0 = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero;
using System;
using System.Collections.Generic;
namespace ValbeLia.Source.Instruments.Tympanometers.TympStarPro.Xml
{
  /// <summary>
  /// Class providing conversion methods between the different XML graph formats 
  /// exchanged between TympStarPro client and server processes.
  /// </summary>
  public partial class ClientConverter
  {
    /// <summary>
    /// This function converts the TympStarPro 1.0.0 tympanometry data into the 
    /// TympStarPro 1.1.0 counterpart.
    /// </summary>
    /// <param name="etfIntactDataOneZero">Tympanometry data to convert to 1.1</param>
    private static XmlTSP1_1.EtfIntactData[] ConvertEtfIntactData(IEnumerable<XmlTSP1_0.EtfIntactData> etfIntactDataOneZero)
    {
      // Each element is mapped field by field into a new 1.1 object, and source order is kept.
      // Guid, Points, Pressure, StartPressure, TestTime, Volume and the gradients are assigned
      // straight across. Only the enum-typed fields and the nested Peaks and Shifts collections go
      // through converters.
      var etfIntactDataOneOneList = new List<XmlTSP1_1.EtfIntactData>();

      // A null input yields an empty array, never null. Callers can therefore assign the result to
      // an XML array property without a null check.
      if (etfIntactDataOneZero != null)
      {
        foreach (var etfIntactData in etfIntactDataOneZero)
        {
          // PressureSpecified is copied together with Pressure. Under XmlSerializer conventions
          // the flag decides whether Pressure is written at all, so dropping it would lose or
          // invent a pressure value.
          etfIntactDataOneOneList.Add(new XmlTSP1_1.EtfIntactData()
          {
            EarSide = ConvertEarSide(etfIntactData.EarSide),
            Guid = etfIntactData.Guid,
            Peaks = ConvertTympanometryPeaks(etfIntactData.Peaks),
            Points = etfIntactData.Points,
            Pressure = etfIntactData.Pressure,
            PressureGradient = etfIntactData.PressureGradient,
            PressureSpecified = etfIntactData.PressureSpecified,
            ProbeToneFrequency = ConvertProbeToneFrequency(etfIntactData.ProbeToneFrequency),
            Shifts = ConvertShifts(etfIntactData.Shifts),
            StartPressure = etfIntactData.StartPressure,
            TestDirection = ConvertTestDirection(etfIntactData.TestDirection),
            TestErrorCode = ConvertTestErrorCode(etfIntactData.TestErrorCode),
            TestTime = etfIntactData.TestTime,
            TestType = ConvertTestType(etfIntactData.TestType),
            Volume = etfIntactData.Volume,
            VolumeGradient = etfIntactData.VolumeGradient
          });
        }
      }
      // Each call returns a newly built array, so the caller owns it.
      return etfIntactDataOneOneList.ToArray();
    }
    /// <summary>
    /// This function converts the TympStarPro 1.1.0 tympanometry data into the 
    /// TympStarPro 1.2.1 counterpart.
    /// </summary>
    /// <param name="etfIntactDataOneOne">Tympanometry data to convert to 1.2.1</param>
    private static XmlTSP1_2_1.EtfIntactData[] ConvertEtfIntactData(IEnumerable<XmlTSP1_1.EtfIntactData> etfIntactDataOneOne)
    {
      // This overload is chosen by its 1.1 element type and produces 1.2.1. The nested calls
      // resolve the same way, to their 1.1-to-1.2.1 overloads.
      var etfIntactDataOneTwoOneList = new List<XmlTSP1_2_1.EtfIntactData>();

      if (etfIntactDataOneOne != null)
      {
        foreach (var etfIntactData in etfIntactDataOneOne)
        {
          etfIntactDataOneTwoOneList.Add(new XmlTSP1_2_1.EtfIntactData()
          {
            EarSide = ConvertEarSide(etfIntactData.EarSide),
            Guid = etfIntactData.Guid,
            Peaks = ConvertTympanometryPeaks(etfIntactData.Peaks),
            Points = etfIntactData.Points,
            Pressure = etfIntactData.Pressure,
            PressureGradient = etfIntactData.PressureGradient,
            PressureSpecified = etfIntactData.PressureSpecified,
            ProbeToneFrequency = ConvertProbeToneFrequency(etfIntactData.ProbeToneFrequency),
            Shifts = ConvertShifts(etfIntactData.Shifts),
            StartPressure = etfIntactData.StartPressure,
            TestDirection = ConvertTestDirection(etfIntactData.TestDirection),
            TestErrorCode = ConvertTestErrorCode(etfIntactData.TestErrorCode),
            TestTime = etfIntactData.TestTime,
            TestType = ConvertTestType(etfIntactData.TestType),
            Volume = etfIntactData.Volume,
            VolumeGradient = etfIntactData.VolumeGradient
          });
        }
      }
      return etfIntactDataOneTwoOneList.ToArray();
    }
    /// <summary>
    /// This function converts the TympStarPro 1.2.1 tympanometry data into the 
    /// TympStarPro 2.0.0 counterpart.
    /// </summary>
    /// <param name="etfIntactDataOneTwoOne">Tympanometry data to convert to 2.0.0</param>
    private static XmlTSP2_0.EtfIntactData[] ConvertEtfIntactData(IEnumerable<XmlTSP1_2_1.EtfIntactData> etfIntactDataOneTwoOne)
    {
      // The 1.2.1-to-2.0 step needs its own TwoZero helpers for ear side, peaks, frequency,
      // direction, error code and test type. The plain-named ones already take 1.1 input and
      // return 1.2.1. Shifts is the exception: its 1.2.1 overload of ConvertShifts already returns
      // 2.0.
      var etfIntactDataTwoZeroList = new List<XmlTSP2_0.EtfIntactData>();

      if (etfIntactDataOneTwoOne != null)
      {
        foreach (var etfIntactData in etfIntactDataOneTwoOne)
        {
          // Every field assigned here must exist in both 1.2.1 and 2.0. A field added only in 2.0
          // keeps whatever default the 2.0 type gives it.
          etfIntactDataTwoZeroList.Add(new XmlTSP2_0.EtfIntactData()
          {
            EarSide = ConvertEarSideTwoZero(etfIntactData.EarSide),
            Guid = etfIntactData.Guid,
            Peaks = ConvertTympanometryPeaksTwoZero(etfIntactData.Peaks),
            Points = etfIntactData.Points,
            Pressure = etfIntactData.Pressure,
            PressureGradient = etfIntactData.PressureGradient,
            PressureSpecified = etfIntactData.PressureSpecified,
            ProbeToneFrequency = ConvertProbeToneFrequencyTwoZero(etfIntactData.ProbeToneFrequency),
            Shifts = ConvertShifts(etfIntactData.Shifts),
            StartPressure = etfIntactData.StartPressure,
            TestDirection = ConvertTestDirectionTwoZero(etfIntactData.TestDirection),
            TestErrorCode = ConvertTestErrorCodeTwoZero(etfIntactData.TestErrorCode),
            TestTime = etfIntactData.TestTime,
            TestType = ConvertTestTypeTwoZero(etfIntactData.TestType),
            Volume = etfIntactData.Volume,
            VolumeGradient = etfIntactData.VolumeGradient
          });
        }
      }
      return etfIntactDataTwoZeroList.ToArray();
    }
    /// <summary>
    /// This function converts the TympStarPro 1.1.0 tympanometry data into the 
    /// TympStarPro 2.0.0 counterpart.
    /// </summary>
    /// <param name="etfIntactDataOneOne">Tympanometry data to convert to 2.0.0</param>
    private static XmlTSP2_0.EtfIntactData[] ConvertEtfIntactDataTwoZero(IEnumerable<XmlTSP1_1.EtfIntactData> etfIntactDataOneOne)
    {
      // This path skips 1.2.1 entirely. It must call the TwoZero helpers that accept 1.1 types,
      // such as ConvertShiftsTwoZero, not the plain-named ones, which would return 1.2.1 types and
      // fail to compile.
      var etfIntactDataTwoZeroList = new List<XmlTSP2_0.EtfIntactData>();

      if (etfIntactDataOneOne != null)
      {
        foreach (var etfIntactData in etfIntactDataOneOne)
        {
          etfIntactDataTwoZeroList.Add(new XmlTSP2_0.EtfIntactData()
          {
            EarSide = ConvertEarSideTwoZero(etfIntactData.EarSide),
            Guid = etfIntactData.Guid,
            Peaks = ConvertTympanometryPeaksTwoZero(etfIntactData.Peaks),
            Points = etfIntactData.Points,
            Pressure = etfIntactData.Pressure,
            PressureGradient = etfIntactData.PressureGradient,
            PressureSpecified = etfIntactData.PressureSpecified,
            ProbeToneFrequency = ConvertProbeToneFrequencyTwoZero(etfIntactData.ProbeToneFrequency),
            Shifts = ConvertShiftsTwoZero(etfIntactData.Shifts),
            StartPressure = etfIntactData.StartPressure,
            TestDirection = ConvertTestDirectionTwoZero(etfIntactData.TestDirection),
            TestErrorCode = ConvertTestErrorCodeTwoZero(etfIntactData.TestErrorCode),
            TestTime = etfIntactData.TestTime,
            TestType = ConvertTestTypeTwoZero(etfIntactData.TestType),
            Volume = etfIntactData.Volume,
            VolumeGradient = etfIntactData.VolumeGradient
          });
        }
      }
      return etfIntactDataTwoZeroList.ToArray();
    }
    /// <summary>
    /// This function converts the TympStarPro 1.0.0 shift data into the 
    /// TympStarPro 1.1.0 counterpart.
    /// </summary>
    /// <param name="shiftsOneZero">Shift data to convert to 1.1</param>
    private static XmlTSP1_1.Shift[] ConvertShifts(IEnumerable<XmlTSP1_0.Shift> shiftsOneZero)
    {
      // A null shift list becomes an empty array. Element order is kept, and Dapa is copied
      // unchanged.
      var shiftsOneOneList = new List<XmlTSP1_1.Shift>();

      if (shiftsOneZero != null)
      {
        foreach (var shiftData in shiftsOneZero)
        {
          // Only Admittance needs mapping between namespaces. Dapa has the same type in both.
          shiftsOneOneList.Add(new XmlTSP1_1.Shift()
          {
            Admittance = ConvertAdmittance(shiftData.Admittance),
            Dapa = shiftData.Dapa
          });
        }
      }
      return shiftsOneOneList.ToArray();
    }
    /// <summary>
    /// This function converts the TympStarPro 1.1.0 shift data into the 
    /// TympStarPro 1.2.1 counterpart.
    /// </summary>
    /// <param name="shiftsOneOne">Shift data to convert to 1.2.1</param>
    private static XmlTSP1_2_1.Shift[] ConvertShifts(IEnumerable<XmlTSP1_1.Shift> shiftsOneOne)
    {
      var shiftsOneTwoOneList = new List<XmlTSP1_2_1.Shift>();

      if (shiftsOneOne != null)
      {
        foreach (var shiftData in shiftsOneOne)
        {
          shiftsOneTwoOneList.Add(new XmlTSP1_2_1.Shift()
          {
            Admittance = ConvertAdmittance(shiftData.Admittance),
            Dapa = shiftData.Dapa
          });
        }
      }
      return shiftsOneTwoOneList.ToArray();
    }
    /// <summary>
    /// This function converts the TympStarPro 1.2.1 shift data into the 
    /// TympStarPro 2.0.0 counterpart.
    /// </summary>
    /// <param name="shiftsOneTwoOne">Shift data to convert to 2.0.0</param>
    private static XmlTSP2_0.Shift[] ConvertShifts(IEnumerable<XmlTSP1_2_1.Shift> shiftsOneTwoOne)
    {
      var shiftsTwoZeroList = new List<XmlTSP2_0.Shift>();

      if (shiftsOneTwoOne != null)
      {
        foreach (var shiftData in shiftsOneTwoOne)
        {
          // The admittance mapping uses the 1.2.1 overload of ConvertAdmittanceTwoZero.
          shiftsTwoZeroList.Add(new XmlTSP2_0.Shift()
          {
            Admittance = ConvertAdmittanceTwoZero(shiftData.Admittance),
            Dapa = shiftData.Dapa
          });
        }
      }
      return shiftsTwoZeroList.ToArray();
    }
    /// <summary>
    /// This function converts the TympStarPro 1.1.0 shift data into the 
    /// TympStarPro 2.0.0 counterpart.
    /// </summary>
    /// <param name="shiftsOneOne">Shift data to convert to 2.0.0</param>
    private static XmlTSP2_0.Shift[] ConvertShiftsTwoZero(IEnumerable<XmlTSP1_1.Shift> shiftsOneOne)
    {
      var shiftsTwoZeroList = new List<XmlTSP2_0.Shift>();

      if (shiftsOneOne != null)
      {
        foreach (var shiftData in shiftsOneOne)
        {
          shiftsTwoZeroList.Add(new XmlTSP2_0.Shift()
          {
            Admittance = ConvertAdmittanceTwoZero(shiftData.Admittance),
            Dapa = shiftData.Dapa
          });
        }
      }
      return shiftsTwoZeroList.ToArray();
    }
    /// <summary>
    /// This function converts the TympStarPro 1.0.0 perforated data into the 
    /// TympStarPro 1.1.0 counterpart.
    /// </summary>
    /// <param name="etfPerforatedDataOneZero">Perforated data to convert to 1.1</param>
    private static XmlTSP1_1.EtfPerforatedData[] ConvertEtfPerforatedData(IEnumerable<XmlTSP1_0.EtfPerforatedData> etfPerforatedDataOneZero)
    {
      // A null input yields an empty array. ClosedPoints, OpenPoints, Points, Duration,
      // MaxPressure, Marked, Guid and TestTime are assigned unchanged, and the enum-typed fields
      // are mapped by name.
      var etfPerforatedDataOneOneList = new List<XmlTSP1_1.EtfPerforatedData>();

      if (etfPerforatedDataOneZero != null)
      {
        foreach (var etfPerforatedData in etfPerforatedDataOneZero)
        {
          // DataScaling goes through its own converter and is not copied, because each version
          // declares its own enum type.
          etfPerforatedDataOneOneList.Add(new XmlTSP1_1.EtfPerforatedData()
          {
            ClosedPoints = etfPerforatedData.ClosedPoints,
            DataScaling = ConvertDataScaling(etfPerforatedData.DataScaling),
            Duration = etfPerforatedData.Duration,
            EarSide = ConvertEarSide(etfPerforatedData.EarSide),
            Guid = etfPerforatedData.Guid,
            Marked = etfPerforatedData.Marked,
            MaxPressure = etfPerforatedData.MaxPressure,
            OpenPoints = etfPerforatedData.OpenPoints,
            Points = etfPerforatedData.Points,
            ProbeToneFrequency = ConvertProbeToneFrequency(etfPerforatedData.ProbeToneFrequency),
            TestErrorCode = ConvertTestErrorCode(etfPerforatedData.TestErrorCode),
            TestTime = etfPerforatedData.TestTime,
            TestType = ConvertTestType(etfPerforatedData.TestType)
          });
        }
      }
      return etfPerforatedDataOneOneList.ToArray();
    }
    /// <summary>
    /// This function converts the TympStarPro 1.1.0 perforated data into the 
    /// TympStarPro 1.2.1 counterpart.
    /// </summary>
    /// <param name="etfPerforatedDataOneOne">Perforated data to convert to 1.2.1</param>
    private static XmlTSP1_2_1.EtfPerforatedData[] ConvertEtfPerforatedData(IEnumerable<XmlTSP1_1.EtfPerforatedData> etfPerforatedDataOneOne)
    {
      var etfPerforatedDataOneTwoOneList = new List<XmlTSP1_2_1.EtfPerforatedData>();

      if (etfPerforatedDataOneOne != null)
      {
        foreach (var etfPerforatedData in etfPerforatedDataOneOne)
        {
          etfPerforatedDataOneTwoOneList.Add(new XmlTSP1_2_1.EtfPerforatedData()
          {
            ClosedPoints = etfPerforatedData.ClosedPoints,
            DataScaling = ConvertDataScaling(etfPerforatedData.DataScaling),
            Duration = etfPerforatedData.Duration,
            EarSide = ConvertEarSide(etfPerforatedData.EarSide),
            Guid = etfPerforatedData.Guid,
            Marked = etfPerforatedData.Marked,
            MaxPressure = etfPerforatedData.MaxPressure,
            OpenPoints = etfPerforatedData.OpenPoints,
            Points = etfPerforatedData.Points,
            ProbeToneFrequency = ConvertProbeToneFrequency(etfPerforatedData.ProbeToneFrequency),
            TestErrorCode = ConvertTestErrorCode(etfPerforatedData.TestErrorCode),
            TestTime = etfPerforatedData.TestTime,
            TestType = ConvertTestType(etfPerforatedData.TestType)
          });
        }
      }
      return etfPerforatedDataOneTwoOneList.ToArray();
    }
    /// <summary>
    /// This function converts the TympStarPro 1.2.1 perforated data into the 
    /// TympStarPro 2.0.0 counterpart.
    /// </summary>
    /// <param name="etfPerforatedDataOneTwoOne">Perforated data to convert to 2.0.0</param>
    private static XmlTSP2_0.EtfPerforatedData[] ConvertEtfPerforatedData(IEnumerable<XmlTSP1_2_1.EtfPerforatedData> etfPerforatedDataOneTwoOne)
    {
      var etfPerforatedDataTwoZeroList = new List<XmlTSP2_0.EtfPerforatedData>();

      if (etfPerforatedDataOneTwoOne != null)
      {
        foreach (var etfPerforatedData in etfPerforatedDataOneTwoOne)
        {
          // Every field assigned here must exist in both 1.2.1 and 2.0. Fields present only in 2.0
          // keep the default of the 2.0 type.
          etfPerforatedDataTwoZeroList.Add(new XmlTSP2_0.EtfPerforatedData()
          {
            ClosedPoints = etfPerforatedData.ClosedPoints,
            DataScaling = ConvertDataScalingTwoZero(etfPerforatedData.DataScaling),
            Duration = etfPerforatedData.Duration,
            EarSide = ConvertEarSideTwoZero(etfPerforatedData.EarSide),
            Guid = etfPerforatedData.Guid,
            Marked = etfPerforatedData.Marked,
            MaxPressure = etfPerforatedData.MaxPressure,
            OpenPoints = etfPerforatedData.OpenPoints,
            Points = etfPerforatedData.Points,
            ProbeToneFrequency = ConvertProbeToneFrequencyTwoZero(etfPerforatedData.ProbeToneFrequency),
            TestErrorCode = ConvertTestErrorCodeTwoZero(etfPerforatedData.TestErrorCode),
            TestTime = etfPerforatedData.TestTime,
            TestType = ConvertTestTypeTwoZero(etfPerforatedData.TestType)
          });
        }
      }
      return etfPerforatedDataTwoZeroList.ToArray();
    }
    /// <summary>
    /// This function converts the TympStarPro 1.1.0 perforated data into the 
    /// TympStarPro 2.0.0 counterpart.
    /// </summary>
    /// <param name="etfPerforatedDataOneOne">Perforated data to convert to 2.0.0</param>
    private static XmlTSP2_0.EtfPerforatedData[] ConvertEtfPerforatedDataTwoZero(IEnumerable<XmlTSP1_1.EtfPerforatedData> etfPerforatedDataOneOne)
    {
      var etfPerforatedDataTwoZeroList = new List<XmlTSP2_0.EtfPerforatedData>();

      if (etfPerforatedDataOneOne != null)
      {
        foreach (var etfPerforatedData in etfPerforatedDataOneOne)
        {
          etfPerforatedDataTwoZeroList.Add(new XmlTSP2_0.EtfPerforatedData()
          {
            ClosedPoints = etfPerforatedData.ClosedPoints,
            DataScaling = ConvertDataScalingTwoZero(etfPerforatedData.DataScaling),
            Duration = etfPerforatedData.Duration,
            EarSide = ConvertEarSideTwoZero(etfPerforatedData.EarSide),
            Guid = etfPerforatedData.Guid,
            Marked = etfPerforatedData.Marked,
            MaxPressure = etfPerforatedData.MaxPressure,
            OpenPoints = etfPerforatedData.OpenPoints,
            Points = etfPerforatedData.Points,
            ProbeToneFrequency = ConvertProbeToneFrequencyTwoZero(etfPerforatedData.ProbeToneFrequency),
            TestErrorCode = ConvertTestErrorCodeTwoZero(etfPerforatedData.TestErrorCode),
            TestTime = etfPerforatedData.TestTime,
            TestType = ConvertTestTypeTwoZero(etfPerforatedData.TestType)
          });
        }
      }
      return etfPerforatedDataTwoZeroList.ToArray();
    }
    /// <summary>
    /// This function converts the TympStarPro 1.0.0 admittance gradient value 
    /// into the TympStarPro 1.1.0 counterpart.
    /// </summary>
    /// <param name="gradientOneZero">Admittance gradient to convert to 1.1</param>
    /// <returns>Returns the corresponding admittance gradient for the 1.1 namespace</returns>
    private static XmlTSP1_1.Gradient ConvertGradient(XmlTSP1_0.Gradient gradientOneZero)
    {
      // Enum values are matched by name, not by number. ToString gives the member name, and
      // TryParse looks that name up in the target enum. Reordering or renumbering members in
      // either namespace is harmless, but renaming a member in only one namespace sends that value
      // to the fallback. TryParse is case-sensitive here, so a name that differs only in letter
      // case also falls back.
      if (!Enum.TryParse(gradientOneZero.ToString() , out XmlTSP1_1.Gradient gradientOneOne))
      {
        // Off is used when the 1.0 name has no 1.1 member. If the source holds a number with no
        // named member, ToString yields digits. TryParse accepts a numeric string and returns that
        // number even when the target enum does not define it, so such a value passes through
        // unchanged rather than reaching this line.
        gradientOneOne = XmlTSP1_1.Gradient.Off;
      }
      return gradientOneOne;
    }
    /// <summary>
    /// This function converts the TympStarPro 1.1.0 admittance gradient value 
    /// into the TympStarPro 1.2.1 counterpart.
    /// </summary>
    /// <param name="gradientOneOne">Admittance gradient to convert to 1.2.1</param>
    /// <returns>Returns the corresponding admittance gradient for the 1.2.1 namespace</returns>
    private static XmlTSP1_2_1.Gradient ConvertGradient(XmlTSP1_1.Gradient gradientOneOne)
    {
      if (!Enum.TryParse(gradientOneOne.ToString(), out XmlTSP1_2_1.Gradient gradientOneTwoOne))
      {
        gradientOneTwoOne = XmlTSP1_2_1.Gradient.Off;
      }
      return gradientOneTwoOne;
    }
    /// <summary>
    /// This function converts the TympStarPro 1.1.0 admittance gradient value 
    /// into the TympStarPro 2.0.0 counterpart.
    /// </summary>
    /// <param name="gradientOneOne">Admittance gradient to convert to 2.0.0</param>
    /// <returns>Returns the corresponding admittance gradient for the 2.0.0 namespace</returns>
    private static XmlTSP2_0.Gradient ConvertGradientTwoZero(XmlTSP1_1.Gradient gradientOneOne)
    {
      // This is the 1.1-to-2.0 gradient mapping. It is named with a suffix because ConvertGradient
      // with 1.1 input already returns 1.2.1. An unmatched name becomes Off.
      if (!Enum.TryParse(gradientOneOne.ToString(), out XmlTSP2_0.Gradient gradientTwoZero))
      {
        gradientTwoZero = XmlTSP2_0.Gradient.Off;
      }
      return gradientTwoZero;
    }
    /// <summary>
    /// This function converts the TympStarPro 1.2.1 admittance gradient value 
    /// into the TympStarPro 2.0.0 counterpart.
    /// </summary>
    /// <param name="gradientOneTwoOne">Admittance gradient to convert to 2.0.0</param>
    /// <returns>Returns the corresponding admittance gradient for the 2.0.0 namespace</returns>
    private static XmlTSP2_0.Gradient ConvertGradientTwoZero(XmlTSP1_2_1.Gradient gradientOneTwoOne)
    {
      // The 1.2.1-to-2.0 gradient mapping follows the same by-name rule, with Off as the fallback.
      if (!Enum.TryParse(gradientOneTwoOne.ToString(), out XmlTSP2_0.Gradient gradientTwoZero))
      {
        gradientTwoZero = XmlTSP2_0.Gradient.Off;
      }
      return gradientTwoZero;
    }
    /// <summary>
    /// This function converts the TympStarPro 1.0.0 admittance value 
    /// into the TympStarPro 1.1.0 counterpart.
    /// </summary>
    /// <param name="admittanceOneZero">Admittance value to convert to 1.1</param>
    /// <returns>Returns the corresponding admittance value for the 1.1 namespace</returns>
    private static XmlTSP1_1.Admittance ConvertAdmittance(XmlTSP1_0.Admittance admittanceOneZero)
    {
      // The same by-name mapping as the gradient converters applies. A member name missing from
      // 1.1 becomes Y. An unnamed numeric value is carried over as the same number.
      if (!Enum.TryParse(admittanceOneZero.ToString(), out XmlTSP1_1.Admittance admittanceOneOne))
      {
        // Y is the fallback because the out variable must hold a defined member after a failed
        // parse. After a failure TryParse leaves it at the default, which may not be a named
        // member.
        admittanceOneOne = XmlTSP1_1.Admittance.Y;
      }
      return admittanceOneOne;
    }
    /// <summary>
    /// This function converts the TympStarPro 1.1.0 admittance value 
    /// into the TympStarPro 1.2.1 counterpart.
    /// </summary>
    /// <param name="admittanceOneZero">Admittance value to convert to 1.2.1</param>
    /// <returns>Returns the corresponding admittance value for the 1.2.1 namespace</returns>
    private static XmlTSP1_2_1.Admittance ConvertAdmittance(XmlTSP1_1.Admittance admittanceOneZero)
    {
      if (!Enum.TryParse(admittanceOneZero.ToString(), out XmlTSP1_2_1.Admittance admittanceOneTwoOne))
      {
        admittanceOneTwoOne = XmlTSP1_2_1.Admittance.Y;
      }
      return admittanceOneTwoOne;
    }
    /// <summary>
    /// This function converts the TympStarPro 1.1.0 admittance value 
    /// into the TympStarPro 2.0.0 counterpart.
    /// </summary>
    /// <param name="admittanceOneZero">Admittance value to convert to 2.0.0</param>
    /// <returns>Returns the corresponding admittance value for the 2.0.0 namespace</returns>
    private static XmlTSP2_0.Admittance ConvertAdmittanceTwoZero(XmlTSP1_1.Admittance admittanceOneZero)
    {
      // The 1.1-to-2.0 admittance mapping falls back to Y when the name is missing in 2.0.
      if (!Enum.TryParse(admittanceOneZero.ToString(), out XmlTSP2_0.Admittance admittanceTwoZero))
      {
        admittanceTwoZero = XmlTSP2_0.Admittance.Y;
      }
      return admittanceTwoZero;
    }
    /// <summary>
    /// This function converts the TympStarPro 1.2.1 admittance value 
    /// into the TympStarPro 2.0.0 counterpart.
    /// </summary>
    /// <param name="admittanceOneTwoOne">Admittance value to convert to 2.0.0</param>
    /// <returns>Returns the corresponding admittance value for the 2.0.0 namespace</returns>
    private static XmlTSP2_0.Admittance ConvertAdmittanceTwoZero(XmlTSP1_2_1.Admittance admittanceOneTwoOne)
    {
      if (!Enum.TryParse(admittanceOneTwoOne.ToString(), out XmlTSP2_0.Admittance admittanceTwoZero))
      {
        admittanceTwoZero = XmlTSP2_0.Admittance.Y;
      }
      return admittanceTwoZero;
    }
    /// <summary>
    /// This function converts the TympStarPro 1.0.0 probe tone frequency value 
    /// into the TympStarPro 1.1.0 counterpart.
    /// </summary>
    /// <param name="frequencyOneZero">Probe tone frequency value to convert to 1.1</param>
    /// <returns>Returns the corresponding probe tone frequency value for the 1.1 namespace</returns>
    private static XmlTSP1_1.ProbeToneFrequency ConvertProbeToneFrequency(XmlTSP1_0.ProbeToneFrequency frequencyOneZero)
    {
      // The frequency member names (for example Item0Hz) must be spelled identically in both
      // namespaces, or real frequencies collapse to the fallback.
      if (!Enum.TryParse(frequencyOneZero.ToString(), out XmlTSP1_1.ProbeToneFrequency frequencyOneOne))
      {
        // An unmatched frequency becomes Item0Hz, so readers of converted data cannot tell a true
        // Item0Hz from a frequency that had no counterpart.
        frequencyOneOne = XmlTSP1_1.ProbeToneFrequency.Item0Hz;
      }
      return frequencyOneOne;
    }
    /// <summary>
    /// This function converts the TympStarPro 1.1.0 probe tone frequency value 
    /// into the TympStarPro 1.2.1 counterpart.
    /// </summary>
    /// <param name="frequencyOneOne">Probe tone frequency value to convert to 1.2.1</param>
    /// <returns>Returns the corresponding probe tone frequency value for the 1.2.1 namespace</returns>
    private static XmlTSP1_2_1.ProbeToneFrequency ConvertProbeToneFrequency(XmlTSP1_1.ProbeToneFrequency frequencyOneOne)
    {
      if (!Enum.TryParse(frequencyOneOne.ToString(), out XmlTSP1_2_1.ProbeToneFrequency frequencyOneTwoOne))
      {
        frequencyOneTwoOne = XmlTSP1_2_1.ProbeToneFrequency.Item0Hz;
      }
      return frequencyOneTwoOne;
    }
    /// <summary>
    /// This function converts the TympStarPro 1.1.0 probe tone frequency value 
    /// into the TympStarPro 2.0.0 counterpart.
    /// </summary>
    /// <param name="frequencyOneOne">Probe tone frequency value to convert to 2.0.0</param>
    /// <returns>Returns the corresponding probe tone frequency value for the 2.0.0 namespace</returns>
    private static XmlTSP2_0.ProbeToneFrequency ConvertProbeToneFrequencyTwoZero(XmlTSP1_1.ProbeToneFrequency frequencyOneOne)
    {
      // The direct 1.1-to-2.0 frequency mapping uses the same rule and the same Item0Hz fallback
      // as the chained path. Converting 1.1 data directly or through 1.2.1 gives the same result
      // as long as the member names agree.
      if (!Enum.TryParse(frequencyOneOne.ToString(), out XmlTSP2_0.ProbeToneFrequency frequencyTwoZero))
      {
        frequencyTwoZero = XmlTSP2_0.ProbeToneFrequency.Item0Hz;
      }
      return frequencyTwoZero;
    }
    /// <summary>
    /// This function converts the TympStarPro 1.2.1 probe tone frequency value 
    /// into the TympStarPro 2.0.0 counterpart.
    /// </summary>
    /// <param name="frequencyOneTwoOne">Probe tone frequency value to convert to 2.0.0</param>
    /// <returns>Returns the corresponding probe tone frequency value for the 2.0.0 namespace</returns>
    private static XmlTSP2_0.ProbeToneFrequency ConvertProbeToneFrequencyTwoZero(XmlTSP1_2_1.ProbeToneFrequency frequencyOneTwoOne)
    {
      if (!Enum.TryParse(frequencyOneTwoOne.ToString(), out XmlTSP2_0.ProbeToneFrequency frequencyTwoZero))
      {
        frequencyTwoZero = XmlTSP2_0.ProbeToneFrequency.Item0Hz;
      }
      return frequencyTwoZero;
    }
    /// <summary>
    /// This function converts the TympStarPro 1.0.0 ear side value 
    /// into the TympStarPro 1.1.0 counterpart.
    /// </summary>
    /// <param name="earSideOneZero">Ear side value to convert to 1.1</param>
    /// <returns>Returns the corresponding ear side value for the 1.1 namespace</returns>
    private static XmlTSP1_1.EarSide ConvertEarSide(XmlTSP1_0.EarSide earSideOneZero)
    {
      // Ear side follows the same by-name rule. An unmatched side becomes Both rather than failing
      // the conversion.
      if (!Enum.TryParse(earSideOneZero.ToString(), out XmlTSP1_1.EarSide earSideOneOne))
      {
        earSideOneOne = XmlTSP1_1.EarSide.Both;
      }
      return earSideOneOne;
    }
    /// <summary>
    /// This function converts the TympStarPro 1.1.0 ear side value 
    /// into the TympStarPro 1.2.1 counterpart.
    /// </summary>
    /// <param name="earSideOneZero">Ear side value to convert to 1.2.1</param>
    /// <returns>Returns the corresponding ear side value for the 1.2.1 namespace</returns>
    private static XmlTSP1_2_1.EarSide ConvertEarSide(XmlTSP1_1.EarSide earSideOneZero)
    {
      if (!Enum.TryParse(earSideOneZero.ToString(), out XmlTSP1_2_1.EarSide earSideOneTwoOne))
      {
        earSideOneTwoOne = XmlTSP1_2_1.EarSide.Both;
      }
      return earSideOneTwoOne;
    }
    /// <summary>
    /// This function converts the TympStarPro 1.1.0 ear side value 
    /// into the TympStarPro 2.0.0 counterpart.
    /// </summary>
    /// <param name="earSideOneZero">Ear side value to convert to 2.0.0</param>
    /// <returns>Returns the corresponding ear side value for the 2.0.0 namespace</returns>
    private static XmlTSP2_0.EarSide ConvertEarSideTwoZero(XmlTSP1_1.EarSide earSideOneZero)
    {
      // The direct 1.1-to-2.0 ear side mapping falls back to Both, consistent with the chained
      // path.
      if (!Enum.TryParse(earSideOneZero.ToString(), out XmlTSP2_0.EarSide earSideTwoZero))
      {
        earSideTwoZero = XmlTSP2_0.EarSide.Both;
      }
      return earSideTwoZero;
    }
    /// <summary>
    /// This function converts the TympStarPro 1.2.1 ear side value 
    /// into the TympStarPro 2.0.0 counterpart.
    /// </summary>
    /// <param name="earSideOneTwoOne">Ear side value to convert to 2.0.0</param>
    /// <returns>Returns the corresponding ear side value for the 2.0.0 namespace</returns>
    private static XmlTSP2_0.EarSide ConvertEarSideTwoZero(XmlTSP1_2_1.EarSide earSideOneTwoOne)
    {
      if (!Enum.TryParse(earSideOneTwoOne.ToString(), out XmlTSP2_0.EarSide earSideTwoZero))
      {
        earSideTwoZero = XmlTSP2_0.EarSide.Both;
      }
      return earSideTwoZero;
    }
    /// <summary>
    /// This function converts the TympStarPro 1.0.0 test direction value 
    /// into the TympStarPro 1.1.0 counterpart.
    /// </summary>
    /// <param name="testDirectionOneZero">Test direction to convert to 1.1</param>
    /// <returns>Returns the corresponding test direction for the 1.1 namespace</returns>
    private static XmlTSP1_1.TestDirection ConvertTestDirection(XmlTSP1_0.TestDirection testDirectionOneZero)
    {
      // An unmatched direction becomes PositiveToNegative. A result whose direction had no
      // counterpart is therefore reported as if it ran that way.
      if (!Enum.TryParse(testDirectionOneZero.ToString(), out XmlTSP1_1.TestDirection testDirectionOneOne))
      {
        testDirectionOneOne = XmlTSP1_1.TestDirection.PositiveToNegative;
      }
      return testDirectionOneOne;
    }
    /// <summary>
    /// This function converts the TympStarPro 1.1.0 test direction value 
    /// into the TympStarPro 1.2.1 counterpart.
    /// </summary>
    /// <param name="testDirectionOneOne">Test Direction to convert to 1.2.1</param>
    /// <returns>Returns the corresponding test direction for the 1.2.1 namespace</returns>
    private static XmlTSP1_2_1.TestDirection ConvertTestDirection(XmlTSP1_1.TestDirection testDirectionOneOne)
    {
      // The 1.1-to-1.2.1 direction mapping matches by name, and an unmatched name becomes
      // PositiveToNegative.
      if (!Enum.TryParse(testDirectionOneOne.ToString(), out XmlTSP1_2_1.TestDirection testDirectionOneTwoOne))
      {
        testDirectionOneTwoOne = XmlTSP1_2_1.TestDirection.PositiveToNegative;
      }
      return testDirectionOneTwoOne;
    }
  }
}
