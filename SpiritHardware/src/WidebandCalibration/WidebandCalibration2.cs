/*
 * Drives a step-by-step wideband calibration on top of the low-level hardware measurement. Each
 * state either pauses for the user, asks for one single adult or infant measurement, or reports
 * done. Incoming data for the current tube is stored in the adult or infant array and the next
 * state is taken at once. When the chain is done, both data sets are analysed on separate tasks
 * and accepted only if each maximum error is at most 0.1. On success the tables are written to the
 * DSP, and the outcome is reported through EndMeasurement. After each pause, Continue resumes the
 * chain.
 */
using System;
using System.IO;
using System.Linq;
using ZALNERO.Common.CommonTools.CollectionTools;
using ZALNERO.Common.CommonTools.ThreadingTools;
using ZALNERO.Common.GeneralHardware;
using ZALNERO.Common.GeneralHardware.Impedance;
using ZALNERO.Common.GeneralHardware.Impedance.Calibration;
using ZALNERO.Spirit.SpiritHardware.WidebandCalibration.States;

namespace ZALNERO.Spirit.SpiritHardware.WidebandCalibration
{
    internal class WidebandCalibration2 : IWideBandCalibration2, IMeasurement
    {
        /// <summary>
        /// The events start with empty handlers, so raising them with no subscriber does not throw.
        /// </summary>
        public event Action<string> OnUpdateStatus = _ => {};
        public event Action CalibrationPaused = delegate {};
        public event EndMeasurementDelegate EndMeasurement = _ => {};

        /// <summary>
        /// Its NewData and EndMeasurement events, subscribed in the constructor, drive this class
        /// forward.
        /// </summary>
        private readonly IWidebandCalibrationLowLevel lowLevelMeasurement;          
        /// <summary>
        /// Current step; null before Start and after Stop or Reset. Its Tube and IsAdult decide
        /// where incoming data is stored.
        /// </summary>
        private IState state;
        /// <summary>
        /// One waveform per tube, indexed by the state's Tube; null means no data has arrived yet
        /// for that tube.
        /// </summary>
        private readonly double[][] waveFormDataAdult = new double[4][];
        private readonly double[][] waveFormDataInfant = new double[4][];

        /// <summary>
        /// Instances come only from Create. The defaults of 23 and 0 are passed to the analyzer
        /// unless changed before finalizing.
        /// </summary>
        private WidebandCalibration2(IWidebandCalibrationLowLevel widebandCalibrationLowLevel)
        {
            lowLevelMeasurement = widebandCalibrationLowLevel;
            lowLevelMeasurement.NewData += HandleNewMeasurement;
            lowLevelMeasurement.EndMeasurement += OnEndMeasurement;

            Temperature = 23;
            Altitude = 0;
        }

        public int MinTemperature => 15;
        public int MaxTemperature => 35;
        public int MinAltitude => 0;
        public int MaxAltitude => 2500;
        public double MaxAcceptableError => 0.1;

        /// <summary>
        /// Reads 0 while no state exists.
        /// </summary>
        public int Tube => state?.Tube ?? 0;

        public double Temperature { get; set; }
        public double Altitude { get; set; }

        public IWBCalibrationResult InfantResult { get; private set; }
        public IWBCalibrationResult AdultResult { get; private set; }
        public bool IsSuccess { get; private set; }

        /// <summary>
        /// Returns null when the hardware lacks the WidebandImpedance feature or cannot create the
        /// low-level measurement.
        /// </summary>
        public static object Create(IGeneralHardware hardware)
        {
            if (!hardware.GetFeatureSupported("WidebandImpedance"))
            {
                return null;
            }

            var lowLevelMeasurement = hardware.CreateMeasurement<IWidebandCalibrationLowLevel>();
            if( lowLevelMeasurement != null)
            {
                return new WidebandCalibration2(lowLevelMeasurement);
            }
            return null;
        }

        #region IMeasurement Members
        public int MeasurementId => 131081;

        public Type GetInterfaceType => typeof(IWideBandCalibration2);

        /// <summary>
        /// Clearing state first makes GotoNextState begin the chain from scratch, and earlier
        /// waveforms and results are discarded.
        /// </summary>
        public void Start()
        {
            lowLevelMeasurement.Start();
            state = null;

            ClearMeasurements();
            Running = true;
            GotoNextState();
        }

        public void Stop()
        {
            lowLevelMeasurement.Stop();
            state = null;
            Running = false;
        }
        #endregion

        #region IWideBandCalibration2 Members
        /// <summary>
        /// The status shows tubes counted from one, so Tube 0 appears as "Tube 1".
        /// </summary>
        public void Continue()
        {
            OnUpdateStatus($"Tube {Tube + 1}");
            GotoNextState();
        }

        /// <summary>
        /// Unlike Stop, this neither stops the low-level measurement nor changes Running.
        /// </summary>
        public void Reset()
        {
            ClearMeasurements();
            state = null;
        }
        #endregion

        private void StartMeasurement(bool isAdult)
        {
            lowLevelMeasurement.StartSingle(isAdult);
        }

        /// <summary>
        /// With no current state the chain restarts at PromptState(0); otherwise the current state
        /// supplies its successor. Done is checked before Prompt, and Prompt before starting a
        /// measurement.
        /// </summary>
        private void GotoNextState()
        {
            state = state?.NextState() ?? new PromptState(0);

            if (state.IsDone)
            {
                FinalizeMeasurement();
            }
            else if (state.Prompt)
            {
                CalibrationPaused();
            }
            else
            {
                StartMeasurement(state.IsAdult);
            }
        }

        private void ClearMeasurements()
        {
            for (var i = 0; i < waveFormDataInfant.Length; i++)
            {
                waveFormDataInfant[i] = null;
            }
            for (var i = 0; i < waveFormDataAdult.Length; i++)
            {
                waveFormDataAdult[i] = null;
            }
            InfantResult = AdultResult = null;
            IsSuccess = false;
        }

        public bool GetFeatureSupported(string name) => false;
        public bool Running { get; private set; }

        void WriteCalibrationToDsp(bool largeDiameter, short[] incident, float scaleIncident, short[] sourceReflectance, float scaleSourceReflectance)
        {
            lowLevelMeasurement.SendIncidentDataToDsp(largeDiameter, incident, scaleIncident);
            lowLevelMeasurement.SendReflectanceDataToDsp(largeDiameter, sourceReflectance, scaleSourceReflectance);
        }


        /// <summary>
        /// Runs on the low-level NewData event and reads state, so a step must be active. A second
        /// block for the same tube and group throws rather than overwriting. Advancing right after
        /// storing may start the next measurement or pause.
        /// </summary>
        private void HandleNewMeasurement(byte[] bytes)
        {
            var isAdult = state.IsAdult;
            var waveForm = isAdult ? waveFormDataAdult : waveFormDataInfant;
            if (waveForm[Tube] != null)
            {
                throw new InvalidDataException("Data already sent");
            }
            waveForm[Tube] = bytes.ReadAsFloat32().Convert<double>().ToArray();
            OnUpdateStatus($"Data for tube {Tube + 1}, { (isAdult ? "Adult" : "Infant")}");
            GotoNextState();
        }

        /// <summary>
        /// Needs all eight slots filled. Both analyses are started before either Result is read, so
        /// they run at the same time; Result blocks until each finishes.
        /// </summary>
        private void FinalizeMeasurement()
        {
            OnUpdateStatus(" - Done");
            if ((waveFormDataInfant.Any(x => x == null) || (waveFormDataAdult.Any(x => x == null))))
            {
                throw new InvalidDataException("Not enough data received");
            }

            OnUpdateStatus("Calculating infant calibration...");
            var infantTask = TaskHelper.Run(() => DoCalibration(waveFormDataInfant, false));
            OnUpdateStatus("Calculating adult calibration...");
            var adultTask = TaskHelper.Run(() => DoCalibration(waveFormDataAdult, true));

            InfantResult = infantTask.Result;
            AdultResult = adultTask.Result;
            // Both results must be non-null with MaxError at most 0.1; for example, 0.1 passes and
            // 0.1001 fails.
            IsSuccess = IsAcceptable(InfantResult) && IsAcceptable(AdultResult);

            if (IsSuccess)
            {
                // The infant tables go to the slot with largeDiameter false and the adult tables
                // to the one with true; nothing is sent unless both results passed.
                WriteCalibrationToDsp(false, InfantResult.Incident, InfantResult.IncidentScale, InfantResult.Reflectance, InfantResult.ReflectanceScale);
                WriteCalibrationToDsp(true, AdultResult.Incident, AdultResult.IncidentScale, AdultResult.Reflectance, AdultResult.ReflectanceScale);
                FinalizeMeasurement(ErrorCode.MEASUREMENT_OK);
            }
            else
            {
                FinalizeMeasurement(ErrorCode.INVALID_CALIBRATION);
            }
        }

        private bool IsAcceptable(IWBCalibrationResult result)
        {
            return result != null && result.MaxError <= MaxAcceptableError;
        }

        /// <summary>
        /// Each call builds its own analyzer, so the two concurrent tasks do not share one.
        /// Temperature and Altitude are read when the task runs.
        /// </summary>
        private IWBCalibrationResult DoCalibration(double[][] waveForm, bool isAdult)
        {
            var spirit = WidebandCalibrationParameters.GetSpiritParameters();
            var calibrationAnalyzer = new WidebandCalibrationAnalyzer(spirit);
            return calibrationAnalyzer.DoCalibration(waveForm, Temperature, Altitude, isAdult);
        }

        /// <summary>
        /// Sends the numeric code to subscribers and clears Running; both the calibration path and
        /// the low-level end event end here.
        /// </summary>
        private void FinalizeMeasurement(ErrorCode errorCode)
        {
            EndMeasurement((int)errorCode);
            Running = false;
        }

        /// <summary>
        /// Codes from the low-level measurement are passed on unchanged, only cast to ErrorCode.
        /// </summary>
        private void OnEndMeasurement(int errorCode)
        {
            FinalizeMeasurement((ErrorCode) errorCode);
        }
    }
}
