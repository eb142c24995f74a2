/*
 * Connects the suite's patient and session model to the Noah module API. It registers the module,
 * connects as a callback handler, reads the current Noah patient's sessions into suite Patient and
 * Session entities, and writes a suite session's tests and comments back as Noah actions. Reading
 * runs through GetCurrentPatient: for each Noah session it first decodes this module's own actions
 * from their private XML, then decodes other modules' actions from standard public blobs, and
 * merges both into Session objects cached in sessionProgenitors by action-group time. During that
 * read, noahActionIdSuiteId records which Noah session and action group each suite session came
 * from, and SaveTestsToCurrentSession uses the map to overwrite, add or remove actions in that
 * group. Activate must succeed first, because it connects, enables reading and sets the
 * private-data capacity that every save checks.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows;
using System.Xml.Linq;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCore.Xml;
using ValbeLia.IxtadorOAEScreener.ModelEntity;
using ValbeLia.IxtadorOtoscopy.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.Noah.Audiometric;
using ValbeLia.IxtadorSuite.Noah.Impedance;
using ValbeLia.IxtadorSuite.Noah.Source.AudiogramMetadata;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.ExportImport;
using ValbeLia.IxtadorSuiteCore.Util;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using Ixtador.Wpf.Services;
using Himsa.Noah.Modules;
using NLog;
using EvnoVik;

using Action = Himsa.Noah.Modules.Action;

using IxtadorCoreObjectUtil = ValbeLia.IxtadorCore.Util.ObjectUtil;
using Patient = ValbeLia.IxtadorCore.Domain.ModelEntities.Patient;
using Session = ValbeLia.IxtadorCore.Domain.ModelEntities.Session;
using SpiritIIAudData = ValbeLia.IxtadorSuiteCore.Domain.ModelEntities.SpiritIIAudData;
using Test = ValbeLia.IxtadorCore.Domain.ModelEntities.Test;

#endregion Using Directives

namespace ValbeLia.IxtadorSuite.Noah
{
    /// <summary>
    /// Derives from MarshalByRefObject, and InitializeLifetimeService returns null, so a remoted
    /// instance is never collected by lease expiry. The instance passes itself to ModuleAPI.Connect
    /// as the ICallbackHandler, which is how the host reaches CanSwitchPatient and
    /// AcceptToDisconnect.
    /// </summary>
    public class NoahBridge : MarshalByRefObject, INoah, ICallbackHandler, IDisposable
    {
        /// <summary>
        /// The manufacturer id and the module id are registered separately with Registration and
        /// combined into AlviNoModuleId for runtime checks.
        /// </summary>
        private const int ValbeLiaManufacturerId = 32;
        private const int ValbeLiaAlviNoModuleId = 2;
        /// <summary>
        /// The shift binds tighter than the OR, so the value is (32 &lt;&lt; 16) | 2 = 2097152 + 2.
        /// Actions whose ModuleId equals this value are treated as written by this module and are
        /// read from private data.
        /// </summary>
        private const int AlviNoModuleId = ValbeLiaManufacturerId << 16 | ValbeLiaAlviNoModuleId; // 2097154

        /// <summary>
        /// When true, no private data is read (ExtractPrivateData and comment/Spirit extraction
        /// return early), this module's own actions are decoded through their public blobs like any
        /// other module's, and SaveTestsToCurrentSession does nothing. The initial value is taken
        /// once from InternalTestModeUtil when the type initializes.
        /// </summary>
        public static bool PublicDataOnlyMode = InternalTestModeUtil.UsePublicDataOnlyMode;

        private static readonly Logger Logger;

        /// <summary>
        /// Each DataType is a Code/Format/FormatExt triple built in the static constructor. Actions
        /// are matched against these triples through DataTypeUtil.IsEquivalent, or by Code alone
        /// where only the code is compared.
        /// </summary>
        private static readonly DataType AudiogramFmt100DataType;
        private static readonly DataType AudiogramFmt200DataType;
        private static readonly DataType AudiogramFmt500DataType;
        private static readonly DataType AudiogramFmt502DataType;
        private static readonly DataType SpiritIIAudDataDataType;
        private static readonly DataType ACTTestDataType;
        private static readonly DataType AudiogramMetadataFormat500DataType;
        private static readonly DataType AudiogramJournalFmt100DataType;
        private static readonly DataType TympanogramLeftEarFmt500DataType;
        private static readonly DataType TympanogramRightEarFmt500DataType;
        private static readonly DataType TympanogramLeftEarFmt501DataType;
        private static readonly DataType TympanogramRightEarFmt501DataType;
        private static readonly DataType TympanogramJournalFmt100DataType;
        private static readonly DataType OaeTeLeftDataType;
        private static readonly DataType OaeTeRightDataType;
        private static readonly DataType OaeDpLeftDataType;
        private static readonly DataType OaeDpRightDataType;
        private static readonly DataType VideoOtoscopyLeftEarDataType;
        private static readonly DataType VideoOtoscopyRightEarDataType;
        private static readonly DataType SessionJournalFmt100DataType;
        private static readonly DataType ClinicalJournalFmt100DataType;
        /// <summary>
        /// Passed as the session filter in GetCurrentPatient, so only sessions holding one of these
        /// types are enumerated. It also contains impedance formats 100 and 200, which have no
        /// field of their own and are used only for this filter.
        /// </summary>
        private static readonly DataType[] SupportedDataTypes;
        /// <summary>
        /// Used to encode and decode private XML and journal text alike, so bytes written by the
        /// save path decode to the same string on the next read.
        /// </summary>
        private static readonly Encoding NoahEncoding = Encoding.UTF8;
        /// <summary>
        /// Journal types all share code 256, the OAE and otoscopy codes come in left/right pairs,
        /// and the impedance pair 15/16 selects the ear in ExtractImpedanceData.
        /// </summary>
        private const short AudiogramDataTypeCode = 1;
        private const short AudiogramMetadataDataTypeCode = 269;
        private const short ImpedanceLeftDataTypeCode = 15;
        private const short ImpedanceRightDataTypeCode = 16;
        private const short JournalDataTypeCode = 256;
        private const short OaeTeLeftDataTypeCode = 11;
        private const short OaeTeRightDataTypeCode = 12;
        private const short OaeDpLeftDataTypeCode = 13;
        private const short OaeDpRightDataTypeCode = 14;
        private const short VideoOtoscopyLeftEarDataTypeCode = 23;
        private const short VideoOtoscopyRightEarDataTypeCode = 24;
        private const short SpiritIIAudDataTypeCode = 26;
        private const short ACTTestDataTypeCode = 27;
        
        /// <summary>
        /// These format numbers are the targets passed to Action.ConvertData when reading and to
        /// the validation helpers when writing. Public data is always written in these formats,
        /// whatever format the host stored.
        /// </summary>
        private const short CurrentImpedanceDataStandard = 500;
        private const short ImpedanceDataStandard501 = 501;
        private const short CurrentAudiogramDataStandard = 502;
        private const short CurrentAudiogramMetadataDataStandard = 500;
        private const short CurrentJournalDataStandard = 100;

        /// <summary>
        /// Singleton cached by GetNoahBridge. It is set to null when a patient switch disconnects
        /// this instance, so the next GetNoahBridge call builds a fresh bridge.
        /// </summary>
        private static NoahBridge currentNoahBridge;
        /// <summary>
        /// The ModuleAPI is supplied by the constructor or GetNoahBridge. Every host call in this
        /// class goes through it.
        /// </summary>
        private readonly ModuleAPI moduleApi;

        /// <summary>
        /// Keyed by Noah action-group time, or by creation time for actions without a group.
        /// Entries are created on demand and never removed here, so the same Session object, with
        /// the same EntityId, is handed back for a group on every read. Tests from public and
        /// private actions of one group therefore end up on one session.
        /// </summary>
        private readonly Dictionary<DateTime, Session> sessionProgenitors = new Dictionary<DateTime, Session>();
        /// <summary>
        /// Keyed by Noah patient id. Holds one blank Patient per id, which
        /// GetPatientFromCurrentPatient clones and fills with the host's demographics on each read.
        /// </summary>
        private readonly Dictionary<int, Patient> patientProgenitors = new Dictionary<int, Patient>();

        /// <summary>
        /// Guarded by a lock on the list itself. Notifiers copy it under the lock and call
        /// listeners outside it, so a listener may add or remove listeners while being called.
        /// </summary>
        private readonly List<IPropertyChangeListener> currentPatientListeners = new List<IPropertyChangeListener>();
        /// <summary>
        /// Null until Activate reads MaxSmallBlobSize. While it is null, every private-data store
        /// throws InternalBufferOverflowException.
        /// </summary>
        private int? privateDataCapacityInBytes;
        /// <summary>
        /// Set at the end of a successful Activate and cleared by Deactivate or on a patient
        /// switch. CurrentPatient, SaveTestsToCurrentSession and Dispose all check it first.
        /// </summary>
        private bool isActivated;
        /// <summary>
        /// Set only by CanSwitchPatient once every listener has agreed. A PatientChange
        /// notification reads it to choose between a patient switch and a plain deactivation.
        /// </summary>
        private bool switchingPatient;

        /// <summary>
        /// Links suite sessions to their Noah session and action group. GetCurrentPatient clears
        /// it, ToIxtadorSessions adds one entry per action group of this module's actions, and
        /// AddAction adds entries for groups created during a save.
        /// </summary>
        private readonly List<NoahSuiteSessionMap> noahActionIdSuiteId = new List<NoahSuiteSessionMap>();

        /// <summary>
        /// One row of noahActionIdSuiteId. SaveTestsToCurrentSession looks rows up by
        /// SuiteSessionId, and ToIxtadorSessions looks them up by ActionGroup only, so two Noah
        /// sessions sharing a group time would share one row.
        /// </summary>
        private class NoahSuiteSessionMap
        {
            public DateTime ActionGroup { get; set; }
            public int NoahSessionId { get; set; }
            public Guid SuiteSessionId { get; set; }
        }

        private const int SuiteRuleOneAudiogramPerSession = 1;

        /// <summary>
        /// Builds every DataType once. The four journal types share Code 256 and Format 100 and
        /// differ only in FormatExt 0 to 3, so they can be told apart only by an equivalence check
        /// that includes FormatExt.
        /// </summary>
        static NoahBridge()
        {
            Logger = LogManager.GetCurrentClassLogger();
            AudiogramFmt100DataType = new DataType {Code = AudiogramDataTypeCode, Format = 100, FormatExt = 0};
            AudiogramFmt200DataType = new DataType {Code = AudiogramDataTypeCode, Format = 200, FormatExt = 1};
            AudiogramFmt500DataType = new DataType {Code = AudiogramDataTypeCode, Format = 500, FormatExt = 3};
            AudiogramFmt502DataType = new DataType {Code = AudiogramDataTypeCode, Format = CurrentAudiogramDataStandard, FormatExt = 4};
            AudiogramMetadataFormat500DataType = new DataType {Code = AudiogramMetadataDataTypeCode, Format = CurrentAudiogramMetadataDataStandard, FormatExt = 0};
            AudiogramJournalFmt100DataType = new DataType {Code = JournalDataTypeCode, Format = CurrentJournalDataStandard, FormatExt = 0};
            TympanogramJournalFmt100DataType = new DataType {Code = JournalDataTypeCode, Format = CurrentJournalDataStandard, FormatExt = 1};
            SessionJournalFmt100DataType = new DataType {Code = JournalDataTypeCode, Format = CurrentJournalDataStandard, FormatExt = 2};
            ClinicalJournalFmt100DataType = new DataType {Code = JournalDataTypeCode, Format = CurrentJournalDataStandard, FormatExt = 3};
            var impedanceLeftFmt100 = new DataType {Code = ImpedanceLeftDataTypeCode, Format = 100, FormatExt = 0};
            var impedanceRightFmt100 = new DataType {Code = ImpedanceRightDataTypeCode, Format = 100, FormatExt = 0};
            var impedanceLeftFmt200 = new DataType {Code = ImpedanceLeftDataTypeCode, Format = 200, FormatExt = 0};
            var impedanceRightFmt200 = new DataType {Code = ImpedanceRightDataTypeCode, Format = 200, FormatExt = 0};
            TympanogramLeftEarFmt500DataType = new DataType {Code = ImpedanceLeftDataTypeCode, Format = CurrentImpedanceDataStandard, FormatExt = 0};
            TympanogramRightEarFmt500DataType = new DataType {Code = ImpedanceRightDataTypeCode, Format = CurrentImpedanceDataStandard, FormatExt = 0};
            TympanogramLeftEarFmt501DataType = new DataType {Code = ImpedanceLeftDataTypeCode, Format = ImpedanceDataStandard501, FormatExt = 1};
            TympanogramRightEarFmt501DataType = new DataType {Code = ImpedanceRightDataTypeCode, Format = ImpedanceDataStandard501, FormatExt = 1};
            // The OAE, otoscopy, Spirit and ACT types set only Code, so Format and FormatExt keep
            // their default values, and these actions are stored through private data alone.
            OaeTeLeftDataType = new DataType {Code = OaeTeLeftDataTypeCode};
            OaeTeRightDataType = new DataType {Code = OaeTeRightDataTypeCode};
            OaeDpLeftDataType = new DataType {Code = OaeDpLeftDataTypeCode};
            OaeDpRightDataType = new DataType {Code = OaeDpRightDataTypeCode};
            VideoOtoscopyLeftEarDataType = new DataType {Code = VideoOtoscopyLeftEarDataTypeCode};
            VideoOtoscopyRightEarDataType = new DataType {Code = VideoOtoscopyRightEarDataTypeCode};
            SpiritIIAudDataDataType = new DataType { Code = SpiritIIAudDataTypeCode };
            ACTTestDataType = new DataType { Code = ACTTestDataTypeCode };

            SupportedDataTypes = new[]
                                 {
                                     AudiogramFmt100DataType,
                                     AudiogramFmt200DataType,
                                     AudiogramFmt500DataType,
                                     AudiogramFmt502DataType,
                                     AudiogramMetadataFormat500DataType,
                                     impedanceLeftFmt100,
                                     impedanceRightFmt100,
                                     impedanceLeftFmt200,
                                     impedanceRightFmt200,
                                     TympanogramLeftEarFmt500DataType,
                                     TympanogramRightEarFmt500DataType,
                                     TympanogramLeftEarFmt501DataType,
                                     TympanogramRightEarFmt501DataType,
                                     OaeDpLeftDataType,
                                     OaeDpRightDataType,
                                     OaeTeLeftDataType,
                                     OaeTeRightDataType,
                                     VideoOtoscopyLeftEarDataType,
                                     VideoOtoscopyRightEarDataType,
                                     SessionJournalFmt100DataType,
                                     ClinicalJournalFmt100DataType,
                                     AudiogramJournalFmt100DataType,
                                     TympanogramJournalFmt100DataType,
                                     SpiritIIAudDataDataType,
                                     ACTTestDataType
                                 };
        }

        /// <summary>
        /// Fails at once through ArgumentUtil when no ModuleAPI is given, because every other
        /// member dereferences it.
        /// </summary>
        public NoahBridge(ModuleAPI moduleApi)
        {
            this.moduleApi = ArgumentUtil.VerifyMandatoryArgument(moduleApi, "moduleApi");
        }

        /// <summary>
        /// Written by ToIxtadorSessions when one of this module's actions is the action the host
        /// launched the module with. It holds that suite session's EntityId, otherwise it keeps its
        /// previous value.
        /// </summary>
        public Guid SelectedSession { get; set; }

        /// <summary>
        /// Each get runs a full GetCurrentPatient read, which clears and rebuilds the session map
        /// as a side effect. It returns an empty string when not activated, null when reading or
        /// serializing throws (the error is logged), and otherwise the serialized patient that
        /// UpdateCurrentPatient can later deserialize.
        /// </summary>
        public string CurrentPatient
        {
            get
            {
                try
                {
                    return !isActivated ? string.Empty : SerializableUtil.Serialize(GetCurrentPatient());
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                }
                return null;
            }
        }

        public event System.Action DeactivatedEvent;
        public event System.Action ChangePatientEvent;

        /// <summary>
        /// Stays null until Activate finds a client version.
        /// TrySaveAudiometryClassificationTestsToNoah puts it in its warning text.
        /// </summary>
        public string NoahClientVersion { get; private set; }

        /// <summary>
        /// Registers the executing assembly as the module's executable, button DLL and print
        /// handler. ActionMake lists the types the module creates, in current formats only.
        /// ActionShow also lists older audiogram formats 100, 200 and 500, so the host offers the
        /// module for opening them. Any exception is logged and the result stays false.
        /// </summary>
        private static void RegisterWithNoah()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            string assemblyLocation = assembly.Location;
            FileVersionInfo fileVerInfo = FileVersionInfo.GetVersionInfo(assembly.Location);
            var result = false;
            try
            {
                using (var moduleInfo =
                    new RegistrationData
                    {
                        ModuleName = "AlviNo",
                        ModuleCategory = 1,
                        ExePath = assemblyLocation,
                        ManufacturerId = ValbeLiaManufacturerId,
                        ManufacturerModuleId = ValbeLiaAlviNoModuleId,
                        ButtonDLLPath = assemblyLocation,
                        HelpPath = string.Empty,
                        PrintHandler = assemblyLocation,
                        Show = true,
                        ActionMake
                            = new List<Himsa.Noah.Modules.Registration.DataType>
                              {
                                  new Himsa.Noah.Modules.Registration.DataType
                                  {
                                      DataTypeCode = AudiogramDataTypeCode,
                                      DataFmtStd = CurrentAudiogramDataStandard
                                  },
                                  new Himsa.Noah.Modules.Registration.DataType
                                  {
                                      DataTypeCode = AudiogramMetadataDataTypeCode,
                                      DataFmtStd = CurrentAudiogramMetadataDataStandard
                                  },
                                  new Himsa.Noah.Modules.Registration.DataType
                                  {
                                      DataTypeCode = ImpedanceLeftDataTypeCode,
                                      DataFmtStd = CurrentImpedanceDataStandard
                                  },
                                  new Himsa.Noah.Modules.Registration.DataType
                                  {
                                      DataTypeCode = ImpedanceRightDataTypeCode,
                                      DataFmtStd = CurrentImpedanceDataStandard
                                  },
                                  new Himsa.Noah.Modules.Registration.DataType
                                  {
                                      DataTypeCode = OaeTeLeftDataTypeCode
                                  },
                                  new Himsa.Noah.Modules.Registration.DataType
                                  {
                                      DataTypeCode = OaeTeRightDataTypeCode
                                  },
                                  new Himsa.Noah.Modules.Registration.DataType
                                  {
                                      DataTypeCode = OaeDpLeftDataTypeCode
                                  },
                                  new Himsa.Noah.Modules.Registration.DataType
                                  {
                                      DataTypeCode = OaeDpRightDataTypeCode
                                  },
                                  new Himsa.Noah.Modules.Registration.DataType
                                  {
                                      DataTypeCode = VideoOtoscopyLeftEarDataTypeCode
                                  },
                                  new Himsa.Noah.Modules.Registration.DataType
                                  {
                                      DataTypeCode = VideoOtoscopyRightEarDataTypeCode
                                  },
                              },
                        ActionShow
                            = new List<Himsa.Noah.Modules.Registration.DataType>
                              {
                                  new Himsa.Noah.Modules.Registration.DataType
                                  {
                                      DataTypeCode = AudiogramDataTypeCode,
                                      DataFmtStd = AudiogramFmt100DataType.Format
                                  },
                                  new Himsa.Noah.Modules.Registration.DataType
                                  {
                                      DataTypeCode = AudiogramDataTypeCode,
                                      DataFmtStd = AudiogramFmt200DataType.Format
                                  },
                                  new Himsa.Noah.Modules.Registration.DataType
                                  {
                                      DataTypeCode = AudiogramDataTypeCode,
                                      DataFmtStd = AudiogramFmt500DataType.Format
                                  },
                                  new Himsa.Noah.Modules.Registration.DataType
                                  {
                                      DataTypeCode = AudiogramDataTypeCode,
                                      DataFmtStd = CurrentAudiogramDataStandard
                                  },
                                  new Himsa.Noah.Modules.Registration.DataType
                                  {
                                      DataTypeCode = AudiogramMetadataDataTypeCode,
                                      DataFmtStd = CurrentAudiogramMetadataDataStandard
                                  },
                                  new Himsa.Noah.Modules.Registration.DataType
                                  {
                                      DataTypeCode = ImpedanceLeftDataTypeCode,
                                      DataFmtStd = CurrentImpedanceDataStandard
                                  },
                                  new Himsa.Noah.Modules.Registration.DataType
                                  {
                                      DataTypeCode = ImpedanceRightDataTypeCode,
                                      DataFmtStd = CurrentImpedanceDataStandard
                                  },
                                  new Himsa.Noah.Modules.Registration.DataType
                                  {
                                      DataTypeCode = OaeTeLeftDataTypeCode
                                  },
                                  new Himsa.Noah.Modules.Registration.DataType
                                  {
                                      DataTypeCode = OaeTeRightDataTypeCode
                                  },
                                  new Himsa.Noah.Modules.Registration.DataType
                                  {
                                      DataTypeCode = OaeDpLeftDataTypeCode
                                  },
                                  new Himsa.Noah.Modules.Registration.DataType
                                  {
                                      DataTypeCode = OaeDpRightDataTypeCode
                                  },
                                  new Himsa.Noah.Modules.Registration.DataType
                                  {
                                      DataTypeCode = VideoOtoscopyLeftEarDataTypeCode
                                  },
                                  new Himsa.Noah.Modules.Registration.DataType
                                  {
                                      DataTypeCode = VideoOtoscopyRightEarDataTypeCode
                                  },
                              },
                        Protocols = null,
                        IMCServer = string.Empty,
                        UninstallCmd = string.Empty,
                        Version = $"{fileVerInfo.FileMajorPart}.{fileVerInfo.FileMinorPart}"
                    })
                {
                    // Registration is disposed after the call. Only the boolean result is kept,
                    // for the log line below.
                    using (var reg = new Registration())
                    {
                        result = reg.RegisterModule(moduleInfo);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }

            Logger.Info(string.Format("Register result {0}.", result));
            Logger.Info("Registered Noah Bridge at location " + assemblyLocation + ".");
        }

        /// <summary>
        /// Removes any earlier registration under the same manufacturer and module ids before
        /// registering again, so a second run replaces the entry. Both steps swallow their own
        /// exceptions.
        /// </summary>
        public static void Register()
        {
            UnRegister();
            RegisterWithNoah();
        }

        public static void UnRegister()
        {
            try
            {
                bool result;
                using (var reg = new Registration())
                {
                    // Unregisters by the manufacturer id and module id pair, not by the combined
                    // AlviNoModuleId.
                    result = reg.UnRegisterModule(ValbeLiaManufacturerId, ValbeLiaAlviNoModuleId);
                }
                Logger.Info(string.Format("UnRegister result {0}.", result));
            }
            catch (Exception e)
            {
                Logger.Error(e.Message);
            }
        }

        /// <summary>
        /// Creates the bridge lazily on the first call. If constructing ModuleAPI throws, null is
        /// cached and returned, and the next call tries again.
        /// </summary>
        public static NoahBridge GetNoahBridge()
        {
           try
           {
                currentNoahBridge = currentNoahBridge ?? new NoahBridge(new ModuleAPI());
           }
           catch (System.Exception)
           {
                currentNoahBridge = null;
           }
           return currentNoahBridge;
        }

        /// <summary>
        /// Reports whether the host launched the module for printing. The launch info is fetched
        /// from the host on every call.
        /// </summary>
        public bool ModuleStartedToPrint()
        {
            return moduleApi.GetLaunchInfo().Print;
        }

        /// <summary>
        /// Returns true at once when already active. Otherwise it connects, reads host properties
        /// and subscribes to notifications, then makes sure a patient is selected. A null
        /// properties result returns false before the module is marked active or subscribed.
        /// </summary>
        public bool Activate(bool connectAsPrintHandler = false)
        {
            if (isActivated)
            {
                return true;
            }

            int result;
            try
            {
                // Passes this instance as the callback handler. connectAsPrintHandler is forwarded
                // unchanged.
                moduleApi.Connect(AlviNoModuleId, this, connectAsPrintHandler);
                NoahProperties noahProperties = ModuleAPI.GetNoahProperties();
                if (noahProperties == null)
                {
                    return false;
                }

                // Must run after the null check above. LogNoahVersions reads ClientVersion and
                // ServerVersion without checking them for null.
                SetNoahClientVersion(noahProperties);
                LogNoahVersions(noahProperties);

                // Sets the limit that StoreTestsInActionsPrivateData and
                // StoreSpiritIIAudDataInActionsPrivateData compare every payload against.
                privateDataCapacityInBytes = noahProperties.MaxSmallBlobSize;
            }
            catch (InvalidOperationException ex)
            {
                // An InvalidOperationException from the host is shown to the user through a
                // blocking warning, then rethrown as a plain Exception with the same message.
                // Other exception types leave Activate unchanged.
                Logger.Error(ex.Message);
                PostWarning(Properties.Resources.NoahModuleIsActive);
                throw new Exception(ex.Message);
            }
            
            // Subscribes only after a successful connect. Deactivate and the patient-switch path
            // unsubscribe the same handler.
            moduleApi.EventPublisher.Notify += OnEventPublisherNotifyEvent;

            // Must be set before the check below: the CurrentPatient getter returns an empty
            // string while isActivated is false, which would wrongly look like "no patient".
            isActivated = true;

            // A non-empty result means the host already has a current patient, and that patient is
            // read a second time here only for the log line.
            if (!string.IsNullOrEmpty(CurrentPatient))
            {
                Logger.Info($"Patient retrieved: ID {GetCurrentPatient().Identifier}");
                return true;
            }

            // With no current patient, SetPatientByInfo is called with null, and its true result
            // is taken as success. On false the user is warned and false is returned, while the
            // module stays connected and marked active.
            if (moduleApi.SetPatientByInfo(null, out result))
            {
                return true;
            }

            PostWarning(Properties.Resources.UnableToLaunchPhrase);
            return false;
        }

        /// <summary>
        /// Builds the NoahClientVersion text from the four file-version parts. It leaves the
        /// property untouched when the properties or the client version are null.
        /// </summary>
        private void SetNoahClientVersion(NoahProperties noahProperties)
        {
            if (noahProperties?.ClientVersion == null)
            {
                return;
            }

            var clientVersion = noahProperties.ClientVersion;
            NoahClientVersion = string.Format("Noah client version {0}.{1}.{2} (build {3})",
                                              clientVersion.FileMajorPart, clientVersion.FileMinorPart,
                                              clientVersion.FileBuildPart, clientVersion.FilePrivatePart);
        }

        /// <summary>
        /// Logs client and server versions. Both must be non-null, since a NullReferenceException
        /// here is not an InvalidOperationException and leaves Activate without the warning dialog.
        /// </summary>
        private static void LogNoahVersions(NoahProperties noahProperties)
        {
            Logger.Info(string.Format("Noah Client Version: {0}.{1}.{2} (build {3})",
                                      noahProperties.ClientVersion.FileMajorPart,
                                      noahProperties.ClientVersion.FileMinorPart,
                                      noahProperties.ClientVersion.FileBuildPart,
                                      noahProperties.ClientVersion.FilePrivatePart));
            Logger.Info(string.Format("Noah Server Version: {0}.{1}.{2} (build {3})",
                                      noahProperties.ServerVersion.FileMajorPart,
                                      noahProperties.ServerVersion.FileMinorPart,
                                      noahProperties.ServerVersion.FileBuildPart,
                                      noahProperties.ServerVersion.FilePrivatePart));
        }

        /// <summary>
        /// Shows the message on a new background STA thread, because WPF message boxes need an STA
        /// apartment, and Join blocks the caller until the user dismisses the box.
        /// </summary>
        private static void PostWarning(string message)
        {
            var thread = new Thread(PostWarningImp) {IsBackground = true};
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start(message);
            thread.Join();
        }

        /// <summary>
        /// Receives the message as object because ParameterizedThreadStart passes a single object
        /// argument.
        /// </summary>
        private static void PostWarningImp(object message)
        {
            MessageBoxUtil.ShowWarning(message.ToString());
        }

        /// <summary>
        /// Does nothing unless activated. The flag is cleared first, so a Deactivate reached again
        /// during the teardown returns at once.
        /// </summary>
        public void Deactivate()
        {
            if (!isActivated)
            {
                return;
            }

            isActivated = false;
            moduleApi.Disconnect();
            moduleApi.EventPublisher.Notify -= OnEventPublisherNotifyEvent;
            // Raised after disconnecting and unsubscribing, so handlers see the bridge already
            // inactive.
            DeactivatedEvent?.Invoke();
        }

        /// <summary>
        /// Host notification handler. Anything other than NotifyEventArgs is ignored, and every
        /// exception is logged at debug level and swallowed, so nothing reaches the host's event
        /// publisher.
        /// </summary>
        private void OnEventPublisherNotifyEvent(object sender, EventArgs eventArgs)
        {
            try
            {
                var notifyEventArgs = eventArgs as NotifyEventArgs;
                if (notifyEventArgs == null)
                {
                    return;
                }

                Logger.Info(string.Format("Notification from ModuleAPI {0}.", notifyEventArgs.Notification));

                // Only two notifications lead to action; any other value is just logged above.
                switch (notifyEventArgs.Notification)
                {
                    // Forwards the post-change notice to every registered listener.
                    case NotificationType.PostCurrentPatientChange:
                        OnPostCurrentPatientChange();
                        break;
                    case NotificationType.PatientChange:
                        // After CanSwitchPatient has agreed, the bridge tears itself down like
                        // Deactivate but raises ChangePatientEvent instead of DeactivatedEvent. It
                        // also drops the cached singleton, so GetNoahBridge will create a bridge
                        // for the next patient.
                        if (isActivated && switchingPatient)
                        {
                            isActivated = false;
                            moduleApi.Disconnect();
                            moduleApi.EventPublisher.Notify -= OnEventPublisherNotifyEvent;
                            currentNoahBridge = null;
                            ChangePatientEvent?.Invoke();
                        }
                        else
                        {
                            // A patient change that was not agreed through CanSwitchPatient ends
                            // the connection as an ordinary deactivation.
                            Deactivate();
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.Debug(ex);
            }
        }

        /// <summary>
        /// Returns null when the host has no current patient. Otherwise it rebuilds the suite
        /// patient from every session of the filtered list: for each one it reads private data
        /// first (unless in public-only mode), then public data, then locks sessions that carry
        /// public data and marks all sessions as coming from Noah. The Patient object is new on
        /// each call, while the Session objects come from sessionProgenitors and are reused.
        /// </summary>
        public Patient GetCurrentPatient()
        {
            Himsa.Noah.Modules.Patient currentPatient = moduleApi.CurrentPatient;
            
            if (currentPatient == null)
            {
                return null;
            }
            
            int currentPatientId = currentPatient.Id;
            
            // The blank progenitor for a patient id is made once and kept; later reads clone it in
            // GetPatientFromCurrentPatient.
            if (!patientProgenitors.ContainsKey(currentPatientId))
            {
                patientProgenitors[currentPatientId] = new Patient();
            }

            // Clears comments left on cached sessions by an earlier read. General session comments
            // are always cleared; clinical comments only in public-only mode, where
            // ExtractComments returns null.
            foreach (var sessionProgenitor in sessionProgenitors)
            {
                var generalSessionInfo = sessionProgenitor.Value.FindSessionInfo<GeneralSessionInfo>();
                if (generalSessionInfo != null)
                {
                    generalSessionInfo.Comments = null;
                }

                if (PublicDataOnlyMode)
                {
                    var clinicalSessionInfo = sessionProgenitor.Value.FindSessionInfo<ClinicalSessionInfo>();
                    if (clinicalSessionInfo != null)
                    {
                        clinicalSessionInfo.Comments = null;
                    }
                }
            }
           
            var dataTypes = new DataTypes();
            foreach (DataType dataType in SupportedDataTypes)
            {
                dataTypes.Add(dataType);
            }
           
            Sessions sessions = currentPatient.Sessions;
            // Limits enumeration to sessions holding at least one of the SupportedDataTypes.
            sessions.Filter = new SessionFilter {DataTypes = dataTypes};

            var sessionsToLock = new List<Session>();

            // Cleared so the map describes only sessions found by this read. ToIxtadorSessions
            // refills it in the loop below.
            noahActionIdSuiteId.Clear();
            Patient patient = GetPatientFromCurrentPatient(currentPatientId, currentPatient);
            // The current session's id decides in ExtractPrivateData which sessions may stay
            // editable.
            int currentSessionId = currentPatient.CurrentSession.Id;
            // Private and public extraction both write into the same progenitor Session for a
            // given action group. For one group, therefore, this module's tests and other modules'
            // public tests end up on a single session.
            foreach (Himsa.Noah.Modules.Session noahSession in sessions)
            {
                if (!PublicDataOnlyMode)
                {
                    ExtractPrivateData(noahSession, currentSessionId, patient);
                }
                ExtractPublicData(noahSession, sessionsToLock, patient);
            }

            // When the filter leaves no sessions, one empty session dated now is added.
            // ResetIsChanged keeps it from counting as an unsaved edit.
            if (!sessions.Any())
            {
                var ixtadorSession = new Session
                                 {
                                     CreationDate = DateTime.Now,
                                     IsSessionFromNoah = true
                                 };
                ixtadorSession.ResetIsChanged();
                patient.Add(ixtadorSession);
            }

            // Locks run after every session has been read, so all public tests are added before
            // the session becomes locked. A session can appear in the list several times and is
            // then locked once per entry.
            foreach (Session sessionToLock in sessionsToLock)
            {
                sessionToLock.Lock();
            }

            // Flags every session, including any created just above, as read from Noah.
            foreach (Session entity in patient.Sessions)
            {
                entity.IsSessionFromNoah = true;
            }

            // Clears change tracking so nothing filled in during the read counts as a user change.
            patient.ResetIsChanged();

            return patient;
        }

        /// <summary>
        /// Copies host demographics onto a clone of the cached progenitor. Host field names map as
        /// Number to Identifier, Province to State, PostalCode to ZipCode and HomeTelephone to
        /// PhoneNumber.
        /// </summary>
        private Patient GetPatientFromCurrentPatient(int currentPatientId, Himsa.Noah.Modules.Patient currentPatient)
        {
            var patient = patientProgenitors[currentPatientId].Clone();
            patient.FirstName = ShortText.CreateShortText(currentPatient.FirstName);
            patient.LastName = ShortText.CreateShortText(currentPatient.LastName);
            patient.Identifier = ShortText.CreateShortText(currentPatient.Number);
            patient.Birthdate = currentPatient.BirthDate;

            patient.Address1 = ShortText.CreateShortText(currentPatient.Address1);
            patient.Address2 = ShortText.CreateShortText(currentPatient.Address2);
            patient.City = ShortText.CreateShortText(currentPatient.City);
            patient.State = ShortText.CreateShortText(currentPatient.Province);
            patient.ZipCode = ShortText.CreateShortText(currentPatient.PostalCode);
            patient.Country = ShortText.CreateShortText(currentPatient.Country);
            patient.PhoneNumber = ShortText.CreateShortText(currentPatient.HomeTelephone);
            patient.Email = ShortText.CreateShortText(currentPatient.Email);

            short currentNoahGender = currentPatient.Gender;
            // Host gender code 1 becomes Male and 2 becomes Female; any other code, such as 0,
            // becomes Unknown.
            patient.Gender = currentNoahGender == 1
                                 ? Gender.Male
                                 : currentNoahGender == 2
                                       ? Gender.Female
                                       : Gender.Unknown;

            return patient;
        }

        /// <summary>
        /// In normal mode this module's own actions are left out here, because ExtractPrivateData
        /// has already read them. In public-only mode they are decoded from their public blobs like
        /// anyone else's. The four extractors run in a fixed order over the same list.
        /// </summary>
        private void ExtractPublicData(Himsa.Noah.Modules.Session noahSession, ICollection<Session> sessionsToLock,
                                       IPatient patient)
        {
            var noahActionGroup = PublicDataOnlyMode
                                      ? noahSession.Actions
                                      : noahSession.Actions.Where(x => x.ModuleId != AlviNoModuleId);

            // The query is materialized once, because each extractor enumerates it several times.
            var noahActionGroupList = new List<Action>(noahActionGroup);

            ExtractAudiometryData(sessionsToLock, patient, noahActionGroupList);

            ExtractAudiogramMetadata(sessionsToLock, patient, noahActionGroupList);

            ExtractImpedanceData(sessionsToLock, patient, noahActionGroupList);

            ExtractJournalData(sessionsToLock, patient, noahActionGroupList);
        }

        private void ExtractAudiometryData(ICollection<Session> sessionsToLock, IPatient patient,
                                           List<Action> noahActionGroupList)
        {
            // Each audiogram action is converted to format 502 and its tests are added to the
            // progenitor session of its action group.
            foreach (var action in noahActionGroupList.Where(x => x.DataType.Code == AudiogramDataTypeCode))
            {
                var noahActionCountForActionGroup
                    = noahActionGroupList.Count(t => t.DataType.Code == AudiogramDataTypeCode
                                                     && t.ActionGroup == action.ActionGroup);
                // When an action group holds more than one audiogram, only the one created latest
                // is kept. The maximum is taken across the audiograms of this group only.
                if (noahActionCountForActionGroup > 1)
                {
                    DateTime maxDateCreated
                        = noahActionGroupList.Where(t => t.DataType.Code == AudiogramDataTypeCode
                                                         && t.ActionGroup == action.ActionGroup)
                                             .Max(t => t.CreateDate);
                    // Compares the action with the latest creation time in its group. Example:
                    // audiograms created at 09:00 and 09:30 in one group leave only the 09:30 one.
                    // Two actions sharing the latest time are both kept.
                    if (!action.CreateDate.Equals(maxDateCreated))
                    {
                        continue; // skipping old entries for this session
                    }
                }

                // A failed conversion yields null (see ConvertActionToFormat) and skips only this
                // action.
                Action noahAction = ConvertActionToFormat(action, CurrentAudiogramDataStandard);
                if (noahAction == null)
                {
                    LogConvertActionFailure(action.Description, CurrentAudiogramDataStandard);
                    continue;
                }

                byte[] blob = noahAction.GetPublicData();
                var himsaAudiometricStandard
                    = AudiometryDataConverter.Deserialize(blob);
                // The action's creation time is passed to GetTests, and an action that produces no
                // tests adds no session.
                List<Test> tests = AudiometryDataConverter.GetTests(himsaAudiometricStandard, action.CreateDate);
                if (tests == null || !tests.Any())
                {
                    continue;
                }

                // Actions without a group use their creation time as the session key.
                DateTime actionGroup = InitializeActionGroup(action);

                if (!sessionProgenitors.ContainsKey(actionGroup))
                {
                    sessionProgenitors[actionGroup] = new Session();
                }

                Session ixtadorSession = sessionProgenitors[actionGroup];
                // Each processed action overwrites CreationDate, so the session shows the creation
                // time of the last action processed for it.
                ixtadorSession.CreationDate = action.CreateDate;

                // Makes sure sessions built only from public audiograms still carry a
                // SpiritIIAudData object.
                if (ixtadorSession.SpiritIIAudData == null)
                {
                    ixtadorSession.SpiritIIAudData = new SpiritIIAudData();
                }

                ixtadorSession.Add(tests);

                // Sessions holding public data from other modules are collected and locked at the
                // end of GetCurrentPatient.
                sessionsToLock.Add(ixtadorSession);

                // Resets change tracking before the session is attached, so loaded tests do not
                // show as edits.
                ixtadorSession.ResetIsChanged();
                patient.Add(ixtadorSession);
            }
        }

        /// <summary>
        /// Unlike audiograms, every metadata action is processed, with no latest-only filter, and
        /// each is converted to metadata format 500.
        /// </summary>
        private void ExtractAudiogramMetadata(ICollection<Session> sessionsToLock, IPatient patient,
                                              List<Action> noahActionGroupList)
        {
            var noahActions = noahActionGroupList.Where(x => x.DataType.Code == AudiogramMetadataDataTypeCode);
            foreach (Action action in noahActions)
            {
                Action noahAction = ConvertActionToFormat(action, CurrentAudiogramMetadataDataStandard);
                if (noahAction == null)
                {
                    LogConvertActionFailure(action.Description, CurrentAudiogramMetadataDataStandard);
                    continue;
                }

                byte[] blob = noahAction.GetPublicData();
                var audiogramMetadata =
                    AudiogramMetadataConverter.Deserialize(blob);
                List<Test> tests = AudiogramMetadataConverter.ConvertToIxtadorTests(audiogramMetadata,
                                                                                action.CreateDate);

                if (tests == null || !tests.Any())
                {
                    continue;
                }

                DateTime actionGroup = InitializeActionGroup(action);

                if (!sessionProgenitors.ContainsKey(actionGroup))
                {
                    sessionProgenitors[actionGroup] = new Session();
                }

                Session ixtadorSession = sessionProgenitors[actionGroup];

                ixtadorSession.CreationDate = action.CreateDate;

                ixtadorSession.Add(tests);

                sessionsToLock.Add(ixtadorSession);

                ixtadorSession.ResetIsChanged();
                patient.Add(ixtadorSession);
            }
        }

        /// <summary>
        /// Handles left and right impedance actions. The ear comes from the data type code: 16 is
        /// right and 15 is left.
        /// </summary>
        private void ExtractImpedanceData(ICollection<Session> sessionsToLock, IPatient patient,
                                          List<Action> noahActionGroupList)
        {
            var impedances = noahActionGroupList.Where(x => x.DataType.Code == ImpedanceRightDataTypeCode ||
                                                            x.DataType.Code == ImpedanceLeftDataTypeCode);

            foreach (Action action in impedances)
            {
                // The same fallback as InitializeActionGroup: an ungrouped action is keyed by its
                // creation time.
                DateTime actionGroup = action.ActionGroup;
                if (actionGroup == DateTime.MinValue)
                {
                    actionGroup = action.CreateDate;
                }

                Action noahAction = ConvertActionToFormat(action, CurrentImpedanceDataStandard);
                if (noahAction == null)
                {
                    LogConvertActionFailure(action.Description, CurrentImpedanceDataStandard);
                    continue;
                }

                // The progenitor is created before the tests are decoded, so a group whose
                // decoding returns null still gets a cached session, though it is not added to the
                // patient.
                if (!sessionProgenitors.ContainsKey(actionGroup))
                {
                    sessionProgenitors[actionGroup] = new Session();
                }

                Ear ear = action.DataType.Code == ImpedanceRightDataTypeCode ? Ear.Right : Ear.Left;
                // In normal mode own actions were filtered out in ExtractPublicData, so this flag
                // can be true only in public-only mode.
                var isAlviNoModule = action.ModuleId.Equals(AlviNoModuleId);

                List<Tympanometry> tests = ImpedanceDataConverter.GetTests(
                    ImpedanceDataConverter.Deserialize(noahAction.GetPublicData()), action.CreateDate, ear,
                    isAlviNoModule);

                // Only null is skipped; an empty list still reaches the session and the axis
                // alignment below.
                if (tests == null)
                {
                    continue;
                }

                Session ixtadorSession = sessionProgenitors[actionGroup];

                ixtadorSession.CreationDate = action.CreateDate;

                ixtadorSession.Add(tests);
                sessionsToLock.Add(ixtadorSession);

                // Ensure that if there are both a Screening and Diagnostic Tympanogram, they'll use the same YAxisMinimum/YAxisMaximum values.
                List<ScreeningTympanometry> screenTests =
                    new List<ScreeningTympanometry>(ixtadorSession.Tests
                        .Where(tymp => tymp is ScreeningTympanometry)
                        .Select(tymp => tymp as ScreeningTympanometry));
                // Each screening test on the current session, including tests from earlier
                // impedance actions, is matched with the first screening test on a different ear
                // (Ear.Both counts as different) that has the same baseline and stimulus-ear
                // statuses.
                foreach (var test in screenTests)
                {
                    // Find opposite ear
                    if (!Equals(test.Ear, Ear.Both))
                    {
                        ScreeningTympanometry opposite_screen_test = screenTests.FirstOrDefault(x =>
                            !Equals(x.Ear, test.Ear) &&
                            Equals(x.BaselineStatus, test.BaselineStatus) &&
                            Equals(x.StimulusEarStatus, test.StimulusEarStatus));

                        // When the two maxima differ, the test with the smaller maximum takes both
                        // axis bounds from the other. Example: left max 1.5 and right max 2.0 give
                        // the left test the right test's minimum and maximum.
                        if (opposite_screen_test != null && !Equals(opposite_screen_test.YAxisMaximum, test.YAxisMaximum))
                        {
                            if (test.YAxisMaximum > opposite_screen_test.YAxisMaximum)
                            {
                                opposite_screen_test.YAxisMinimum = test.YAxisMinimum;
                                opposite_screen_test.YAxisMaximum = test.YAxisMaximum;
                            }
                            else
                            {
                                test.YAxisMinimum = opposite_screen_test.YAxisMinimum;
                                test.YAxisMaximum = opposite_screen_test.YAxisMaximum;
                            }
                        }
                    }
                }

                // The session is attached after the axis alignment, with change tracking reset.
                ixtadorSession.ResetIsChanged();
                patient.Add(ixtadorSession);
            }
        }

        /// <summary>
        /// Every journal action, whatever its FormatExt, is converted to format 100 and handed to
        /// NoahToSuiteJournal, which writes its comments onto the group's session.
        /// </summary>
        private void ExtractJournalData(ICollection<Session> sessionsToLock, IPatient patient,
                                        List<Action> noahActionGroupList)
        {
            var noahActions = noahActionGroupList.Where(x => x.DataType.Code == JournalDataTypeCode);
            foreach (Action action in noahActions)
            {
                DateTime actionGroup = action.ActionGroup;
                if (actionGroup == DateTime.MinValue)
                {
                    actionGroup = action.CreateDate;
                }

                Action noahAction = ConvertActionToFormat(action, CurrentJournalDataStandard);
                if (noahAction == null)
                {
                    LogConvertActionFailure(action.Description, CurrentJournalDataStandard);
                    continue;
                }

                if (!sessionProgenitors.ContainsKey(actionGroup))
                {
                    sessionProgenitors[actionGroup] = new Session();
                }

                Session ixtadorSession = sessionProgenitors[actionGroup];
                ixtadorSession.CreationDate = action.CreateDate;

                NoahToSuiteJournal.ExtractPublicComments(action, ixtadorSession);

                sessionsToLock.Add(ixtadorSession);

                ixtadorSession.ResetIsChanged();
                patient.Add(ixtadorSession);
            }
        }

        /// <summary>
        /// DateTime.MinValue marks an action with no group. Example: two ungrouped actions created
        /// at 10:15 and 10:20 become two separate sessions, keyed 10:15 and 10:20.
        /// </summary>
        private static DateTime InitializeActionGroup(Action action)
        {
            return action.ActionGroup == DateTime.MinValue ? action.CreateDate : action.ActionGroup;
        }

        private static void LogConvertActionFailure(string actionDescription, short convertToFormat)
        {
            var convertErrorMessage
                = string.Format("Unable to convert public Action [{0}] to Format {1}, skipping",
                                actionDescription, convertToFormat);
            Logger.Warn(convertErrorMessage);
        }

        /// <summary>
        /// Builds sessions from this module's own actions in one Noah session and attaches them to
        /// the patient.
        /// </summary>
        private void ExtractPrivateData(Himsa.Noah.Modules.Session noahSession, int currentSessionId, Patient patient)
        {
            Dictionary<DateTime, Session> ixtadorSessions = ToIxtadorSessions(noahSession, noahSession.Actions);

            if (ixtadorSessions == null)
            {
                return;
            }

            foreach (var ixtadorSession in ixtadorSessions)
            {
                // Sessions from a Noah session other than the current one are locked unless the
                // host allows editing old actions.
                if (noahSession.Id != currentSessionId && !moduleApi.EditOldActionsAllowed)
                {
                    ixtadorSession.Value.Lock();
                }

                // An unlocked session is always attached; a locked one only if it holds tests. A
                // locked session without tests is dropped from the result, though it stays cached.
                if (!ixtadorSession.Value.IsLocked || ixtadorSession.Value.Tests.Any())
                {
                    if (ixtadorSession.Value.Tests.Any(x => x.GetType() == typeof (DiagnosticTympanometry))
                        || ixtadorSession.Value.Tests.Any(x => x.GetType() == typeof (ScreeningTympanometry)))
                    {
                        // Runs the tympanogram correction, passing the first Noah action of the
                        // same group as the action to rewrite. The dictionary key is the raw
                        // ActionGroup, because ToIxtadorSessions does not fall back to creation
                        // time.
                        UpdateDiagnosticTymps(ixtadorSession, noahSession.Actions.FirstOrDefault(x => x.ActionGroup.Equals(ixtadorSession.Key)));
                    }
                    
                    ixtadorSession.Value.ResetIsChanged();
                    patient.Add(ixtadorSession.Value);
                }
            }
        }

        /// <summary>
        /// Any conversion failure is logged and turned into null. Every caller treats null as "skip
        /// this action" or "cannot log the data".
        /// </summary>
        private static Action ConvertActionToFormat(Action action, short convertToFormat)
        {
            try
            {
                return action.ConvertData(convertToFormat);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            return null;
        }

        /// <summary>
        /// Returns null when the session has no actions or none written by this module. Otherwise
        /// it returns one Session per action group of this module's actions, each filled with tests
        /// from private data, comments from journal actions and, for the first group, Spirit data.
        /// </summary>
        private Dictionary<DateTime, Session> ToIxtadorSessions(Himsa.Noah.Modules.Session noahSession, Actions noahActionGroup)
        {
            if (noahActionGroup == null || noahActionGroup.Count < 1)
            {
                return null;
            }

            if (noahActionGroup.FirstOrDefault(x => x.ModuleId == AlviNoModuleId) == null)
            {
                return null;
            }

            // The action the host launched the module with; the session that holds it becomes
            // SelectedSession.
            Action activeNoahAction = moduleApi.GetLaunchInfo().Action;
            var factoryCreatedIxtadorSessions = new Dictionary<DateTime, Session>();

            // Makes the Spirit data lookup below run once per call, for the first own action met.
            bool extractedSpiritIIAudData = false;
            var tests = new List<Test>();

            using (var enumerator = noahSession.Actions.Where(x => x.ModuleId == AlviNoModuleId).GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    Action noahAction = enumerator.Current;
                    // The raw group is used: an own action with a MinValue group is keyed by
                    // MinValue, and ExtractComments and ExtractSpiritIIAudData return null for it.
                    DateTime actionGroup = noahAction.ActionGroup;

                    if (!sessionProgenitors.ContainsKey(actionGroup))
                    {
                        sessionProgenitors[actionGroup] = new Session();
                    }

                    Session ixtadorSession = sessionProgenitors[actionGroup];

                    // Set again by every action of the group, so the last action enumerated
                    // decides the date.
                    ixtadorSession.CreationDate = noahAction.CreateDate;
                    ixtadorSession.IsSessionFromNoah = true;

                    if (ixtadorSession.SpiritIIAudData == null)
                    {
                        ixtadorSession.SpiritIIAudData = new SpiritIIAudData();
                    }

                    // The three journals are looked up again for every action of the group. Each
                    // lookup finds the first own journal action of that type in the group.
                    string clinicComments = ExtractComments(noahSession, actionGroup, ClinicalJournalFmt100DataType);
                    string audiologistComments = ExtractComments(noahSession, actionGroup, AudiogramJournalFmt100DataType);
                    string tympanometryComments = ExtractComments(noahSession, actionGroup, TympanogramJournalFmt100DataType);
                    
                    // Fallback order: clinical journal first; then the audiogram and tympanogram
                    // journals merged as RTF when both exist; then whichever one exists.
                    if (string.IsNullOrEmpty(clinicComments))
                    { // Fallback to Audiometry + Tympanometry comments
                        if (!string.IsNullOrEmpty(audiologistComments) && !string.IsNullOrEmpty(tympanometryComments))
                        {
                            clinicComments = RtfUtil.MergeRtfStrings(audiologistComments, tympanometryComments);
                        }
                        else if (!string.IsNullOrEmpty(audiologistComments))
                        {
                            clinicComments = audiologistComments;
                        }
                        else if (!string.IsNullOrEmpty(tympanometryComments))
                        {
                            clinicComments = tympanometryComments;
                        }
                    }
                    
                    clinicComments = clinicComments ?? string.Empty;
                    // Null becomes an empty string, so the session always receives a
                    // ClinicalSessionInfo, even when no journal exists.
                    ixtadorSession.Add(new ClinicalSessionInfo {Comments = clinicComments});

                    var sessionComments = ExtractComments(noahSession, actionGroup, SessionJournalFmt100DataType) ?? string.Empty;
                    ixtadorSession.Add(new GeneralSessionInfo {Comments = sessionComments});

                    tests = null;
                    if (IsDataTypeForTests(noahAction))
                    {
                        // Each test action replaces the list, and an action that is not a test
                        // action leaves it empty.
                        tests = ExtractTests(noahAction)?.ToList();
                    }

                    // The Spirit data is read only once per host session, for the first group that
                    // has a AlviNo action, even when several groups exist.
                    if (!extractedSpiritIIAudData)
                    {
                        // The flag is set even when nothing is found, so a group without Spirit
                        // data still ends the lookup for later groups.
                        SpiritIIAudData spiritIIAudData = ExtractSpiritIIAudData(noahSession, actionGroup, SpiritIIAudDataDataType);
                        extractedSpiritIIAudData = true;
                        if (spiritIIAudData != null)
                        {
                            ixtadorSession.SpiritIIAudData = spiritIIAudData;
                            var audSession = spiritIIAudData.AudSessionValue;
                            if (!string.IsNullOrEmpty(audSession) && !string.IsNullOrWhiteSpace(audSession))
                            {
                                ixtadorSession.SpiritIIAudData.AudSessionValue = audSession;
                                AudSession convertedAudSession;
                                // The device session is attached only when the stored string
                                // deserializes and yields a non-null object; otherwise only the
                                // raw string is kept.
                                if (AudSession.Deserialize(audSession, out convertedAudSession))
                                {
                                    if (convertedAudSession != null)
                                    {
                                        ixtadorSession.SpiritIIAudData.DeviceAudSession = convertedAudSession;
                                    }
                                }
                            }
                        }
                    }

                    // OAE actions add only tests whose EntityId is not already on one of the
                    // session's OAE screener tests. Because the session object is reused between
                    // reads, this keeps repeated reads from stacking the same OAE test.
                    if (IsOaeAction(noahAction))
                    {
                        List<OAEScreenerTest> oaeScreenerTests = ixtadorSession.FindTests<OAEScreenerTest>();
                        if (tests != null && tests.Count > 0)
                        {
                            tests.ToList().ForEach(test =>
                            {
                                if (oaeScreenerTests.All(existing => existing.EntityId != test.EntityId))
                                {
                                    ixtadorSession.Add(test, true);
                                }
                            });
                        }
                    }
                    else if (tests != null && tests.Count > 0)
                    {
                        List<Test> soundAudiometryTests = tests.Where(x => x is SoundAudiometry).ToList();
                        // Sound audiometry tests are added only when no test on the session
                        // already has their EntityId.
                        ixtadorSession.Add(soundAudiometryTests.Where(x => ixtadorSession.Tests.All(y => y.EntityId != x.EntityId)), true);

                        List<Test> otherTests = tests.ToList();
                        // The remaining non-audiometry tests are added without that EntityId
                        // check.
                        otherTests.RemoveAll(soundAudiometryTests.Contains);
                        ixtadorSession.Add(otherTests);
                    }

                    if (activeNoahAction != null && noahAction.Id == activeNoahAction.Id)
                    {
                        SelectedSession = ixtadorSession.EntityId;
                    }

                    // The first action of each group registers the session; later actions of the
                    // same group reuse the same object from sessionProgenitors.
                    if (!factoryCreatedIxtadorSessions.ContainsKey(actionGroup))
                    {
                        factoryCreatedIxtadorSessions.Add(actionGroup, ixtadorSession);
                    }

                    var noahAction1 = noahAction;
                    // The map gets one row per action group, holding this Noah session's id and
                    // the suite session's EntityId. SaveTestsToCurrentSession later uses the row
                    // to find this group again.
                    var sessionInfo = noahActionIdSuiteId.FirstOrDefault(x => x.ActionGroup == noahAction1.ActionGroup);
                    if (sessionInfo == null)
                    {
                        noahActionIdSuiteId.Add(new NoahSuiteSessionMap { ActionGroup = noahAction.ActionGroup, NoahSessionId = noahSession.Id, SuiteSessionId = ixtadorSession.EntityId });
                    }
                }
            }

            return factoryCreatedIxtadorSessions;
        }

        /// <summary>
        /// True for the data types whose private data holds serialized tests: the four audiogram
        /// formats, audiogram metadata, tympanogram format 500, OAE and otoscopy. Journal, Spirit,
        /// ACT and tympanogram format 501 actions leave tests null.
        /// </summary>
        private bool IsDataTypeForTests(Action action)
        {
            var noahActionType = action.DataType;
            if (DataTypeUtil.IsEquivalent(noahActionType, AudiogramFmt100DataType) ||
                DataTypeUtil.IsEquivalent(noahActionType, AudiogramFmt200DataType) ||
                DataTypeUtil.IsEquivalent(noahActionType, AudiogramFmt500DataType) ||
                DataTypeUtil.IsEquivalent(noahActionType, AudiogramFmt502DataType) ||
                DataTypeUtil.IsEquivalent(noahActionType, AudiogramMetadataFormat500DataType) ||
                DataTypeUtil.IsEquivalent(noahActionType, TympanogramRightEarFmt500DataType) ||
                DataTypeUtil.IsEquivalent(noahActionType, TympanogramLeftEarFmt500DataType) ||
                DataTypeUtil.IsEquivalent(noahActionType, OaeTeRightDataType) ||
                DataTypeUtil.IsEquivalent(noahActionType, OaeTeLeftDataType) ||
                DataTypeUtil.IsEquivalent(noahActionType, OaeDpRightDataType) ||
                DataTypeUtil.IsEquivalent(noahActionType, OaeDpLeftDataType) ||
                DataTypeUtil.IsEquivalent(noahActionType, VideoOtoscopyRightEarDataType) ||
                DataTypeUtil.IsEquivalent(noahActionType, VideoOtoscopyLeftEarDataType))
            {
                return true;
            }
            return false;
        }

        private static bool IsOaeAction(Action action)
        {
            // Compares only the code, so any format of the four OAE codes counts.
            return action != null &&
                   IxtadorCoreObjectUtil.EqualsOneOf(action.DataType.Code,
                                                 new[]
                                                 {
                                                     OaeDpLeftDataTypeCode, OaeDpRightDataTypeCode,
                                                     OaeTeLeftDataTypeCode, OaeTeRightDataTypeCode
                                                 });
        }

        /// <summary>
        /// Returns the public data of the first own action in the group whose type is equivalent to
        /// dataType, decoded as UTF-8. It returns null in public-only mode, for the MinValue group,
        /// or when no such action or data exists.
        /// </summary>
        private static string ExtractComments(Himsa.Noah.Modules.Session noahSession, DateTime actionGroup,
                                              DataType dataType)
        {
            if (noahSession == null || actionGroup == DateTime.MinValue || dataType == null || PublicDataOnlyMode)
            {
                return null;
            }
            Action doctorAction = noahSession
                .Actions
                .FirstOrDefault(action => action != null &&
                                          action.ModuleId == AlviNoModuleId &&
                                          action.ActionGroup == actionGroup &&
                                          DataTypeUtil.IsEquivalent(dataType, action.DataType));
            if (doctorAction?.GetPublicData() != null)
            {
                return NoahEncoding.GetString(doctorAction.GetPublicData());
            }
            return null;
        }

        /// <summary>
        /// Private data is UTF-8 XML written by StoreTestsInActionsPrivateData. Missing or
        /// zero-length data gives an empty sequence instead of null.
        /// </summary>
        private static IEnumerable<Test> ExtractTests(Action noahAction)
        {
            byte[] privateData = noahAction?.GetPrivateData();
            if (privateData == null || privateData.Length == 0)
            {
                return Enumerable.Empty<Test>();
            }
            string xmlString = NoahEncoding.GetString(privateData);
            return SerializableUtil.Deserialize<Test>(xmlString, SuiteObjectFactory.Instance);
        }

        /// <summary>
        /// Finds the group's own Spirit action and rebuilds SpiritIIAudData from its private XML.
        /// It returns null in the same cases as ExtractComments, and also when private data is
        /// missing or empty.
        /// </summary>
        private static SpiritIIAudData ExtractSpiritIIAudData(Himsa.Noah.Modules.Session noahSession, DateTime actionGroup,
                                                              DataType dataType)
        {
            if (noahSession == null || actionGroup == DateTime.MinValue || dataType == null || PublicDataOnlyMode)
            {
                return null;
            }

            Action audAction = noahSession.Actions.FirstOrDefault(action => action != null &&
                                                                            action.ModuleId == AlviNoModuleId &&
                                                                            action.ActionGroup == actionGroup &&
                                                                            DataTypeUtil.IsEquivalent(dataType,
                                                                                                      action.DataType));
            if (audAction == null)
            {
                return null;
            }

            byte[] privateData = audAction.GetPrivateData();
            if (privateData == null || privateData.Length == 0)
            {
                return null;
            }

            string xmlString = NoahEncoding.GetString(privateData);
            // Malformed XML throws from XDocument.Load. Nothing here catches it, so it leaves
            // GetCurrentPatient and is logged by the CurrentPatient getter.
            var deserializer
                = new XmlDeserializer(XDocument.Load(new StringReader(xmlString)).Root);

            return new SpiritIIAudData(new ObjectSource(deserializer, SuiteObjectFactory.Instance));
        }

        /// <summary>
        /// Writes one suite session to Noah. It finds the mapped Noah action group, collects any
        /// existing action of each supported type in it, then for each type updates the existing
        /// action, creates a new one, or removes it when the suite session has no such data. It
        /// returns without doing anything when given no session, when not activated, in public-only
        /// mode, or when the host has no current session.
        /// </summary>
        public void SaveTestsToCurrentSession(ISession<Test> suiteSession)
        {
            // MinValue stands for "no existing group". It tells AddAction to add to the current
            // session instead of to an old group.
            var currentNoahActionGroup = DateTime.MinValue;

            if (suiteSession == null
                || !isActivated
                || PublicDataOnlyMode
                || moduleApi.CurrentPatient?.CurrentSession == null)
            {
                return;
            }

            Action audiometryAction = null;
            Action audiometryClassificationAction = null;
            Action leftTympanogramAction = null;
            Action rightTympanogramAction = null;
            Action oaeTeLeftAction = null;
            Action oaeTeRightAction = null;
            Action oaeDpLeftAction = null;
            Action oaeDpRightAction = null;
            Action videoOtoscopyLeftEarAction = null;
            Action videoOtoscopyRightEarAction = null;
            Action clinicalJournalAction = null;
            Action sessionJournalAction = null;
            Action spiritIIAudDataAction = null;

            try
            {
                // A row exists only if this suite session was read by GetCurrentPatient or created
                // by an earlier save that added a new group.
                NoahSuiteSessionMap sessionInfo = noahActionIdSuiteId.FirstOrDefault(x => x.SuiteSessionId == suiteSession.EntityId);
                if (sessionInfo != null)
                {
                    var noahSession
                        = moduleApi.CurrentPatient.Sessions.FirstOrDefault(x => x.Id == sessionInfo.NoahSessionId);

                    if (noahSession != null && noahSession.Actions.Any())
                    {
                        // The group time is taken from an existing action. When none carries the
                        // mapped group, currentNoahActionGroup stays MinValue and the filter below
                        // picks up ungrouped actions.
                        var noahActionGroup = noahSession.Actions.FirstOrDefault(x => x.ActionGroup == sessionInfo.ActionGroup);
                        if (noahActionGroup != null)
                        {
                            currentNoahActionGroup = noahActionGroup.ActionGroup;
                        }

                        // If a group holds several actions of one type, the last one enumerated is
                        // the one updated.
                        foreach (var noahAction in noahSession.Actions.ToList().FindAll(x=>x.ActionGroup == currentNoahActionGroup))
                        {
                            if (DataTypeUtil.IsEquivalent(noahAction.DataType, AudiogramFmt502DataType))
                            {
                                audiometryAction = noahAction;
                            }
                            else if (DataTypeUtil.IsEquivalent(noahAction.DataType, AudiogramMetadataFormat500DataType))
                            {
                                audiometryClassificationAction = noahAction;
                            }
                            else if (DataTypeUtil.IsEquivalent(noahAction.DataType, TympanogramLeftEarFmt500DataType))
                            {
                                leftTympanogramAction = noahAction;
                            }
                            else if (DataTypeUtil.IsEquivalent(noahAction.DataType, TympanogramRightEarFmt500DataType))
                            {
                                rightTympanogramAction = noahAction;
                            }
                            else if (DataTypeUtil.IsEquivalent(noahAction.DataType, OaeTeLeftDataType))
                            {
                                oaeTeLeftAction = noahAction;
                            }
                            else if (DataTypeUtil.IsEquivalent(noahAction.DataType, OaeTeRightDataType))
                            {
                                oaeTeRightAction = noahAction;
                            }
                            else if (DataTypeUtil.IsEquivalent(noahAction.DataType, OaeDpLeftDataType))
                            {
                                oaeDpLeftAction = noahAction;
                            }
                            else if (DataTypeUtil.IsEquivalent(noahAction.DataType, OaeDpRightDataType))
                            {
                                oaeDpRightAction = noahAction;
                            }
                            else if (DataTypeUtil.IsEquivalent(noahAction.DataType, VideoOtoscopyLeftEarDataType))
                            {
                                videoOtoscopyLeftEarAction = noahAction;
                            }
                            else if (DataTypeUtil.IsEquivalent(noahAction.DataType, VideoOtoscopyRightEarDataType))
                            {
                                videoOtoscopyRightEarAction = noahAction;
                            }
                            else if (DataTypeUtil.IsEquivalent(noahAction.DataType, ClinicalJournalFmt100DataType))
                            {
                                clinicalJournalAction = noahAction;
                            }
                            else if (DataTypeUtil.IsEquivalent(noahAction.DataType, SessionJournalFmt100DataType))
                            {
                                sessionJournalAction = noahAction;
                            }
                            else if (DataTypeUtil.IsEquivalent(noahAction.DataType, SpiritIIAudDataDataType))
                            {
                                spiritIIAudDataAction = noahAction;
                            }
                        }
                    }
                }

                // A new group gets the current time, read once, so every action created in this
                // call shares one group.
                DateTime actionGroup
                    = currentNoahActionGroup == DateTime.MinValue ? DateTime.Now : currentNoahActionGroup;

                // Each Save step either updates the action found above, adds a new one through
                // AddAction, or removes the found action when the suite session has no matching
                // data.
                SaveAudiometryTestsToNoah(suiteSession, audiometryAction, actionGroup, currentNoahActionGroup);

                SaveAudiometryClassificationTestsToNoah(suiteSession, audiometryClassificationAction, actionGroup,
                                                        currentNoahActionGroup);

                SaveTympanometryTestsToNoah(suiteSession, Ear.Right, TympanogramRightEarFmt500DataType,
                                            Properties.Resources.TympanometryRightPhrase, rightTympanogramAction,
                                            actionGroup, currentNoahActionGroup);

                SaveTympanometryTestsToNoah(suiteSession, Ear.Left, TympanogramLeftEarFmt500DataType,
                                            Properties.Resources.TympanometryLeftPhrase, leftTympanogramAction,
                                            actionGroup, currentNoahActionGroup);

                SaveOaeTeTestsToNoah(suiteSession, Ear.Right, OaeTeRightDataType,
                                     Properties.Resources.OaeTERightPhrase, oaeTeRightAction, actionGroup,
                                     currentNoahActionGroup);

                SaveOaeTeTestsToNoah(suiteSession, Ear.Left, OaeTeLeftDataType, Properties.Resources.OaeTELeftPhrase,
                                     oaeTeLeftAction, actionGroup, currentNoahActionGroup);

                SaveOaeDpTestsToNoah(suiteSession, Ear.Right, OaeDpRightDataType,
                                     Properties.Resources.OaeDPRightPhrase, oaeDpRightAction, actionGroup,
                                     currentNoahActionGroup);

                SaveOaeDpTestsToNoah(suiteSession, Ear.Left, OaeDpLeftDataType, Properties.Resources.OaeDPLeftPhrase,
                                     oaeDpLeftAction, actionGroup, currentNoahActionGroup);

                SaveOtoscopyTestsToNoah(suiteSession, Ear.Right, VideoOtoscopyRightEarDataType,
                                        Properties.Resources.OtoscopyRightPhrase, videoOtoscopyRightEarAction,
                                        actionGroup, currentNoahActionGroup);

                SaveOtoscopyTestsToNoah(suiteSession, Ear.Left, VideoOtoscopyLeftEarDataType,
                                        Properties.Resources.OtoscopyLeftPhrase, videoOtoscopyLeftEarAction,
                                        actionGroup, currentNoahActionGroup);

                SaveCommentsToNoah(suiteSession, clinicalJournalAction, actionGroup, currentNoahActionGroup, sessionJournalAction);

                SaveSpiritIIAudData(suiteSession, SpiritIIAudDataDataType,
                                    "SpiritIIAudData", spiritIIAudDataAction,
                                    actionGroup, currentNoahActionGroup);
            }
            catch (Exception ex)
            {
                // Any failure, including a private-data overflow, is logged and rethrown as a
                // plain Exception with the same message; steps that already ran keep their
                // changes.
                Logger.Error(ex);
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Writes clinical and session comments as journal actions. Text that is empty or an empty
        /// RTF document is not written, and any existing journal action is then left unchanged.
        /// </summary>
        private void SaveCommentsToNoah(ISession<Test> suiteSession, Action clinicJournalAction, DateTime actionGroup,
                                        DateTime currentNoahActionGroup, Action sessionJournalAction)
        {
            var clinicComments
                = IxtadorCoreObjectUtil.GetValue(suiteSession.FindSessionInfo<ClinicalSessionInfo>(),
                                             x => x.Comments)
                  ?? string.Empty;
            if (!string.IsNullOrEmpty(clinicComments) && !RtfUtil.IsRtfEmpty(clinicComments))
            {
                if (clinicJournalAction != null)
                {
                    // An existing journal action gets its public data replaced in place;
                    // validation is not repeated.
                    clinicJournalAction.SetPublicData(NoahEncoding.GetBytes(clinicComments));
                }
                else
                {
                    clinicJournalAction
                        = new Action
                          {
                              ActionGroup = actionGroup,
                              Description = Properties.Resources.ClinicalPhrase,
                              DataType = ClinicalJournalFmt100DataType.Copy()
                          };
                    clinicJournalAction.SetPublicData(NoahEncoding.GetBytes(clinicComments));
                    // ValidateAction skips ValidateData for journal code 256, so this call does no
                    // real checking for journals.
                    ValidateAction(clinicJournalAction, ClinicalJournalFmt100DataType.Format);
                    AddAction(currentNoahActionGroup, clinicJournalAction, moduleApi.CurrentPatient.CurrentSession.Id, suiteSession.EntityId);
                }
            }

            var sessionComments
                = IxtadorCoreObjectUtil.GetValue(suiteSession.FindSessionInfo<GeneralSessionInfo>(),
                                             x => x.Comments)
                  ?? string.Empty;
            // Empty session comments end the method here, so no session journal is created or
            // changed.
            if (string.IsNullOrEmpty(sessionComments) || RtfUtil.IsRtfEmpty(sessionComments))
            {
                return;
            }

            if (sessionJournalAction != null)
            {
                sessionJournalAction.SetPublicData(NoahEncoding.GetBytes(sessionComments));
                return;
            }

            sessionJournalAction
                = new Action
                  {
                      ActionGroup = actionGroup,
                      Description = Properties.Resources.SessionPhrase,
                      DataType = SessionJournalFmt100DataType.Copy()
                  };
            sessionJournalAction.SetPublicData(NoahEncoding.GetBytes(sessionComments));
            ValidateAction(sessionJournalAction, SessionJournalFmt100DataType.Format);
            AddAction(currentNoahActionGroup, sessionJournalAction, moduleApi.CurrentPatient.CurrentSession.Id, suiteSession.EntityId);
        }

        /// <summary>
        /// Writes audiogram metadata built from the whole suite session. It updates an existing
        /// action, adds a new one, or removes the existing action when the session holds no
        /// AudiometryClassification tests.
        /// </summary>
        private void SaveAudiometryClassificationTestsToNoah(ISession<Test> suiteSession, Action audiometryClassificationAction, DateTime actionGroup,
                                                             DateTime currentNoahActionGroup)
        {
            var allAudMetadata = suiteSession.FindTests<AudiometryClassification>();
            if (allAudMetadata.Any())
            {
                HIMSAAudiogramMetadataStandard himsaAudiogramMetadataStandard
                    = AudiogramMetadataConverter.ConvertToHimsaAudiogramMetadataStandard(suiteSession);
                if (audiometryClassificationAction != null)
                {
                    SetPublicData(audiometryClassificationAction, AudiogramMetadataConverter.GetBlob(himsaAudiogramMetadataStandard), CurrentAudiogramMetadataDataStandard);
                }
                else
                {
                    // A new metadata action goes through the Try variant, which logs and swallows
                    // a FormatException instead of failing the whole save.
                    TrySaveAudiometryClassificationTestsToNoah(out audiometryClassificationAction, actionGroup, currentNoahActionGroup, himsaAudiogramMetadataStandard, suiteSession.EntityId);
                }
            }
            else
            {
                audiometryClassificationAction?.Parent.Remove(audiometryClassificationAction.Id);
            }
        }

        /// <summary>
        /// Audiograms are stored twice: the suite tests as private XML, and a format 502 public
        /// blob built from the whole session so other modules can read it.
        /// </summary>
        private void SaveAudiometryTestsToNoah(ISession<Test> suiteSession, Action audiometryAction, DateTime actionGroup, DateTime currentNoahActionGroup)
        {
            var allAudiograms = suiteSession.FindTests<Audiometry>();
            if (allAudiograms.Any())
            {
                HIMSAAudiometricStandard himsaAudiometricStandard
                    = AudiometryDataConverter.CreateHimsaAudiometricStandard(suiteSession);
                if (audiometryAction != null)
                {
                    // Private data is set before public data; an overflow in the private store
                    // throws before the public blob is touched.
                    StoreTestsInActionsPrivateData(audiometryAction, allAudiograms);
                    SetPublicData(audiometryAction,
                                  AudiometryDataConverter.GetBlob(himsaAudiometricStandard),
                                  CurrentAudiogramDataStandard);
                }
                else
                {
                    audiometryAction
                        = new Action
                          {
                              ActionGroup = actionGroup,
                              Description = Properties.Resources.AudiometryPhrase,
                              DataType = AudiogramFmt502DataType.Copy()
                          };
                    StoreTestsInActionsPrivateData(audiometryAction, allAudiograms);
                    SetPublicData(audiometryAction,
                                  AudiometryDataConverter.GetBlob(himsaAudiometricStandard),
                                  CurrentAudiogramDataStandard);
                    // A new action is validated before it is added, so a blob that fails
                    // validation never reaches the host.
                    ValidateAction(audiometryAction, CurrentAudiogramDataStandard);

                    AddAction(currentNoahActionGroup, audiometryAction, moduleApi.CurrentPatient.CurrentSession.Id, suiteSession.EntityId);
                }
            }
            else
            {
                // With no audiograms left in the suite session, an existing audiogram action is
                // removed from its parent collection.
                audiometryAction?.Parent.Remove(audiometryAction.Id);
            }
        }

        /// <summary>
        /// DP tests for one ear are stored only as private data under that ear's OAE type, or the
        /// ear's action is removed when there are none.
        /// </summary>
        private void SaveOaeDpTestsToNoah(ISession<Test> suiteSession, Ear ear, DataType oaeDataType, string description,
                                          Action oaeDpAction, DateTime actionGroup, DateTime currentNoahActionGroup)
        {
            var tests = suiteSession.FindTests<DpTest>(x => Equals(x.Ear, ear));
            if (tests.Any())
            {
                StoreTestsOnlyAsPrivateData(suiteSession, oaeDataType, description, oaeDpAction, actionGroup, currentNoahActionGroup, tests);
            }
            else
            {
                oaeDpAction?.Parent.Remove(oaeDpAction.Id);
            }
        }

        /// <summary>
        /// The same pattern as SaveOaeDpTestsToNoah, for TE tests.
        /// </summary>
        private void SaveOaeTeTestsToNoah(ISession<Test> suiteSession, Ear ear, DataType oaeDataType, string description, Action oaeTeAction, DateTime actionGroup, DateTime currentNoahActionGroup)
        {
            var tests = suiteSession.FindTests<TeTest>(x => Equals(x.Ear, ear));
            if (tests.Any())
            {
                StoreTestsOnlyAsPrivateData(suiteSession, oaeDataType, description, oaeTeAction, actionGroup, currentNoahActionGroup, tests);
            }
            else
            {
                oaeTeAction?.Parent.Remove(oaeTeAction.Id);
            }
        }

        /// <summary>
        /// The same private-only pattern, for otoscopy tests of one ear.
        /// </summary>
        private void SaveOtoscopyTestsToNoah(ISession<Test> suiteSession, Ear ear, DataType videoOtoscopyDataType, string description, Action videoOtoscopyAction, DateTime actionGroup, DateTime currentNoahActionGroup)
        {
            var tests = suiteSession.FindTests<Otoscopy>(t => Equals(t.Ear, ear));
            if (tests.Any())
            {
                StoreTestsOnlyAsPrivateData(suiteSession, videoOtoscopyDataType, description, videoOtoscopyAction, actionGroup, currentNoahActionGroup, tests);
            }
            else
            {
                videoOtoscopyAction?.Parent.Remove(videoOtoscopyAction.Id);
            }
        }

        /// <summary>
        /// Removes the Spirit action when the session has no Spirit data. Otherwise it updates the
        /// action found in the group or creates one with the given description.
        /// </summary>
        private void SaveSpiritIIAudData(ISession<Test> suiteSession, DataType spiritIIAudDataType, string description, Action spiritIIAudDataAction, DateTime actionGroup, DateTime currentNoahActionGroup)
        {
            SpiritIIAudData spiritIIAudData = suiteSession.SpiritIIAudData;
            if (spiritIIAudData == null)
            {
                spiritIIAudDataAction?.Parent.Remove(spiritIIAudDataAction.Id);
            }
            else
            {
                if (spiritIIAudDataAction != null)
                {
                    StoreSpiritIIAudDataInActionsPrivateData(spiritIIAudDataAction, spiritIIAudData);
                }
                else
                {
                    spiritIIAudDataAction
                        = new Action
                        {
                            ActionGroup = actionGroup,
                            Description = description,
                            DataType = spiritIIAudDataType.Copy()
                        };
                    StoreSpiritIIAudDataInActionsPrivateData(spiritIIAudDataAction, spiritIIAudData);
                    ValidateAction(spiritIIAudDataAction, spiritIIAudDataType.Format);
                    AddAction(currentNoahActionGroup, spiritIIAudDataAction, moduleApi.CurrentPatient.CurrentSession.Id, suiteSession.EntityId);
                }
            }
        }

        /// <summary>
        /// Stores the serialized Spirit data as UTF-8 private data. A missing action, or an empty
        /// AudSessionValue, is logged and the method returns without storing anything.
        /// </summary>
        private void StoreSpiritIIAudDataInActionsPrivateData(Action action, SpiritIIAudData spiritIIAudDataObj)
        {
            if (action == null)
            {
                Logger.Error("Noah action is null, cannot continue");
                return;
            }
            if (spiritIIAudDataObj == null || string.IsNullOrEmpty(spiritIIAudDataObj.AudSessionValue))
            {
                Logger.Error("Null or zero tests passed, cannot continue StoreSpiritIIAudDataInActionsPrivateData");
                return;
            }

            var serializedSpiritIIAudData = spiritIIAudDataObj.GetSerializedValue();
            var bytes = NoahEncoding.GetBytes(serializedSpiritIIAudData);
            if (!bytes.Any())
            {
                Logger.Error("Zero bytes returned from NoahEncoding.GetBytes(), cannot continue StoreSpiritIIAudDataInActionsPrivateData;");
                return;
            }

            // An unknown capacity (Activate has not set it) or a payload over the limit throws
            // InternalBufferOverflowException. Example: capacity 4000 and a 4100-byte payload
            // throw; 4000 bytes fit.
            if (!privateDataCapacityInBytes.HasValue || bytes.Length > privateDataCapacityInBytes)
            {
                var capacity = privateDataCapacityInBytes.HasValue
                                   ? privateDataCapacityInBytes.Value.ToString(CultureInfo.InvariantCulture)
                                   : "'unknown'";
                Logger.Debug(string.Format("Private data space exceeded; capacity in bytes is {0} needed {1}.", capacity, bytes.Length));

                throw new InternalBufferOverflowException();
            }

            try
            {
                action.SetPrivateData(bytes);
            }
            catch (InvalidOperationException e)
            {
                Logger.Error("Not able to set private data for SpiritIIAudData class: " + e.Message);
                // Rethrown with only the message, after logging.
                throw new InvalidOperationException(e.Message);
            }
        }

        /// <summary>
        /// Shared by the OAE and otoscopy saves: it updates the found action's private data, or
        /// creates, validates and adds a new action of the given type.
        /// </summary>
        private void StoreTestsOnlyAsPrivateData(ISession<Test> suiteSession, DataType testDataType, string description, Action testAction, DateTime actionGroup, DateTime currentNoahActionGroup, IEnumerable<Test> tests)
        {
            if (testAction != null)
            {
                StoreTestsInActionsPrivateData(testAction, tests);
            }
            else
            {
                testAction
                    = new Action
                    {
                        ActionGroup = actionGroup,
                        Description = description,
                        DataType = testDataType.Copy()
                    };
                StoreTestsInActionsPrivateData(testAction, tests);
                ValidateAction(testAction, testDataType.Format);
                AddAction(currentNoahActionGroup, testAction, moduleApi.CurrentPatient.CurrentSession.Id, suiteSession.EntityId);
            }
        }

        /// <summary>
        /// Tympanograms for one ear are stored as private XML plus a format 500 public measurement
        /// built by ImpedanceDataConverter from the whole session for that ear.
        /// </summary>
        private void SaveTympanometryTestsToNoah(ISession<Test> suiteSession, Ear ear, DataType tympanogramDataType, string description, Action tympanogramAction, DateTime actionGroup, DateTime currentNoahActionGroup)
        {
            var tests = suiteSession.FindTests<Tympanometry>(x => Equals(x.Ear, ear));
            if (tests.Any())
            {
                AcousticImpedanceCompleteMeasurement format500Measurement
                    = ImpedanceDataConverter.CreateFormat500(suiteSession, ear);
                if (tympanogramAction != null)
                {
                    StoreTestsInActionsPrivateData(tympanogramAction, tests);
                    SetPublicData(tympanogramAction, ImpedanceDataConverter.GetBlob(format500Measurement), CurrentImpedanceDataStandard);
                }
                else
                {
                    tympanogramAction
                        = new Action
                          {
                              ActionGroup = actionGroup,
                              Description = description,
                              DataType = tympanogramDataType.Copy()
                          };
                    StoreTestsInActionsPrivateData(tympanogramAction, tests);
                    SetPublicData(tympanogramAction, ImpedanceDataConverter.GetBlob(format500Measurement), CurrentImpedanceDataStandard);
                    ValidateAction(tympanogramAction, tympanogramDataType.Format);

                    AddAction(currentNoahActionGroup, tympanogramAction, moduleApi.CurrentPatient.CurrentSession.Id, suiteSession.EntityId);
                }
            }
            else
            {
                tympanogramAction?.Parent.Remove(tympanogramAction.Id);
            }
        }

        /// <summary>
        /// The out parameter always receives the new action, even when it was not added because the
        /// host rejected the format.
        /// </summary>
        private void TrySaveAudiometryClassificationTestsToNoah(out Action audiometryClassificationAction, DateTime actionGroup, DateTime currentNoahActionGroup, HIMSAAudiogramMetadataStandard himsaAudiogramMetadataStandard, Guid suiteSessionEntityId)
        {
            audiometryClassificationAction
                = new Action
                {
                    ActionGroup = actionGroup,
                    Description = Properties.Resources.AudiogramMetadataPhrase,
                    DataType = AudiogramMetadataFormat500DataType.Copy()
                };
            byte[] data = AudiogramMetadataConverter.GetBlob(himsaAudiogramMetadataStandard);
            try
            {
                audiometryClassificationAction.SetPublicData(data);
                // Validation runs inside the try, so a FormatException from ValidateData also
                // lands in the warning branch and the action is not added.
                audiometryClassificationAction.ValidateData();

                AddAction(currentNoahActionGroup, audiometryClassificationAction, moduleApi.CurrentPatient.CurrentSession.Id, suiteSessionEntityId);
            }
            catch (FormatException)
            {
                var formatErrorMessage
                    = string.Format("{0} does not support saving AudiogramMetadata format {1}.", NoahClientVersion,
                                    CurrentAudiogramMetadataDataStandard);
                Logger.Warn(formatErrorMessage);
            }
        }

        /// <summary>
        /// Adds the action to the host. With no existing group it goes into the current session and
        /// gets a map row, so later saves of the same suite session find this new group. Otherwise
        /// it is added to the existing group, which keeps its row.
        /// </summary>
        private void AddAction(DateTime currentNoahActionGroup, Action noahAction, int noahSessionId, Guid suiteSessionId)
        {
            if (currentNoahActionGroup == DateTime.MinValue)
            {
                // The row uses the action's own group time. All actions created in one save share
                // that time, so the FirstOrDefault lookups return the first row added.
                moduleApi.CurrentPatient.CurrentSession.Actions.Add(noahAction);
                noahActionIdSuiteId.Add(new NoahSuiteSessionMap { ActionGroup = noahAction.ActionGroup, NoahSessionId = noahSessionId, SuiteSessionId = suiteSessionId });
            }
            else
            {
                moduleApi.CurrentPatient.AddNonCurrentAction(currentNoahActionGroup, noahAction);
            }
        }

        /// <summary>
        /// Serializes the tests with SerializableUtil into UTF-8 XML and stores it as the action's
        /// private data. Null or empty input is logged and ignored; a payload that does not fit
        /// throws.
        /// </summary>
        private void StoreTestsInActionsPrivateData(Action action, IEnumerable<Test> tests)
        {
            if (action == null)
            {
                Logger.Error("Noah action is null, cannot continue");
                return;
            }
            if (tests == null || !tests.Any())
            {
                Logger.Error("Null or zero tests passed, cannot continue StoreTestsInActionsPrivateData");
                return;
            }

            var serializedTests = SerializableUtil.Serialize(tests);
            var bytes = NoahEncoding.GetBytes(serializedTests);
            if (!bytes.Any())
            {
                Logger.Error("Zero bytes returned from NoahEncoding.GetBytes(), cannot continue StoreTestsInActionsPrivateData;");
                return;
            }

            // The same capacity rule as for Spirit data: an unknown capacity or bytes.Length over
            // the limit throws InternalBufferOverflowException.
            if (!privateDataCapacityInBytes.HasValue || bytes.Length > privateDataCapacityInBytes)
            {
                var capacity = privateDataCapacityInBytes.HasValue
                                   ? privateDataCapacityInBytes.Value.ToString(CultureInfo.InvariantCulture)
                                   : "'unknown'";
                Logger.Debug(string.Format("Private data space exceeded; capacity in bytes is {0} needed {1}.", capacity, bytes.Length));

                throw new InternalBufferOverflowException();
            }

            try
            {
                action.SetPrivateData(bytes);
            }
            catch (InvalidOperationException e)
            {
                Logger.Error("Not able to set private data: " + e.Message);
                throw new InvalidOperationException(e.Message);
            }
        }

        /// <summary>
        /// Runs the host's ValidateData on non-journal actions. On failure it logs the public data,
        /// converted to the given format, before rethrowing as a plain Exception.
        /// </summary>
        private static void ValidateAction(Action action, short convertToFormat)
        {
            try
            {
                if (action != null && action.DataType.Code != JournalDataTypeCode)
                {
                    action.ValidateData();
                }
            }
            catch (Exception ex)
            {
                // For types other than the clinical and session journals, the public data is
                // dumped for diagnosis. ASCIIEncoding turns every byte above 0x7F into '?', so the
                // log shows only the ASCII part exactly.
                if (action != null && !DataTypeUtil.IsEquivalent(action.DataType, ClinicalJournalFmt100DataType) &&
                    !DataTypeUtil.IsEquivalent(action.DataType, SessionJournalFmt100DataType))
                {
                    Action noahAction = ConvertActionToFormat(action, convertToFormat);
                    if (noahAction != null)
                    {
                        var encoder = new ASCIIEncoding();
                        var data = noahAction.GetPublicData();
                        if (data != null)
                        {
                            var failedData = encoder.GetString(data);
                            Logger.Error("Action public data failed validation: " + failedData);
                        }
                        else
                        {
                            Logger.Error("Action public data is empty");
                        }
                    }
                    else
                    {
                        Logger.Error("Unable to output public data to log");
                        Logger.Error("Action public data failed validation");
                    }
                }
                // The exception is logged and rethrown in every case, whether or not the data
                // could be dumped.
                Logger.Error(ex);
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// A null action makes this a no-op. A rejected blob gets the same logging and rethrow as
        /// ValidateAction.
        /// </summary>
        private static void SetPublicData(Action action, byte[] blob, short convertToFormat)
        {
            try
            {
                if (action == null)
                {
                    return;
                }
                action.SetPublicData(blob);
            }
            catch (Exception ex)
            {
                if (action != null && !DataTypeUtil.IsEquivalent(action.DataType, ClinicalJournalFmt100DataType) &&
                    !DataTypeUtil.IsEquivalent(action.DataType, SessionJournalFmt100DataType))
                {
                    Action noahAction = ConvertActionToFormat(action, convertToFormat);
                    if (noahAction != null)
                    {
                        var encoder = new ASCIIEncoding();
                        var data = noahAction.GetPublicData();
                        if (data != null)
                        {
                            var failedData = encoder.GetString(data);
                            Logger.Error("Action public data failed validation: " + failedData);
                        }
                        else
                        {
                            Logger.Error("Action public data is empty");
                        }
                    }
                    else
                    {
                        Logger.Error("Unable to output public data to log");
                        Logger.Error("Action public data failed validation");
                    }
                }
                Logger.Error(ex);
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Calls PostChange on a copy of the listeners taken under the lock. One listener's
        /// exception is logged at debug level and does not stop the others.
        /// </summary>
        private void OnPostCurrentPatientChange()
        {
            List<IPropertyChangeListener> listeners;
            lock (currentPatientListeners)
            {
                listeners = IxtadorCoreObjectUtil.Clone(currentPatientListeners);
            }

            foreach (var listener in listeners)
            {
                try
                {
                    listener.PostChange();
                }
                catch (Exception ex)
                {
                    Logger.Debug(ex);
                }
            }
        }

        /// <summary>
        /// Takes the string produced by the CurrentPatient getter, finds the session with the given
        /// EntityId and saves it through SaveTestsToCurrentSession. An empty string, an
        /// undeserializable patient or an unknown id does nothing.
        /// </summary>
        public void UpdateCurrentPatient(string patientState, Guid sessionGuid)
        {
            if (string.IsNullOrEmpty(patientState))
            {
                return;
            }

            Patient patient = PatientUtil.Deserialize(patientState);

            // The EntityId must match a row in noahActionIdSuiteId for existing Noah actions to be
            // updated; otherwise the save creates new actions in the current session.
            var ixtadorSession = patient?.Sessions?.FirstOrDefault(a => a.EntityId == sessionGuid);
            if (ixtadorSession == null)
            {
                return;
            }

            SaveTestsToCurrentSession(ixtadorSession);

            Logger.Info($"Patient saved: ID {patient.Identifier}");
        }

        /// <summary>
        /// Corrects tympanogram curves in place and, when anything changed and the session is
        /// editable, writes the corrected tests back into the given Noah action.
        /// </summary>
        private void UpdateDiagnosticTymps(KeyValuePair<DateTime, Session> session, Action noahAction)
        {
            if (session.Value == null)
            {
                return;
            }
            bool tympUpdated = false;
            var ixtadorSession = session.Value;

            var diagnosticTymps = ixtadorSession.FindTests<DiagnosticTympanometry>().AsEnumerable();
            foreach (DiagnosticTympanometry test in diagnosticTymps)
            {
                // Only diagnostic tests whose originating device is TympStarPro and whose baseline
                // is on are checked.
                if (((Tympanometry) test).OriginatingDevice.Equals(TympanometerTypes.TympStarPro)
                    && test.BaselineStatus.Equals(OnOff.On))
                {
                    foreach (var line in test.Lines)
                    {
                        var peak
                            = line.Peaks.FirstOrDefault(
                                                                      x => x.Admittance.Equals(AdmittanceStatus.Y));
                        var xyPairYZero = line.XyPairs.FirstOrDefault();
                        // A line is shifted when its Y-admittance peak impedance differs from
                        // PeakCompliance and its first point has Y equal to 0.
                        if (peak != null &&
                            line.PeakCompliance != null &&
                            !line.PeakCompliance.Equals(peak.Impedance) &&
                            xyPairYZero != null &&
                            xyPairYZero.Y.Equals(0)
                        )
                        {
                            // Example: peak impedance 1.2 and PeakCompliance 0.8 give +0.4, so a
                            // point at Y 0 moves to 0.4 and one at 0.8 moves to 1.2.
                            var lineAdjustment
                                = peak.Impedance - line.PeakCompliance.Value;
                            foreach (var xyPair in line.XyPairs)
                            {
                                xyPair.Y += lineAdjustment;
                            }
                            tympUpdated = true;
                        }
                    }
                }
            }

            var screeningTymps = ixtadorSession.FindTests<ScreeningTympanometry>().AsEnumerable();
            foreach (ScreeningTympanometry test in screeningTymps)
            {
                // Screening tests are checked only for the TympStar device with baseline on.
                if (((Tympanometry) test).OriginatingDevice.Equals(TympanometerTypes.TympStar)
                    && test.BaselineStatus.Equals(OnOff.On))
                {
                    foreach (var line in test.Lines)
                    {
                        // The maximum Y is taken from a copy of the points, so reading it cannot
                        // touch the stored line.
                        var xyPairsCopy = new ObservableCollection<XyPair>();

                        foreach (var xyPair in line.XyPairs.ToList())
                        {
                            var xyPairCopy = new XyPair {X = xyPair.X, Y = xyPair.Y};
                            xyPairsCopy.Add(xyPairCopy);
                        }
                        var xyPairList
                            = (xyPairsCopy != null) ? xyPairsCopy.ToList() : null;
                        if (xyPairsCopy.Count > 0)
                        {
                            double max = xyPairList[0].Y;
                            foreach (var xyPair in xyPairList)
                            {
                                if (xyPair.Y > max)
                                {
                                    max = xyPair.Y;
                                }
                            }

                            var ordinateAdjustment = line?.PeakCompliance;
                            if (ordinateAdjustment != null)
                            {
                                // The offset is the curve maximum minus PeakCompliance. Example:
                                // max 1.7 and PeakCompliance 0.7 give 1.0.
                                var testYintercept = max - ordinateAdjustment;
                                if (max > ordinateAdjustment)
                                {
                                    // Convert.ToInt16 rounds to the nearest whole number, with
                                    // halves going to even, so the test passes when ear canal
                                    // volume minus the offset lies from -0.5 to 0.5. Example:
                                    // volume 1.1 and offset 1.0 give 0.1, which rounds to 0, so
                                    // 1.1 is subtracted from every point.
                                    if (Convert.ToInt16(test.EarCanalVolumeOrC1 - testYintercept) == 0)
                                    {
                                        foreach (var xyPair in line.XyPairs)
                                        {
                                            xyPair.Y -= test.EarCanalVolumeOrC1;
                                            tympUpdated = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Writes back only when a curve changed, old actions may be edited, and the session is
            // neither locked, a compare session nor a merged session.
            if (tympUpdated && moduleApi.EditOldActionsAllowed && !ixtadorSession.IsLocked && !ixtadorSession.IsCompareSession && !ixtadorSession.IsMergedSession)
                UpdateNoahActionPrivateData(noahAction, ixtadorSession.Tests.ToList());
        }

        /// <summary>
        /// Replaces the action's private data with all the session's tests, validates it, then
        /// removes the action and adds it again to its group through AddNonCurrentAction. Any
        /// failure is logged as a warning and the write-back is dropped.
        /// </summary>
        private void UpdateNoahActionPrivateData(Action action, IReadOnlyCollection<Test> tests)
        {
            try
            {
                if (action == null || !tests.Any())
                    return;

                StoreTestsInActionsPrivateData(action, tests);
                ValidateAction(action, CurrentImpedanceDataStandard);
                // The group time is read before the action is removed from its parent, because
                // re-adding needs it.
                DateTime actionGroup = Convert.ToDateTime(action.ActionGroup);
                action.Parent.Remove(action.Id);              
                moduleApi.CurrentPatient.AddNonCurrentAction(actionGroup, action);
            }
            catch(Exception e)
            {
                Logger.Warn("Unable to save updated tests to Noah");
                Logger.Warn(e);
            }
        }

        /// <summary>
        /// Null listeners are ignored, and nothing prevents the same listener from being added
        /// twice.
        /// </summary>
        public void AddCurrentPatientListener(IPropertyChangeListener propertyChangeListener)
        {
            if (propertyChangeListener == null)
            {
                return;
            }

            lock (currentPatientListeners)
            {
                currentPatientListeners.Add(propertyChangeListener);
            }
        }

        public void RemoveCurrentPatientListener(IPropertyChangeListener propertyChangeListener)
        {
            if (propertyChangeListener == null)
            {
                return;
            }

            lock (currentPatientListeners)
            {
                currentPatientListeners.Remove(propertyChangeListener);
            }
        }

        /// <summary>
        /// Asks each listener whether the patient may change; the first refusal returns false. A
        /// listener that throws is logged and counts as agreeing. Only when every listener agrees
        /// is switchingPatient set, which makes the next PatientChange notification a switch
        /// instead of a deactivation.
        /// </summary>
        public bool CanSwitchPatient()
        {
            Logger.Debug("In CanSwitchPatient");
            List<IPropertyChangeListener> listeners;
            lock (currentPatientListeners)
            {
                listeners = IxtadorCoreObjectUtil.Clone(currentPatientListeners);
            }

            foreach (var listener in listeners)
            {
                try
                {
                    if (!listener.OkToChangePatient())
                    {
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Debug(ex);
                }
            }

            switchingPatient = true;
            return true;
        }

        /// <summary>
        /// Same consent rule as CanSwitchPatient for disconnecting, but no state is changed.
        /// </summary>
        public bool AcceptToDisconnect()
        {
            Logger.Debug("In AcceptToDisconnect");
            List<IPropertyChangeListener> listeners;
            lock (currentPatientListeners)
            {
                listeners = IxtadorCoreObjectUtil.Clone(currentPatientListeners);
            }

            foreach (var listener in listeners)
            {
                try
                {
                    if (!listener.OkToDisconnectNoah())
                    {
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Debug(ex);
                }
            }

            return true;
        }

        /// <summary>
        /// Returning null gives the remoted object an infinite lease, so it stays alive for as long
        /// as the host holds the proxy.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        /// <summary>
        /// Exposes the combined id (2097154) that marks this module's actions.
        /// </summary>
        public static int GetSuiteNoahModuleId() {
            return AlviNoModuleId;
        }

        /// <summary>
        /// Disconnects only while active. Unlike Deactivate, it raises no event and leaves the flag
        /// and the notification subscription as they are.
        /// </summary>
        public void Dispose()
        {
            if (!isActivated)
                return;
            moduleApi.Disconnect();
        }
    }
}
