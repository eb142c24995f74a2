namespace ValbeLia.IxtadorSuite.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ValbeLia.IxtadorSuite.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to About.
        /// </summary>
        public static string AboutPhrase {
            get {
                return ResourceManager.GetString("AboutPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Adjust.
        /// </summary>
        public static string AdjustPhrase {
            get {
                return ResourceManager.GetString("AdjustPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Air conduction pure tone frequencies.
        /// </summary>
        public static string AirConductionPureToneFrequenciesPhrase {
            get {
                return ResourceManager.GetString("AirConductionPureToneFrequenciesPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Air conduction pure tone frequencies.
        /// </summary>
        public static string AirConductionPureToneFrequenciesToolTip {
            get {
                return ResourceManager.GetString("AirConductionPureToneFrequenciesToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to IXTADOR Suite.
        /// </summary>
        public static string AlviNoName {
            get {
                return ResourceManager.GetString("AlviNoName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ambient.
        /// </summary>
        public static string Ambient {
            get {
                return ResourceManager.GetString("Ambient", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} is already running..
        /// </summary>
        public static string ApplicationAlreadyRunningPhrase {
            get {
                return ResourceManager.GetString("ApplicationAlreadyRunningPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Are graphs fully connected.
        /// </summary>
        public static string AreGraphsFullyConnectedPhrase {
            get {
                return ResourceManager.GetString("AreGraphsFullyConnectedPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Are graphs fully connected.
        /// </summary>
        public static string AreGraphsFullyConnectedToolTip {
            get {
                return ResourceManager.GetString("AreGraphsFullyConnectedToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Are you sure create.
        /// </summary>
        public static string AreYouSureCreatePhrase {
            get {
                return ResourceManager.GetString("AreYouSureCreatePhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Are you sure delete oae tests.
        /// </summary>
        public static string AreYouSureDeleteOaeTestsPhrase {
            get {
                return ResourceManager.GetString("AreYouSureDeleteOaeTestsPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Are you sure delete.
        /// </summary>
        public static string AreYouSureDeletePhrase {
            get {
                return ResourceManager.GetString("AreYouSureDeletePhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Are you sure you want to delete the {0} tests ({1})?.
        /// </summary>
        public static string AreYouSureDeleteTestsForProbeTonePhrase {
            get {
                return ResourceManager.GetString("AreYouSureDeleteTestsForProbeTonePhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Are you sure you want to delete the {0} tests?.
        /// </summary>
        public static string AreYouSureDeleteTestsPhrase {
            get {
                return ResourceManager.GetString("AreYouSureDeleteTestsPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Are you sure saved by another.
        /// </summary>
        public static string AreYouSureSavedByAnotherPhrase {
            get {
                return ResourceManager.GetString("AreYouSureSavedByAnotherPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} tests will be erased ({1}). Continue?.
        /// </summary>
        public static string AskBeforeEraseTestsPhrase {
            get {
                return ResourceManager.GetString("AskBeforeEraseTestsPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ask before erase tests.
        /// </summary>
        public static string AskBeforeEraseTestsTitle {
            get {
                return ResourceManager.GetString("AskBeforeEraseTestsTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mark the {0} transferred tests for deletion?.
        /// </summary>
        public static string AskBeforeMarkTestsForDeletePhrase {
            get {
                return ResourceManager.GetString("AskBeforeMarkTestsForDeletePhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ask before refreshing session.
        /// </summary>
        public static string AskBeforeRefreshingSessionPhrase {
            get {
                return ResourceManager.GetString("AskBeforeRefreshingSessionPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ask before refreshing session.
        /// </summary>
        public static string AskBeforeRefreshingSessionToolTip {
            get {
                return ResourceManager.GetString("AskBeforeRefreshingSessionToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ask before refresh value choice.
        /// </summary>
        public static string AskBeforeRefreshValueChoicePhrase {
            get {
                return ResourceManager.GetString("AskBeforeRefreshValueChoicePhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Assigning {0} test.
        /// </summary>
        public static string AssigningTestPhrase {
            get {
                return ResourceManager.GetString("AssigningTestPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Assigning {0} tests.
        /// </summary>
        public static string AssigningTestsPhrase {
            get {
                return ResourceManager.GetString("AssigningTestsPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Assign tests.
        /// </summary>
        public static string AssignTestsPhrase {
            get {
                return ResourceManager.GetString("AssignTestsPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Assign tests.
        /// </summary>
        public static string AssignTestsTitle {
            get {
                return ResourceManager.GetString("AssignTestsTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Audiogram.
        /// </summary>
        public static string AudiogramPhrase {
            get {
                return ResourceManager.GetString("AudiogramPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Audiometry.
        /// </summary>
        public static string AudiometryPhrase {
            get {
                return ResourceManager.GetString("AudiometryPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Audio star pro patient list.
        /// </summary>
        public static string AudioStarProPatientListPhrase {
            get {
                return ResourceManager.GetString("AudioStarProPatientListPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Available video capture devices.
        /// </summary>
        public static string AvailableVideoCaptureDevicesTooltip {
            get {
                return ResourceManager.GetString("AvailableVideoCaptureDevicesTooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Baseline.
        /// </summary>
        public static string BaselinePhrase {
            get {
                return ResourceManager.GetString("BaselinePhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Baseline.
        /// </summary>
        public static string BaselineToolTip {
            get {
                return ResourceManager.GetString("BaselineToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Batch transfer import was rejected error.
        /// </summary>
        public static string BatchTransferImportWasRejectedError {
            get {
                return ResourceManager.GetString("BatchTransferImportWasRejectedError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Batch transfer message.
        /// </summary>
        public static string BatchTransferMessageTitle {
            get {
                return ResourceManager.GetString("BatchTransferMessageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Batch transfer no data found.
        /// </summary>
        public static string BatchTransferNoDataFound {
            get {
                return ResourceManager.GetString("BatchTransferNoDataFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Batch transfer option.
        /// </summary>
        public static string BatchTransferOptionPhrase {
            get {
                return ResourceManager.GetString("BatchTransferOptionPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Batch transfer.
        /// </summary>
        public static string BatchTransferToolTip {
            get {
                return ResourceManager.GetString("BatchTransferToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Birth date label.
        /// </summary>
        public static string BirthDateLabelPhrase {
            get {
                return ResourceManager.GetString("BirthDateLabelPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Bluetooth.
        /// </summary>
        public static string BluetoothPhrase {
            get {
                return ResourceManager.GetString("BluetoothPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Bone conduction pure tone frequencies.
        /// </summary>
        public static string BoneConductionPureToneFrequenciesPhrase {
            get {
                return ResourceManager.GetString("BoneConductionPureToneFrequenciesPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Bone conduction pure tone frequencies.
        /// </summary>
        public static string BoneConductionPureToneFrequenciesToolTip {
            get {
                return ResourceManager.GetString("BoneConductionPureToneFrequenciesToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Bone conductor.
        /// </summary>
        public static string BoneConductorPhrase {
            get {
                return ResourceManager.GetString("BoneConductorPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Bone conductor.
        /// </summary>
        public static string BoneConductorToolTip {
            get {
                return ResourceManager.GetString("BoneConductorToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Bottom edge.
        /// </summary>
        public static string BottomEdgePhrase {
            get {
                return ResourceManager.GetString("BottomEdgePhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Brinodor 9 port name.
        /// </summary>
        public static string Brinodor9PortNameToolTip {
            get {
                return ResourceManager.GetString("Brinodor9PortNameToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Brinodor 9 serial number.
        /// </summary>
        public static string Brinodor9SerialNumberToolTip {
            get {
                return ResourceManager.GetString("Brinodor9SerialNumberToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Browse.
        /// </summary>
        public static string BrowsePhrase {
            get {
                return ResourceManager.GetString("BrowsePhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Camera 1.
        /// </summary>
        public static string Camera1Phrase {
            get {
                return ResourceManager.GetString("Camera1Phrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Camera 2.
        /// </summary>
        public static string Camera2Phrase {
            get {
                return ResourceManager.GetString("Camera2Phrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Camera.
        /// </summary>
        public static string CameraPhrase {
            get {
                return ResourceManager.GetString("CameraPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Canal 1.
        /// </summary>
        public static string Canal1Phrase {
            get {
                return ResourceManager.GetString("Canal1Phrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Canal 2.
        /// </summary>
        public static string Canal2Phrase {
            get {
                return ResourceManager.GetString("Canal2Phrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cancel.
        /// </summary>
        public static string CancelPhrase {
            get {
                return ResourceManager.GetString("CancelPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Captured images: {0} of {1}.
        /// </summary>
        public static string CapturedImagesPhrase {
            get {
                return ResourceManager.GetString("CapturedImagesPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Capture.
        /// </summary>
        public static string CapturePhrase {
            get {
                return ResourceManager.GetString("CapturePhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Clear device.
        /// </summary>
        public static string ClearDevice {
            get {
                return ResourceManager.GetString("ClearDevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Clear device.
        /// </summary>
        public static string ClearDevicePhrase {
            get {
                return ResourceManager.GetString("ClearDevicePhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Clear.
        /// </summary>
        public static string ClearPhrase {
            get {
                return ResourceManager.GetString("ClearPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Combined audiogram.
        /// </summary>
        public static string CombinedAudiogramPhrase {
            get {
                return ResourceManager.GetString("CombinedAudiogramPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Combined tympanograms.
        /// </summary>
        public static string CombinedTympanogramsPhrase {
            get {
                return ResourceManager.GetString("CombinedTympanogramsPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Communication error.
        /// </summary>
        public static string CommunicationError {
            get {
                return ResourceManager.GetString("CommunicationError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Communication error: {0}.
        /// </summary>
        public static string CommunicationErrorFormat {
            get {
                return ResourceManager.GetString("CommunicationErrorFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Complete current action.
        /// </summary>
        public static string CompleteCurrentActionPhrase {
            get {
                return ResourceManager.GetString("CompleteCurrentActionPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Complete current action.
        /// </summary>
        public static string CompleteCurrentActionTitle {
            get {
                return ResourceManager.GetString("CompleteCurrentActionTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Configuration.
        /// </summary>
        public static string ConfigurationPhrase {
            get {
                return ResourceManager.GetString("ConfigurationPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Confirm close window.
        /// </summary>
        public static string ConfirmCloseWindowPhrase {
            get {
                return ResourceManager.GetString("ConfirmCloseWindowPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Corti patient list.
        /// </summary>
        public static string CortiPatientListPhrase {
            get {
                return ResourceManager.GetString("CortiPatientListPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Test record version {0} is not supported..
        /// </summary>
        public static string CortiTestRecordVersionNotSupportedPhrase {
            get {
                return ResourceManager.GetString("CortiTestRecordVersionNotSupportedPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Create patient list.
        /// </summary>
        public static string CreatePatientListPhrase {
            get {
                return ResourceManager.GetString("CreatePatientListPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Database restore warning.
        /// </summary>
        public static string DatabaseRestoreWarningPhrase {
            get {
                return ResourceManager.GetString("DatabaseRestoreWarningPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Data format error.
        /// </summary>
        public static string DataFormatError {
            get {
                return ResourceManager.GetString("DataFormatError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Db.
        /// </summary>
        public static string DbPhrase {
            get {
                return ResourceManager.GetString("DbPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The network on {0} is not available.{1}Check the network connection of {2}..
        /// </summary>
        public static string DeadNetworkEncounteredPhrase {
            get {
                return ResourceManager.GetString("DeadNetworkEncounteredPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Decibel.
        /// </summary>
        public static string DecibelPhrase {
            get {
                return ResourceManager.GetString("DecibelPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Default.
        /// </summary>
        public static string DefaultPhrase {
            get {
                return ResourceManager.GetString("DefaultPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Default tympanogram view.
        /// </summary>
        public static string DefaultTympanogramViewToolTip {
            get {
                return ResourceManager.GetString("DefaultTympanogramViewToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Default view.
        /// </summary>
        public static string DefaultViewPhrase {
            get {
                return ResourceManager.GetString("DefaultViewPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Default view.
        /// </summary>
        public static string DefaultViewToolTip {
            get {
                return ResourceManager.GetString("DefaultViewToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Delete batch test.
        /// </summary>
        public static string DeleteBatchTestPhrase {
            get {
                return ResourceManager.GetString("DeleteBatchTestPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Delete.
        /// </summary>
        public static string DeletePhrase {
            get {
                return ResourceManager.GetString("DeletePhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Delete tests message box.
        /// </summary>
        public static string DeleteTestsMessageBoxTitle {
            get {
                return ResourceManager.GetString("DeleteTestsMessageBoxTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unassigned snapshots will be deleted: {0}.
        /// </summary>
        public static string DeletingUnassignedSnapshotsPhrase {
            get {
                return ResourceManager.GetString("DeletingUnassignedSnapshotsPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Device connection restart.
        /// </summary>
        public static string DeviceConnectionRestartPhrase {
            get {
                return ResourceManager.GetString("DeviceConnectionRestartPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Device connection.
        /// </summary>
        public static string DeviceConnectionToolTip {
            get {
                return ResourceManager.GetString("DeviceConnectionToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Device not supported error.
        /// </summary>
        public static string DeviceNotSupportedErrorPhrase {
            get {
                return ResourceManager.GetString("DeviceNotSupportedErrorPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Devices.
        /// </summary>
        public static string DevicesPhrase {
            get {
                return ResourceManager.GetString("DevicesPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Display normative curves configuration.
        /// </summary>
        public static string DisplayNormativeCurvesConfiguration {
            get {
                return ResourceManager.GetString("DisplayNormativeCurvesConfiguration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Display normative curves.
        /// </summary>
        public static string DisplayNormativeCurvesToolTip {
            get {
                return ResourceManager.GetString("DisplayNormativeCurvesToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Do you want to make new session.
        /// </summary>
        public static string DoYouWantToMakeNewSessionPhrase {
            get {
                return ResourceManager.GetString("DoYouWantToMakeNewSessionPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Do you want to save the new patient.
        /// </summary>
        public static string DoYouWantToSaveTheNewPatient {
            get {
                return ResourceManager.GetString("DoYouWantToSaveTheNewPatient", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Dual tympanograms.
        /// </summary>
        public static string DualTympanogramsPhrase {
            get {
                return ResourceManager.GetString("DualTympanogramsPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Dual view.
        /// </summary>
        public static string DualViewPhrase {
            get {
                return ResourceManager.GetString("DualViewPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Duplicate database patient ID phrase 1.
        /// </summary>
        public static string DuplicateDatabasePatientIDPhrase1 {
            get {
                return ResourceManager.GetString("DuplicateDatabasePatientIDPhrase1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Duplicate database patient ID phrase 2.
        /// </summary>
        public static string DuplicateDatabasePatientIDPhrase2 {
            get {
                return ResourceManager.GetString("DuplicateDatabasePatientIDPhrase2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Duplicate database patient ID.
        /// </summary>
        public static string DuplicateDatabasePatientIDTitle {
            get {
                return ResourceManager.GetString("DuplicateDatabasePatientIDTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Edit patient.
        /// </summary>
        public static string EditPatientPhrase {
            get {
                return ResourceManager.GetString("EditPatientPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Edit test.
        /// </summary>
        public static string EditTestPhrase {
            get {
                return ResourceManager.GetString("EditTestPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Email.
        /// </summary>
        public static string EmailMessagePhrase {
            get {
                return ResourceManager.GetString("EmailMessagePhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error saving patient list.
        /// </summary>
        public static string ErrorSavingPatientList {
            get {
                return ResourceManager.GetString("ErrorSavingPatientList", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ETF intact.
        /// </summary>
        public static string ETFIntactPhrase {
            get {
                return ResourceManager.GetString("ETFIntactPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ETF perforated.
        /// </summary>
        public static string ETFPerforatedPhrase {
            get {
                return ResourceManager.GetString("ETFPerforatedPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Expand image.
        /// </summary>
        public static string ExpandImagePhrase {
            get {
                return ResourceManager.GetString("ExpandImagePhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Export formats.
        /// </summary>
        public static string ExportFormatsPhrase {
            get {
                return ResourceManager.GetString("ExportFormatsPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to delete patient {0}..
        /// </summary>
        public static string FailedToDeletePatient {
            get {
                return ResourceManager.GetString("FailedToDeletePatient", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to load patient {0}..
        /// </summary>
        public static string FailedToLoadPatient {
            get {
                return ResourceManager.GetString("FailedToLoadPatient", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to save assigned tests to patient.
        /// </summary>
        public static string FailedToSaveAssignedTestsToPatientPhrase {
            get {
                return ResourceManager.GetString("FailedToSaveAssignedTestsToPatientPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to save patient {0}..
        /// </summary>
        public static string FailedToSavePatient {
            get {
                return ResourceManager.GetString("FailedToSavePatient", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Field configuration.
        /// </summary>
        public static string FieldConfigurationPhrase {
            get {
                return ResourceManager.GetString("FieldConfigurationPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A field label holds at most {0} characters..
        /// </summary>
        public static string FieldLabelMaxLabelLengthToolTip {
            get {
                return ResourceManager.GetString("FieldLabelMaxLabelLengthToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to File contains multiple sessions.
        /// </summary>
        public static string FileContainsMultipleSessionsPhrase {
            get {
                return ResourceManager.GetString("FileContainsMultipleSessionsPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fine resolution.
        /// </summary>
        public static string FineResolutionPhrase {
            get {
                return ResourceManager.GetString("FineResolutionPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to First name.
        /// </summary>
        public static string FirstNamePhrase {
            get {
                return ResourceManager.GetString("FirstNamePhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Flex data location error.
        /// </summary>
        public static string FlexDataLocationErrorPhrase {
            get {
                return ResourceManager.GetString("FlexDataLocationErrorPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Flex.
        /// </summary>
        public static string FlexPhrase {
            get {
                return ResourceManager.GetString("FlexPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Full frequency.
        /// </summary>
        public static string FullFrequency {
            get {
                return ResourceManager.GetString("FullFrequency", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fully connected.
        /// </summary>
        public static string FullyConnectedPhrase {
            get {
                return ResourceManager.GetString("FullyConnectedPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to General.
        /// </summary>
        public static string GeneralPhrase {
            get {
                return ResourceManager.GetString("GeneralPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Graph orientation left right.
        /// </summary>
        public static string GraphOrientationLeftRight {
            get {
                return ResourceManager.GetString("GraphOrientationLeftRight", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Graph orientation.
        /// </summary>
        public static string GraphOrientationPhrase {
            get {
                return ResourceManager.GetString("GraphOrientationPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Graph orientation right left.
        /// </summary>
        public static string GraphOrientationRightLeft {
            get {
                return ResourceManager.GetString("GraphOrientationRightLeft", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Has data.
        /// </summary>
        public static string HasDataPhrase {
            get {
                return ResourceManager.GetString("HasDataPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Has no data.
        /// </summary>
        public static string HasNoDataPhrase {
            get {
                return ResourceManager.GetString("HasNoDataPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hearing loss overlay options.
        /// </summary>
        public static string HearingLossOverlayOptionsPhrase {
            get {
                return ResourceManager.GetString("HearingLossOverlayOptionsPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hearing loss.
        /// </summary>
        public static string HearingLossPhrase {
            get {
                return ResourceManager.GetString("HearingLossPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hearing loss.
        /// </summary>
        public static string HearingLossToolTipPhrase {
            get {
                return ResourceManager.GetString("HearingLossToolTipPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Help label.
        /// </summary>
        public static string HelpLabel {
            get {
                return ResourceManager.GetString("HelpLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hertz.
        /// </summary>
        public static string HertzPhrase {
            get {
                return ResourceManager.GetString("HertzPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to High frequency.
        /// </summary>
        public static string HighFrequency {
            get {
                return ResourceManager.GetString("HighFrequency", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to High frequency audiogram.
        /// </summary>
        public static string HighFrequencyAudiogram {
            get {
                return ResourceManager.GetString("HighFrequencyAudiogram", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hz.
        /// </summary>
        public static string HzPhrase {
            get {
                return ResourceManager.GetString("HzPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Identifier 1.
        /// </summary>
        public static string Identifier1Phrase {
            get {
                return ResourceManager.GetString("Identifier1Phrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Identifier 2.
        /// </summary>
        public static string Identifier2Phrase {
            get {
                return ResourceManager.GetString("Identifier2Phrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Images.
        /// </summary>
        public static string ImagesPhrase {
            get {
                return ResourceManager.GetString("ImagesPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Images.
        /// </summary>
        public static string ImagesToolTipPhrase {
            get {
                return ResourceManager.GetString("ImagesToolTipPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Immittance.
        /// </summary>
        public static string ImmittancePhrase {
            get {
                return ResourceManager.GetString("ImmittancePhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Immittance.
        /// </summary>
        public static string ImmittanceToolTip {
            get {
                return ResourceManager.GetString("ImmittanceToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Import.
        /// </summary>
        public static string Import {
            get {
                return ResourceManager.GetString("Import", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Import formats.
        /// </summary>
        public static string ImportFormatsPhrase {
            get {
                return ResourceManager.GetString("ImportFormatsPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Incompatible session compare symbol set.
        /// </summary>
        public static string IncompatibleSessionCompareSymbolSet {
            get {
                return ResourceManager.GetString("IncompatibleSessionCompareSymbolSet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Information.
        /// </summary>
        public static string InformationPhrase {
            get {
                return ResourceManager.GetString("InformationPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Instrument busy.
        /// </summary>
        public static string InstrumentBusyPhrase {
            get {
                return ResourceManager.GetString("InstrumentBusyPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Instrument patient: {0} {1}.
        /// </summary>
        public static string InstrumentPatientInfoPhrase {
            get {
                return ResourceManager.GetString("InstrumentPatientInfoPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Instrument SN.
        /// </summary>
        public static string InstrumentSNPhrase {
            get {
                return ResourceManager.GetString("InstrumentSNPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ixtador 61 name.
        /// </summary>
        public static string Ixtador61NamePhrase {
            get {
                return ResourceManager.GetString("Ixtador61NamePhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ixtador 61 serial number.
        /// </summary>
        public static string Ixtador61SerialNumberPhrase {
            get {
                return ResourceManager.GetString("Ixtador61SerialNumberPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ixtador 61 serial number.
        /// </summary>
        public static string Ixtador61SerialNumberToolTip {
            get {
                return ResourceManager.GetString("Ixtador61SerialNumberToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ixtador 61 value choice.
        /// </summary>
        public static string Ixtador61ValueChoicePhrase {
            get {
                return ResourceManager.GetString("Ixtador61ValueChoicePhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ixtador amtas flex.
        /// </summary>
        public static string IxtadorAmtasFlex {
            get {
                return ResourceManager.GetString("IxtadorAmtasFlex", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to IXTADOR Suite.
        /// </summary>
        public static string IXTADORSuiteName {
            get {
                return ResourceManager.GetString("IXTADORSuiteName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to IXTADOR Suite.
        /// </summary>
        public static string IXTADORSuiteTitleLocal {
            get {
                return ResourceManager.GetString("IXTADORSuiteTitleLocal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to IXTADOR Suite - Noah.
        /// </summary>
        public static string IXTADORSuiteTitleNoah {
            get {
                return ResourceManager.GetString("IXTADORSuiteTitleNoah", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to IXTADOR Suite - OtoAccess.
        /// </summary>
        public static string IXTADORSuiteTitleOtoAccess {
            get {
                return ResourceManager.GetString("IXTADORSuiteTitleOtoAccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ixtador wireless service.
        /// </summary>
        public static string IxtadorWirelessServicePhrase {
            get {
                return ResourceManager.GetString("IxtadorWirelessServicePhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Language restart.
        /// </summary>
        public static string LanguageRestartPhrase {
            get {
                return ResourceManager.GetString("LanguageRestartPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Last name.
        /// </summary>
        public static string LastNamePhrase {
            get {
                return ResourceManager.GetString("LastNamePhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Load test.
        /// </summary>
        public static string LoadTestPhrase {
            get {
                return ResourceManager.GetString("LoadTestPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Local.
        /// </summary>
        public static string LocalPhrase {
            get {
                return ResourceManager.GetString("LocalPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Lock session.
        /// </summary>
        public static string LockSessionPhrase {
            get {
                return ResourceManager.GetString("LockSessionPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Low frequency.
        /// </summary>
        public static string LowFrequency {
            get {
                return ResourceManager.GetString("LowFrequency", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Manage session information lists.
        /// </summary>
        public static string ManageSessionInformationListsPhrase {
            get {
                return ResourceManager.GetString("ManageSessionInformationListsPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Manage templates.
        /// </summary>
        public static string ManageTemplatesPhrase {
            get {
                return ResourceManager.GetString("ManageTemplatesPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mark the {0} transferred sessions for deletion?.
        /// </summary>
        public static string MarkForDeletionConfirmationMessage {
            get {
                return ResourceManager.GetString("MarkForDeletionConfirmationMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Masking displays both.
        /// </summary>
        public static string MaskingDisplaysBoth {
            get {
                return ResourceManager.GetString("MaskingDisplaysBoth", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Masking msg.
        /// </summary>
        public static string MaskingMsg {
            get {
                return ResourceManager.GetString("MaskingMsg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Masking msg.
        /// </summary>
        public static string MaskingMsgToolTip {
            get {
                return ResourceManager.GetString("MaskingMsgToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Masking replaces unmasked.
        /// </summary>
        public static string MaskingReplacesUnmasked {
            get {
                return ResourceManager.GetString("MaskingReplacesUnmasked", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Maximum.
        /// </summary>
        public static string Maximum {
            get {
                return ResourceManager.GetString("Maximum", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mild upper bound.
        /// </summary>
        public static string MildUpperBoundPhrase {
            get {
                return ResourceManager.GetString("MildUpperBoundPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mild upper bound.
        /// </summary>
        public static string MildUpperBoundToolTipPhrase {
            get {
                return ResourceManager.GetString("MildUpperBoundToolTipPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Missing default template.
        /// </summary>
        public static string MissingDefaultTemplateMessage {
            get {
                return ResourceManager.GetString("MissingDefaultTemplateMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Missing default template.
        /// </summary>
        public static string MissingDefaultTemplateTitle {
            get {
                return ResourceManager.GetString("MissingDefaultTemplateTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Moderately severe upper bound.
        /// </summary>
        public static string ModeratelySevereUpperBoundPhrase {
            get {
                return ResourceManager.GetString("ModeratelySevereUpperBoundPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Moderately severe upper bound.
        /// </summary>
        public static string ModeratelySevereUpperBoundToolTipPhrase {
            get {
                return ResourceManager.GetString("ModeratelySevereUpperBoundToolTipPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Moderate upper bound.
        /// </summary>
        public static string ModerateUpperBoundPhrase {
            get {
                return ResourceManager.GetString("ModerateUpperBoundPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Moderate upper bound.
        /// </summary>
        public static string ModerateUpperBoundToolTipPhrase {
            get {
                return ResourceManager.GetString("ModerateUpperBoundToolTipPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Multi hz delta.
        /// </summary>
        public static string MultiHzDeltaPhrase {
            get {
                return ResourceManager.GetString("MultiHzDeltaPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Multi hz.
        /// </summary>
        public static string MultiHzPhrase {
            get {
                return ResourceManager.GetString("MultiHzPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Multi hz resonance.
        /// </summary>
        public static string MultiHzResonancePhrase {
            get {
                return ResourceManager.GetString("MultiHzResonancePhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Multi hz saved tympanometry 1.
        /// </summary>
        public static string MultiHzSavedTympanometry1Phrase {
            get {
                return ResourceManager.GetString("MultiHzSavedTympanometry1Phrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Multi hz saved tympanometry 2.
        /// </summary>
        public static string MultiHzSavedTympanometry2Phrase {
            get {
                return ResourceManager.GetString("MultiHzSavedTympanometry2Phrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Multi hz saved tympanometry 3.
        /// </summary>
        public static string MultiHzSavedTympanometry3Phrase {
            get {
                return ResourceManager.GetString("MultiHzSavedTympanometry3Phrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Multi hz tab 1.
        /// </summary>
        public static string MultiHzTab1Phrase {
            get {
                return ResourceManager.GetString("MultiHzTab1Phrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Multi hz tab 2.
        /// </summary>
        public static string MultiHzTab2Phrase {
            get {
                return ResourceManager.GetString("MultiHzTab2Phrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Multi hz tab 3.
        /// </summary>
        public static string MultiHzTab3Phrase {
            get {
                return ResourceManager.GetString("MultiHzTab3Phrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to R: {0} L: {1}.
        /// </summary>
        public static string MultiHzTabWithDataPhrase {
            get {
                return ResourceManager.GetString("MultiHzTabWithDataPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0}.
        /// </summary>
        public static string MultiHzTabWithOneEarDataPhrase {
            get {
                return ResourceManager.GetString("MultiHzTabWithOneEarDataPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0}.
        /// </summary>
        public static string MultiHzTabWithOneEarWithHzDataPhrase {
            get {
                return ResourceManager.GetString("MultiHzTabWithOneEarWithHzDataPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Multi hz tympanogram view name.
        /// </summary>
        public static string MultiHzTympanogramViewNamePhrase {
            get {
                return ResourceManager.GetString("MultiHzTympanogramViewNamePhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Multi hz tympanometry standard.
        /// </summary>
        public static string MultiHzTympanometryStandardPhrase {
            get {
                return ResourceManager.GetString("MultiHzTympanometryStandardPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name.
        /// </summary>
        public static string NamePhrase {
            get {
                return ResourceManager.GetString("NamePhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Name.
        /// </summary>
        public static string NameToolTip {
            get {
                return ResourceManager.GetString("NameToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New.
        /// </summary>
        public static string NewPhrase {
            get {
                return ResourceManager.GetString("NewPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New test.
        /// </summary>
        public static string NewTestPhrase {
            get {
                return ResourceManager.GetString("NewTestPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Next.
        /// </summary>
        public static string NextPhrase {
            get {
                return ResourceManager.GetString("NextPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No allegro test found.
        /// </summary>
        public static string NoAllegroTestFoundPhrase {
            get {
                return ResourceManager.GetString("NoAllegroTestFoundPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No ask before refresh value choice.
        /// </summary>
        public static string NoAskBeforeRefreshValueChoicePhrase {
            get {
                return ResourceManager.GetString("NoAskBeforeRefreshValueChoicePhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Noise monitoring.
        /// </summary>
        public static string NoiseMonitoringPhrase {
            get {
                return ResourceManager.GetString("NoiseMonitoringPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No.
        /// </summary>
        public static string NoPhrase {
            get {
                return ResourceManager.GetString("NoPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Normal upper bound.
        /// </summary>
        public static string NormalUpperBoundPhrase {
            get {
                return ResourceManager.GetString("NormalUpperBoundPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Normal upper bound.
        /// </summary>
        public static string NormalUpperBoundToolTipPhrase {
            get {
                return ResourceManager.GetString("NormalUpperBoundToolTipPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No test assignments were saved for patient {0} {1}..
        /// </summary>
        public static string NoTestAssignmentsSavedPhrase {
            get {
                return ResourceManager.GetString("NoTestAssignmentsSavedPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No tests found.
        /// </summary>
        public static string NoTestsFoundPhrase {
            get {
                return ResourceManager.GetString("NoTestsFoundPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Not fully connected.
        /// </summary>
        public static string NotFullyConnectedPhrase {
            get {
                return ResourceManager.GetString("NotFullyConnectedPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No wireless device found.
        /// </summary>
        public static string NoWirelessDeviceFound {
            get {
                return ResourceManager.GetString("NoWirelessDeviceFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Oae device communication warning.
        /// </summary>
        public static string OaeDeviceCommunicationWarningMessage {
            get {
                return ResourceManager.GetString("OaeDeviceCommunicationWarningMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to OAE.
        /// </summary>
        public static string OAEPhrase {
            get {
                return ResourceManager.GetString("OAEPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to OAE {0}.
        /// </summary>
        public static string OAEViewNamePhrase {
            get {
                return ResourceManager.GetString("OAEViewNamePhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to OK.
        /// </summary>
        public static string Ok {
            get {
                return ResourceManager.GetString("Ok", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Other 1.
        /// </summary>
        public static string Other1Phrase {
            get {
                return ResourceManager.GetString("Other1Phrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Other 2.
        /// </summary>
        public static string Other2Phrase {
            get {
                return ResourceManager.GetString("Other2Phrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Otoscope.
        /// </summary>
        public static string OtoscopePhrase {
            get {
                return ResourceManager.GetString("OtoscopePhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Otoscopy.
        /// </summary>
        public static string OtoscopyPhrase {
            get {
                return ResourceManager.GetString("OtoscopyPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Otoscopy test.
        /// </summary>
        public static string OtoscopyTestPhrase {
            get {
                return ResourceManager.GetString("OtoscopyTestPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Outer ear 1.
        /// </summary>
        public static string OuterEar1Phrase {
            get {
                return ResourceManager.GetString("OuterEar1Phrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Outer ear 2.
        /// </summary>
        public static string OuterEar2Phrase {
            get {
                return ResourceManager.GetString("OuterEar2Phrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Overlay options.
        /// </summary>
        public static string OverlayOptionsPhrase {
            get {
                return ResourceManager.GetString("OverlayOptionsPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Overwrite current session are you sure.
        /// </summary>
        public static string OverwriteCurrentSessionAreYouSurePhrase {
            get {
                return ResourceManager.GetString("OverwriteCurrentSessionAreYouSurePhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Paper size.
        /// </summary>
        public static string PaperSizePhrase {
            get {
                return ResourceManager.GetString("PaperSizePhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Paper size.
        /// </summary>
        public static string PaperSizeToolTip {
            get {
                return ResourceManager.GetString("PaperSizeToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The path {0} is not in a legal form..
        /// </summary>
        public static string PathIsNotLegalFormPhrase {
            get {
                return ResourceManager.GetString("PathIsNotLegalFormPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Patient id.
        /// </summary>
        public static string PatientIdPhrase {
            get {
                return ResourceManager.GetString("PatientIdPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Patient ids dont match.
        /// </summary>
        public static string PatientIdsDontMatch {
            get {
                return ResourceManager.GetString("PatientIdsDontMatch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Patient ids.
        /// </summary>
        public static string PatientIdsTitle {
            get {
                return ResourceManager.GetString("PatientIdsTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Patient information.
        /// </summary>
        public static string PatientInformationPhrase {
            get {
                return ResourceManager.GetString("PatientInformationPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Patient list.
        /// </summary>
        public static string PatientListPhrase {
            get {
                return ResourceManager.GetString("PatientListPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Patient list saved.
        /// </summary>
        public static string PatientListSavedPhrase {
            get {
                return ResourceManager.GetString("PatientListSavedPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Patient new test cancel.
        /// </summary>
        public static string PatientNewTestCancelPhrase {
            get {
                return ResourceManager.GetString("PatientNewTestCancelPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Patient new test current.
        /// </summary>
        public static string PatientNewTestCurrentPhrase {
            get {
                return ResourceManager.GetString("PatientNewTestCurrentPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Patient new test instrument.
        /// </summary>
        public static string PatientNewTestInstrumentPhrase {
            get {
                return ResourceManager.GetString("PatientNewTestInstrumentPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Patient new test lookup.
        /// </summary>
        public static string PatientNewTestLookupPhrase {
            get {
                return ResourceManager.GetString("PatientNewTestLookupPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Patient selection.
        /// </summary>
        public static string PatientSelectionPhrase {
            get {
                return ResourceManager.GetString("PatientSelectionPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Patulous ETF {0}.
        /// </summary>
        public static string PatulousETFDescriptionPhrase {
            get {
                return ResourceManager.GetString("PatulousETFDescriptionPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Patulous ETF.
        /// </summary>
        public static string PatulousETFPhrase {
            get {
                return ResourceManager.GetString("PatulousETFPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pello patient list.
        /// </summary>
        public static string PelloPatientListPhrase {
            get {
                return ResourceManager.GetString("PelloPatientListPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Phoneme overlay.
        /// </summary>
        public static string PhonemeOverlayPhrase {
            get {
                return ResourceManager.GetString("PhonemeOverlayPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Phonemes.
        /// </summary>
        public static string PhonemesPhrase {
            get {
                return ResourceManager.GetString("PhonemesPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Phonemes.
        /// </summary>
        public static string PhonemesToolTipPhrase {
            get {
                return ResourceManager.GetString("PhonemesToolTipPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Port name.
        /// </summary>
        public static string PortNamePhrase {
            get {
                return ResourceManager.GetString("PortNamePhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Predefined comments editor.
        /// </summary>
        public static string PredefinedCommentsEditorPhrase {
            get {
                return ResourceManager.GetString("PredefinedCommentsEditorPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Previous.
        /// </summary>
        public static string PreviousPhrase {
            get {
                return ResourceManager.GetString("PreviousPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Primary ear.
        /// </summary>
        public static string PrimaryEarToolTip {
            get {
                return ResourceManager.GetString("PrimaryEarToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Profound upper bound.
        /// </summary>
        public static string ProfoundUpperBoundPhrase {
            get {
                return ResourceManager.GetString("ProfoundUpperBoundPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Profound upper bound.
        /// </summary>
        public static string ProfoundUpperBoundToolTipPhrase {
            get {
                return ResourceManager.GetString("ProfoundUpperBoundToolTipPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Protocol.
        /// </summary>
        public static string ProtocolPhrase {
            get {
                return ResourceManager.GetString("ProtocolPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Recreate patient question.
        /// </summary>
        public static string RecreatePatientQuestion {
            get {
                return ResourceManager.GetString("RecreatePatientQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reflex ARLT {0}.
        /// </summary>
        public static string ReflexARLTDescriptionPhrase {
            get {
                return ResourceManager.GetString("ReflexARLTDescriptionPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reflex ARLT.
        /// </summary>
        public static string ReflexARLTPhrase {
            get {
                return ResourceManager.GetString("ReflexARLTPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reflex decay {0}.
        /// </summary>
        public static string ReflexDecayDescriptionPhrase {
            get {
                return ResourceManager.GetString("ReflexDecayDescriptionPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reflex decay.
        /// </summary>
        public static string ReflexDecayPhrase {
            get {
                return ResourceManager.GetString("ReflexDecayPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reflex growth {0}.
        /// </summary>
        public static string ReflexGrowthDescriptionPhrase {
            get {
                return ResourceManager.GetString("ReflexGrowthDescriptionPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reflex.
        /// </summary>
        public static string ReflexPhrase {
            get {
                return ResourceManager.GetString("ReflexPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reflex polarity options.
        /// </summary>
        public static string ReflexPolarityOptionsPhrase {
            get {
                return ResourceManager.GetString("ReflexPolarityOptionsPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reflex row heading.
        /// </summary>
        public static string ReflexRowHeadingPhrase {
            get {
                return ResourceManager.GetString("ReflexRowHeadingPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reflex threshold {0}.
        /// </summary>
        public static string ReflexThresholdDescriptionPhrase {
            get {
                return ResourceManager.GetString("ReflexThresholdDescriptionPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reflex threshold.
        /// </summary>
        public static string ReflexThresholdPhrase {
            get {
                return ResourceManager.GetString("ReflexThresholdPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reflex threshold row heading.
        /// </summary>
        public static string ReflexThresholdRowHeadingPhrase {
            get {
                return ResourceManager.GetString("ReflexThresholdRowHeadingPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Refresh.
        /// </summary>
        public static string RefreshPhrase {
            get {
                return ResourceManager.GetString("RefreshPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Report file details.
        /// </summary>
        public static string ReportFileDetailsPhrase {
            get {
                return ResourceManager.GetString("ReportFileDetailsPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Report file format.
        /// </summary>
        public static string ReportFileFormatPhrase {
            get {
                return ResourceManager.GetString("ReportFileFormatPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Report file format.
        /// </summary>
        public static string ReportFileFormatToolTip {
            get {
                return ResourceManager.GetString("ReportFileFormatToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Report file name delimiter.
        /// </summary>
        public static string ReportFileNameDelimiterPhrase {
            get {
                return ResourceManager.GetString("ReportFileNameDelimiterPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Report file name delimiter.
        /// </summary>
        public static string ReportFileNameDelimiterToolTip {
            get {
                return ResourceManager.GetString("ReportFileNameDelimiterToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Report location.
        /// </summary>
        public static string ReportLocationPhrase {
            get {
                return ResourceManager.GetString("ReportLocationPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Report location.
        /// </summary>
        public static string ReportLocationToolTip {
            get {
                return ResourceManager.GetString("ReportLocationToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Report printed.
        /// </summary>
        public static string ReportPrintedPhrase {
            get {
                return ResourceManager.GetString("ReportPrintedPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Report saving.
        /// </summary>
        public static string ReportSavingPhrase {
            get {
                return ResourceManager.GetString("ReportSavingPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Repository saved.
        /// </summary>
        public static string RepositorySavedPhrase {
            get {
                return ResourceManager.GetString("RepositorySavedPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} completed..
        /// </summary>
        public static string RequestCompletedPhrase {
            get {
                return ResourceManager.GetString("RequestCompletedPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Require confirmation to erase tests.
        /// </summary>
        public static string RequireConfirmationToEraseTestsPhrase {
            get {
                return ResourceManager.GetString("RequireConfirmationToEraseTestsPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reset.
        /// </summary>
        public static string ResetPhrase {
            get {
                return ResourceManager.GetString("ResetPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to These display names are used more than once: {0}.
        /// </summary>
        public static string SameDisplayNameExistMessage {
            get {
                return ResourceManager.GetString("SameDisplayNameExistMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save batch tests.
        /// </summary>
        public static string SaveBatchTestsPhrase {
            get {
                return ResourceManager.GetString("SaveBatchTestsPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save.
        /// </summary>
        public static string SavePhrase {
            get {
                return ResourceManager.GetString("SavePhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save session.
        /// </summary>
        public static string SaveSessionPhrase {
            get {
                return ResourceManager.GetString("SaveSessionPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Screening.
        /// </summary>
        public static string Screening {
            get {
                return ResourceManager.GetString("Screening", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Searching.
        /// </summary>
        public static string SearchingPhase {
            get {
                return ResourceManager.GetString("SearchingPhase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The selected device {0} is not available.{1}Check that the {2} is on.{3}Check that the {4} runs and is paired with {5}.{6}Check {7} of {8}..
        /// </summary>
        public static string SelectedWirelessDeviceNotAvailable {
            get {
                return ResourceManager.GetString("SelectedWirelessDeviceNotAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select language.
        /// </summary>
        public static string SelectLanguagePhrase {
            get {
                return ResourceManager.GetString("SelectLanguagePhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select language.
        /// </summary>
        public static string SelectLanguageToolTip {
            get {
                return ResourceManager.GetString("SelectLanguageToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select overlay instructions.
        /// </summary>
        public static string SelectOverlayInstructionsPhrase {
            get {
                return ResourceManager.GetString("SelectOverlayInstructionsPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select overlay.
        /// </summary>
        public static string SelectOverlayPhrase {
            get {
                return ResourceManager.GetString("SelectOverlayPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select patient.
        /// </summary>
        public static string SelectPatientPhrase {
            get {
                return ResourceManager.GetString("SelectPatientPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select session.
        /// </summary>
        public static string SelectSessionPhrase {
            get {
                return ResourceManager.GetString("SelectSessionPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Serial number.
        /// </summary>
        public static string SerialNumberPhrase {
            get {
                return ResourceManager.GetString("SerialNumberPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Session draft saved.
        /// </summary>
        public static string SessionDraftSavedPhrase {
            get {
                return ResourceManager.GetString("SessionDraftSavedPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Session locked and saved.
        /// </summary>
        public static string SessionLockedAndSavedPhrase {
            get {
                return ResourceManager.GetString("SessionLockedAndSavedPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Severe upper bound.
        /// </summary>
        public static string SevereUpperBoundPhrase {
            get {
                return ResourceManager.GetString("SevereUpperBoundPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Severe upper bound.
        /// </summary>
        public static string SevereUpperBoundToolTipPhrase {
            get {
                return ResourceManager.GetString("SevereUpperBoundToolTipPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The file {0} was rejected..
        /// </summary>
        public static string SingleFileImportWasRejectedError {
            get {
                return ResourceManager.GetString("SingleFileImportWasRejectedError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Single file transfer error.
        /// </summary>
        public static string SingleFileTransferErrorTitle {
            get {
                return ResourceManager.GetString("SingleFileTransferErrorTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Single file transfer message.
        /// </summary>
        public static string SingleFileTransferMessageTitle {
            get {
                return ResourceManager.GetString("SingleFileTransferMessageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Slight upper bound.
        /// </summary>
        public static string SlightUpperBoundPhrase {
            get {
                return ResourceManager.GetString("SlightUpperBoundPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Slight upper bound.
        /// </summary>
        public static string SlightUpperBoundToolTipPhrase {
            get {
                return ResourceManager.GetString("SlightUpperBoundToolTipPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Speech audiogram.
        /// </summary>
        public static string SpeechAudiogram {
            get {
                return ResourceManager.GetString("SpeechAudiogram", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Speech audiogram.
        /// </summary>
        public static string SpeechAudiogramPhrase {
            get {
                return ResourceManager.GetString("SpeechAudiogramPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Speech banana overlay options.
        /// </summary>
        public static string SpeechBananaOverlayOptionsPhrase {
            get {
                return ResourceManager.GetString("SpeechBananaOverlayOptionsPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Speech banana.
        /// </summary>
        public static string SpeechBananaPhrase {
            get {
                return ResourceManager.GetString("SpeechBananaPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Speech banana.
        /// </summary>
        public static string SpeechBananaToolTipPhrase {
            get {
                return ResourceManager.GetString("SpeechBananaToolTipPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Speech edit.
        /// </summary>
        public static string SpeechEditPhrase {
            get {
                return ResourceManager.GetString("SpeechEditPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Speech.
        /// </summary>
        public static string SpeechPhrase {
            get {
                return ResourceManager.GetString("SpeechPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Speech tables.
        /// </summary>
        public static string SpeechTables {
            get {
                return ResourceManager.GetString("SpeechTables", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Standard audiogram.
        /// </summary>
        public static string StandardAudiogram {
            get {
                return ResourceManager.GetString("StandardAudiogram", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Suite patient: {0} {1}.
        /// </summary>
        public static string SuitePatientInfoPhrase {
            get {
                return ResourceManager.GetString("SuitePatientInfoPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Swap.
        /// </summary>
        public static string SwapPhrase {
            get {
                return ResourceManager.GetString("SwapPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Table header.
        /// </summary>
        public static string TableHeaderPhrase {
            get {
                return ResourceManager.GetString("TableHeaderPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Templates.
        /// </summary>
        public static string TemplatesPhrase {
            get {
                return ResourceManager.GetString("TemplatesPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Test date.
        /// </summary>
        public static string TestDatePhrase {
            get {
                return ResourceManager.GetString("TestDatePhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Threshold seek row heading.
        /// </summary>
        public static string ThresholdSeekRowHeadingPhrase {
            get {
                return ResourceManager.GetString("ThresholdSeekRowHeadingPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Top edge.
        /// </summary>
        public static string TopEdgePhrase {
            get {
                return ResourceManager.GetString("TopEdgePhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Transfer error.
        /// </summary>
        public static string TransferErrorTitle {
            get {
                return ResourceManager.GetString("TransferErrorTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Transfer patients.
        /// </summary>
        public static string TransferPatients {
            get {
                return ResourceManager.GetString("TransferPatients", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Transfer patients.
        /// </summary>
        public static string TransferPatientsPhrase {
            get {
                return ResourceManager.GetString("TransferPatientsPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Transfer tests.
        /// </summary>
        public static string TransferTestsTitle {
            get {
                return ResourceManager.GetString("TransferTestsTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tympanogram.
        /// </summary>
        public static string TympanogramPhrase {
            get {
                return ResourceManager.GetString("TympanogramPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tympanogram {0}.
        /// </summary>
        public static string TympanogramViewNamePhrase {
            get {
                return ResourceManager.GetString("TympanogramViewNamePhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tympanometry.
        /// </summary>
        public static string TympanometryPhrase {
            get {
                return ResourceManager.GetString("TympanometryPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tympanometry screening.
        /// </summary>
        public static string TympanometryScreeningPhrase {
            get {
                return ResourceManager.GetString("TympanometryScreeningPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tymp dot.
        /// </summary>
        public static string TympDotPhrase {
            get {
                return ResourceManager.GetString("TympDotPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ETF intact {0}.
        /// </summary>
        public static string TympEtfIntactPhrase {
            get {
                return ResourceManager.GetString("TympEtfIntactPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tymp etf perf.
        /// </summary>
        public static string TympEtfPerfPhrase {
            get {
                return ResourceManager.GetString("TympEtfPerfPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tympanometry screening {0}.
        /// </summary>
        public static string TympScreeningDescriptionPhrase {
            get {
                return ResourceManager.GetString("TympScreeningDescriptionPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tymp star classic data not match warning.
        /// </summary>
        public static string TympStarClassicDataNotMatchWarningPhrase {
            get {
                return ResourceManager.GetString("TympStarClassicDataNotMatchWarningPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &lt;?xml version="1.0" encoding="utf-8"?&gt;.
        /// </summary>
        public static string TympStarPro_10 {
            get {
                return ResourceManager.GetString("TympStarPro_10", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &lt;?xml version="1.0" encoding="utf-8"?&gt;.
        /// </summary>
        public static string TympStarPro_11 {
            get {
                return ResourceManager.GetString("TympStarPro_11", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &lt;?xml version="1.0" encoding="utf-8"?&gt;.
        /// </summary>
        public static string TympStarPro_121 {
            get {
                return ResourceManager.GetString("TympStarPro_121", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &lt;?xml version="1.0" encoding="utf-8"?&gt;.
        /// </summary>
        public static string TympStarPro_20 {
            get {
                return ResourceManager.GetString("TympStarPro_20", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &lt;?xml version="1.0" encoding="utf-8"?&gt;.
        /// </summary>
        public static string TympStarPro_20_WbNormData {
            get {
                return ResourceManager.GetString("TympStarPro_20_WbNormData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tymp star pro patient list.
        /// </summary>
        public static string TympStarProPatientListPhrase {
            get {
                return ResourceManager.GetString("TympStarProPatientListPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tympstar serial number.
        /// </summary>
        public static string TympstarSerialNumberPhrase {
            get {
                return ResourceManager.GetString("TympstarSerialNumberPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tympstar serial number.
        /// </summary>
        public static string TympstarSerialNumberToolTip {
            get {
                return ResourceManager.GetString("TympstarSerialNumberToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unassign.
        /// </summary>
        public static string UnassignPhrase {
            get {
                return ResourceManager.GetString("UnassignPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unknown device error.
        /// </summary>
        public static string UnknownDeviceErrorPhrase {
            get {
                return ResourceManager.GetString("UnknownDeviceErrorPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unnamed.
        /// </summary>
        public static string UnnamedPhrase {
            get {
                return ResourceManager.GetString("UnnamedPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unrecognized instrument file.
        /// </summary>
        public static string UnrecognizedInstrumentFilePhrase {
            get {
                return ResourceManager.GetString("UnrecognizedInstrumentFilePhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Use bone symbol connection.
        /// </summary>
        public static string UseBoneSymbolConnection {
            get {
                return ResourceManager.GetString("UseBoneSymbolConnection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Use bone symbol connection.
        /// </summary>
        public static string UseBoneSymbolConnectionToolTip {
            get {
                return ResourceManager.GetString("UseBoneSymbolConnectionToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Version.
        /// </summary>
        public static string VersionPhrase {
            get {
                return ResourceManager.GetString("VersionPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Video otoscope.
        /// </summary>
        public static string VideoOtoscopePhrase {
            get {
                return ResourceManager.GetString("VideoOtoscopePhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to View print report file format.
        /// </summary>
        public static string ViewPrintReportFileFormatPhrase {
            get {
                return ResourceManager.GetString("ViewPrintReportFileFormatPhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to View print report file format.
        /// </summary>
        public static string ViewPrintReportFileFormatToolTip {
            get {
                return ResourceManager.GetString("ViewPrintReportFileFormatToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to WB tympanometry upper case.
        /// </summary>
        public static string WBTympanometryUpperCasePhrase {
            get {
                return ResourceManager.GetString("WBTympanometryUpperCasePhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Wide band tympanogram view name.
        /// </summary>
        public static string WideBandTympanogramViewNamePhrase {
            get {
                return ResourceManager.GetString("WideBandTympanogramViewNamePhrase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Wireless.
        /// </summary>
        public static string Wireless {
            get {
                return ResourceManager.GetString("Wireless", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Wireless connection not supported.
        /// </summary>
        public static string WirelessConnectionNotSupported {
            get {
                return ResourceManager.GetString("WirelessConnectionNotSupported", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Yes.
        /// </summary>
        public static string YesPhrase {
            get {
                return ResourceManager.GetString("YesPhrase", resourceCulture);
            }
        }
    }
}
