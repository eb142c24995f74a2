/*
 * Loads a zip export holding one XML document and lets the user merge its templates, predefined
 * comments, physicians, examiners, locations, reliabilities and facility into local storage. The
 * browse command drives loading: ImportBrowseExecuted stores the chosen path, ClearValues empties
 * the previous load, ValidateImportFile checks the archive, and LoadDetailsFromImport fills the
 * exported* lists, the template counters and the FileContains* flags. GetDocumentFromZip extracts
 * the single entry to a temporary folder, reads it as an XDocument and deletes the extracted file;
 * validation and loading each call it separately. The import command is enabled only while at
 * least one list or the facility count is non-empty, and it runs MergeTasks to push each non-empty
 * category into its store. CompletionStatus becomes true after a successful merge and false on
 * cancel.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;
using Ionic.Zip;
using ValbeLia.IxtadorCore;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Repositories;
using ValbeLia.IxtadorCore.Services;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Configuration.Suite;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Gui.Framework;
using ValbeLia.IxtadorSuiteCore.Repositories;
using ValbeLia.IxtadorCore.Xml;
using Ixtador.Wpf.Services;
using ValbeLia.IxtadorCoreReporting.Data;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Model;

namespace ValbeLia.IxtadorSuiteCore.ExportImport
{
    /// <summary>
    /// View model for the import dialog; the command bindings and bindable properties are set up in
    /// the constructor further down, and the fields are spread over several regions.
    /// </summary>
    public class TemplateImportViewModel : ViewModel
    {
        #region Instance Fields
        /// <summary>
        /// Result of the last MergeTasks run, written inside the synchronous task and read back by
        /// ImportExecuted right after it.
        /// </summary>
        private bool totalMerged;
        private readonly IGeneralConfiguration generalConfiguration;
        private readonly ITemplateManager templateManager;
        private ObservableCollection<TemplateInfo> templateInfoList = new ObservableCollection<TemplateInfo>();
        /// <summary>
        /// Counters written only by ExtractTemplates. A template whose conversion throws is counted
        /// in neither the failed nor the loaded counter, so loaded plus failed can be less than
        /// exported.
        /// </summary>
        private int totalExportedTemplateCount;
        private int totalFailedTemplateCount;
        private int totalLoadedTemplateCount;
        /// <summary>
        /// Name lists rebuilt by ExtractTemplates; only failedTemplateNameList is read, to build
        /// the warning text in LoadDetailsFromImport.
        /// </summary>
        private List<string> exportedTemplateNameList = new List<string> { };
        private List<string> failedTemplateNameList = new List<string> { };
        private List<string> successTemplateNameList = new List<string> { };
        private List<ExportedTemplate> exportedTemplates = new List<ExportedTemplate>();
        private List<PredefinedComment> exportedComments = new List<PredefinedComment>();
        private List<Physician> exportedPhysicians = new List<Physician>();
        private List<Examiner> exportedExaminers = new List<Examiner>();
        private List<Location> exportedLocations = new List<Location>();
        private List<Reliability> exportedReliabilities = new List<Reliability>();
        /// <summary>
        /// ExtractFacility always returns a Facility object, so exportedFacilityCount (0 or 1) is
        /// what marks whether the file actually held a facility.
        /// </summary>
        private Facility exportedFacility;
        private int exportedFacilityCount;
        private IFileNameDialogService openFileDialogService;

        /// <summary>
        /// Merges each non-empty category in a fixed order: templates, comments, physicians,
        /// examiners, locations, reliabilities, facility. Returns false on the first exception;
        /// categories merged before it stay merged, because nothing here undoes them.
        /// </summary>
        public bool MergeTasks()
        {
            try
            {
                // Reset so the text holds one "imported" phrase per category merged in this run
                // only.
                currentWhisperText = "";
                if (exportedTemplates.Count > 0)
                {
                    MergeTemplates();
                    // Remembers the folder of the imported file so the next dialog can start
                    // there; each merge block repeats this step.
                    lastImportPath = Path.GetDirectoryName(openFileDialogService.FileName);
                    this.currentWhisperText += ValbeLia.IxtadorSuiteCore.Properties.Resources.TemplatesImportedPhrase + Environment.NewLine;
                }

                if (exportedComments.Count > 0)
                {
                    MergeComments();
                    lastImportPath = Path.GetDirectoryName(openFileDialogService.FileName);
                    this.currentWhisperText += ValbeLia.IxtadorSuiteCore.Properties.Resources.PredefinedCommentsImportedPhrase + Environment.NewLine;
                }

                if (exportedPhysicians.Count > 0)
                {
                    MergePhysicians();
                    lastImportPath = Path.GetDirectoryName(openFileDialogService.FileName);
                    this.currentWhisperText += ValbeLia.IxtadorSuiteCore.Properties.Resources.PhysiciansImportedPhrase + Environment.NewLine;
                }

                if (exportedExaminers.Count > 0)
                {
                    MergeExaminers();
                    lastImportPath = Path.GetDirectoryName(openFileDialogService.FileName);
                    this.currentWhisperText += ValbeLia.IxtadorSuiteCore.Properties.Resources.ExaminersImportedPhrase + Environment.NewLine;
                }

                if (exportedLocations.Count > 0)
                {
                    MergeLocations();
                    lastImportPath = Path.GetDirectoryName(openFileDialogService.FileName);
                    this.currentWhisperText += ValbeLia.IxtadorSuiteCore.Properties.Resources.LocationsImportedPhrase + Environment.NewLine;
                }

                if (exportedReliabilities.Count > 0)
                {
                    MergeReliabilities();
                    lastImportPath = Path.GetDirectoryName(openFileDialogService.FileName);
                    this.currentWhisperText += ValbeLia.IxtadorSuiteCore.Properties.Resources.ReliabilitiesImportedPhrase + Environment.NewLine;
                }

                // The facility is gated on the count rather than on a list, because
                // exportedFacility is never null once a file has been loaded.
                if (exportedFacilityCount > 0)
                {
                    MergeFacility();
                    lastImportPath = Path.GetDirectoryName(openFileDialogService.FileName);
                    this.currentWhisperText += ValbeLia.IxtadorSuiteCore.Properties.Resources.FacilityImportedPhrase + Environment.NewLine;
                }


            }
            catch (Exception e)
            {
                // Only the message is logged; the false result makes ImportExecuted show a generic
                // warning and leave CompletionStatus unchanged.
                Logger.Error("Failed Merge at: " + e.Message);
                return false;
            }




            // Reached only when every applicable merge returned without throwing, including the
            // case where nothing was merged.
            return true;
        }
        #endregion Instance Fields

        #region Default Constructor

        /// <summary>
        /// Handler for ImportCommand; ImportCanExecute keeps it disabled until a loaded file
        /// contributed at least one item.
        /// </summary>
        private void ImportExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            WhisperUtil.ShowWorkWhisper(ValbeLia.IxtadorSuiteCore.Properties.Resources.ImportingPhrase + "  " + ValbeLia.IxtadorSuiteCore.Properties.Resources.PleaseWaitPhrase, 2.5, 2);
            // RunSynchronously executes the task on the calling thread, so MergeTasks has finished
            // and totalMerged is set before the next line runs.
            Task work = new Task(() => { totalMerged = MergeTasks(); });
            work.RunSynchronously();

            // The work whisper is closed before the outcome is reported, on both the failure and
            // the success paths.
            WhisperUtil.CloseWorkWhisper();
            if (!totalMerged)
            {
                MessageBoxUtil.ShowWarning(ValbeLia.IxtadorSuiteCore.Properties.Resources.UnexpectedErrorPhrase ?? "");
                return;
            }
            WhisperUtil.ShowWhisper(ValbeLia.IxtadorSuiteCore.Properties.Resources.CompletePhrase, 2.5, 2);
            // Setting the status to true marks a successful import; on failure the method returns
            // earlier and leaves the status unchanged.
            completionStatusProperty.Value = true;
        }

        private void ImportCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Example: a file with two physicians and nothing else gives a physician count of 2,
            // so the command is enabled even though no templates were loaded.
            e.CanExecute = exportedTemplates.Count > 0 ||
                           exportedComments.Count > 0 ||
                           exportedPhysicians.Count > 0 ||
                           exportedExaminers.Count > 0 ||
                           exportedLocations.Count > 0 ||
                           exportedReliabilities.Count > 0 ||
                           exportedFacilityCount > 0;
        }

        private void CancelExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Cancel reports false; it does not clear the loaded lists or dispose the loaded
            // templates.
            completionStatusProperty.Value = false;
        }


        public void ImportBrowseCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Browsing is possible only when the constructor obtained a dialog service.
            e.CanExecute = (openFileDialogService != null);
        }

        private void ImportBrowseExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (openFileDialogService != null)
            {
                if (openFileDialogService.ShowDialog())
                {
                    // The path is stored first because ValidateImportFile, GetDocumentFromZip and
                    // the later steps all read importFilePathProperty rather than taking a
                    // parameter.
                    importFilePathProperty.Value = openFileDialogService.FileName;
                    lastImportPath = System.IO.Path.GetDirectoryName(importFilePathProperty.Value);
                    // Clearing comes before validation, so a rejected file still discards the data
                    // loaded from the previous file and disables the import command.
                    ClearValues();
                    // Throws FrameworkException when the file is not a zip or does not hold
                    // exactly one .xml entry; nothing in this handler catches it, so loading is
                    // skipped. The root checks inside it only log.
                    ValidateImportFile();

                    // Runs even when ValidateImportFile only logged a root problem; in that case
                    // ExtractTemplates throws if the ExportedData root is missing or has no
                    // children.
                    LoadDetailsFromImport();
                }
            }
        }

        #region ClearValues

        /// <summary>
        /// Resets every list, counter and FileContains* flag to the empty state that
        /// ImportCanExecute treats as "nothing to import".
        /// </summary>
        private void ClearValues()
        {
            // Templates are disposed before the list is cleared, because once the list is cleared
            // nothing here still holds a reference to them.
            exportedTemplates.ForEach(t => t.Template.Dispose());
            exportedTemplates.Clear();
            exportedComments.Clear();
            exportedPhysicians.Clear();
            exportedExaminers.Clear();
            exportedLocations.Clear();
            exportedReliabilities.Clear();
            // The facility object itself is kept; resetting the count is enough to exclude it from
            // merging and from ImportCanExecute.
            exportedFacilityCount = 0;
            this.fileContainsFacilityProperty.Value = false;
            templateInfoList.Clear();
            this.fileContainsCommentsProperty.Value = false;
            this.fileContainsLocationsProperty.Value = false;
            this.fileContainsPhysiciansProperty.Value = false;
            this.fileContainsExaminersProperty.Value = false;
            this.fileContainsReliabilitiesProperty.Value = false;
        }

        #endregion ClearValues

        #region File Validation

        /// <summary>
        /// Two checks throw (not a zip; not exactly one .xml entry). The checks on the XML root
        /// only log and return, so they do not stop the caller.
        /// </summary>
        private void ValidateImportFile()
        {
            // Checked before ZipFile.Read so that a non-zip file gets the localized error rather
            // than a library exception.
            if (!ZipFile.IsZipFile(importFilePathProperty.Value))
            {
                throw new FrameworkException(ValbeLia.IxtadorSuiteCore.Properties.Resources.InvalidZipFile);
            }
            var zip = ZipFile.Read(importFilePathProperty.Value);

            // Example: an archive with template.xml and readme.txt has Count 2 and is rejected, as
            // is a single entry named data.json.
            if (zip.Count != 1 || Path.GetExtension(zip.First().FileName) != ".xml")
            {
                throw new FrameworkException(ValbeLia.IxtadorSuiteCore.Properties.Resources.InvalidTemplateExportZipFile);
            }

            // The entry is extracted and parsed here and again in LoadDetailsFromImport, since the
            // document is not kept between the two calls.
            var doc = GetDocumentFromZip();
            var root = doc.Root;

            // ReSharper disable PossibleNullReferenceException
            if (root == null)
            {
                // ValidateImportFile returns void, so these root problems appear only in the log
                // and not as an exception.
                Logger.Error(importFilePathProperty.Value + " is missing a root element");
                return;
            }

            // The root must be exactly ExportedData, the same name every Extract method looks up.
            if (root.Name != "ExportedData")
            {
                Logger.Error($@"Root name '{doc.Root?.Name}' is not the required root name 'ExportedData'");
                return;
            }

            if (!root.HasElements)
            {
                Logger.Error(@"Root has no elements");
                return;
            }
            // At least one known section must be present; an ExportedData root holding only
            // unrecognized children is logged and returned from.
            if (!root.Elements().Any(x => x.Name == "ExportedTemplates" ||
                                          x.Name == "ExportedPhysicians" ||
                                          x.Name == "ExportedExaminers" ||
                                          x.Name == "ExportedReliabilities" ||
                                          x.Name == "ExportedLocations" ||
                                          x.Name == "ExportedFacilities" ||
                                          x.Name == "ExportedPredefinedComments"))
            {
                Logger.Error(@"Root does not contain any elements of type 'ExportedTemplates', '{ConfigurationDataXmlMonikers.ElementExportedPhysicians}', '{ConfigurationDataXmlMonikers.ElementExportedExaminers}', '{ConfigurationDataXmlMonikers.ElementExportedLocations}', '{ConfigurationDataXmlMonikers.ElementExportedReliabilities}', '{ConfigurationDataXmlMonikers.ElementExportedFacility}', +or '{PredefinedCommentXmlMonikers.ElementExportedPredefinedComments}'");
                return;
            }
            // ReSharper restore PossibleNullReferenceException
        }

        #endregion File Validation

        #region Retrieve info from zip

        /// <summary>
        /// Extracts the single zip entry into a new temporary folder and parses it through
        /// FilesystemTemplateRepository.ReadDocumentFromFile, then deletes the extracted file.
        /// </summary>
        private XDocument GetDocumentFromZip()
        {
            //Validation performed already
            var zip = ZipFile.Read(importFilePathProperty.Value);

            // The folder name is the current time as an OLE Automation date, so calls at different
            // moments use different folders.
            var filePath = Path.Combine(Path.GetTempPath(), DateTime.Now.ToOADate().ToString());

            // A trailing separator is added so that the prefix check below cannot match a sibling
            // folder whose name merely starts with the same text.
            var baseDirectory = Path.GetFullPath(filePath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // The entry name is resolved to a full path first, so ".." segments in it are
            // collapsed before the comparison.
            var file = Path.GetFullPath(Path.Combine(filePath, zip.First().FileName));
            // An entry whose resolved path falls outside the temporary folder, e.g. "../x.xml", is
            // rejected before anything is written to disk.
            if (!file.StartsWith(baseDirectory, StringComparison.OrdinalIgnoreCase))
            {
                throw new FrameworkException(ValbeLia.IxtadorSuiteCore.Properties.Resources.InvalidTemplateExportZipFile);
            }

            // Extract writes the entry under filePath using its stored name, which is why the
            // check above uses that same combination.
            zip.First().Extract(filePath);

            // The repository is built only to use its document reader, with the same text factory
            // the comment repository uses when merging.
            var repository = new FilesystemTemplateRepository(templateManager.ReportingConfiguration.TemplateRepositoryDirectoryPath, templateManager.ReportingConfiguration.LockedTemplateRepositoryPath, textFactory, templateManager.ReportObjectFactory);

            var returnDoc = repository.ReadDocumentFromFile(file);

            // Only the extracted file is removed once it has been parsed; the timestamped folder
            // created for it stays in the temp path.
            File.Delete(file);

            return returnDoc;
        }

        /// <summary>
        /// Fills every exported* list and flag from the document. Templates are loaded first and
        /// reported in a message box; the other categories follow, each of which throws on a
        /// conversion error.
        /// </summary>
        private void LoadDetailsFromImport()
        {
            var doc = GetDocumentFromZip();
            // Replaces the list that ClearValues emptied; ExtractTemplates also resets the three
            // counters and the name lists used below.
            exportedTemplates = ExtractTemplates(doc);

           
            // Example: 4 exported, 4 loaded, 0 failed shows the success box; 4 exported, 3 loaded
            // and 0 failed (one threw during conversion) shows no box at all.
            if (totalFailedTemplateCount == 0 && totalLoadedTemplateCount == totalExportedTemplateCount)
            {
                MessageBoxUtil.ShowInformation(String.Format(ValbeLia.IxtadorSuiteCore.Properties.Resources.LoadTemplatesSuccess1Phrase, totalLoadedTemplateCount, totalExportedTemplateCount), null, ValbeLia.IxtadorSuiteCore.Properties.Resources.LoadTemplatesStatusPhrase);
            }

            // failed template list string
            string failedTemplateNameString = "";
            if (totalFailedTemplateCount > 0)
            {

                // Joins the failed names with ", ". Example: ["A","B","C"] gives "A, B, C". An
                // empty or null name already at the front is replaced by the next name instead of
                // leaving a leading comma.
                for (int i = 0; i < (failedTemplateNameList.Count); i++)
                {
                    if (i == 0)
                    {
                        failedTemplateNameString = (failedTemplateNameList[0]);

                    }
                    else if (i == (failedTemplateNameList.Count - 1))
                    {
                        if (String.IsNullOrEmpty(failedTemplateNameString))
                        {
                            failedTemplateNameString = failedTemplateNameList[i];
                        }
                        else
                        {
                            failedTemplateNameString = failedTemplateNameString + ", " + failedTemplateNameList[i];
                        }
                    }
                    else if (String.IsNullOrEmpty(failedTemplateNameString))
                    {
                        failedTemplateNameString = failedTemplateNameList[i];
                    }
                    else
                    {
                        failedTemplateNameString = failedTemplateNameString + ", " + failedTemplateNameList[i];
                    }
                }
            }

            // Partial failure, e.g. 5 exported, 3 loaded, 2 failed: the warning shows the loaded
            // and exported counts, the failed count and the joined names, and the same text is
            // logged.
            if (totalFailedTemplateCount > 0 && totalLoadedTemplateCount > 0)
            {
                MessageBoxUtil.ShowWarning(String.Format(ValbeLia.IxtadorSuiteCore.Properties.Resources.LoadTemplatesStatus1Phrase, totalLoadedTemplateCount, totalExportedTemplateCount, totalFailedTemplateCount, failedTemplateNameString), null, ValbeLia.IxtadorSuiteCore.Properties.Resources.LoadTemplatesStatusPhrase);

                Logger.Error(String.Format(ValbeLia.IxtadorSuiteCore.Properties.Resources.LoadTemplatesStatus1Phrase, totalLoadedTemplateCount, totalExportedTemplateCount, totalFailedTemplateCount, failedTemplateNameString));
            }

            // Total failure, e.g. 3 exported and all 3 lacking a Template element: here the loaded
            // count is 0, so only this warning appears and not the partial one above.
            if (totalFailedTemplateCount > 0 && totalFailedTemplateCount == totalExportedTemplateCount)
            {
                MessageBoxUtil.ShowWarning(String.Format(ValbeLia.IxtadorSuiteCore.Properties.Resources.LoadTemplatesStatus2Phrase, totalFailedTemplateCount, totalExportedTemplateCount, failedTemplateNameString), null, ValbeLia.IxtadorSuiteCore.Properties.Resources.LoadTemplatesStatusPhrase);

                Logger.Error(String.Format(ValbeLia.IxtadorSuiteCore.Properties.Resources.LoadTemplatesStatus2Phrase, totalFailedTemplateCount, totalExportedTemplateCount, failedTemplateNameString));
            }

            

            // Only successfully loaded templates appear in the bound list; failed ones are
            // reported only through the message boxes.
            foreach (var t in exportedTemplates)
            {
                templateInfoList.Add(t.TemplateInfo);
            }

            // Unlike templates, any conversion error in the extractions below is rethrown. This
            // aborts the rest of the load and leaves the remaining lists and flags empty, as
            // ClearValues left them.
            exportedComments = ExtractComments(doc);
            // Each flag is set immediately after its list, so if a later extraction throws, the
            // categories already read keep both their list and their flag.
            fileContainsCommentsProperty.Value = exportedComments.Count > 0;

            exportedPhysicians = ExtractPhysicians(doc);
            fileContainsPhysiciansProperty.Value = exportedPhysicians.Count > 0;

            exportedExaminers = ExtractExaminers(doc);
            fileContainsExaminersProperty.Value = exportedExaminers.Count > 0;

            exportedReliabilities = ExtractReliabilities(doc);
            fileContainsReliabilitiesProperty.Value = exportedReliabilities.Count > 0;

            exportedLocations = ExtractLocations(doc);
            fileContainsLocationsProperty.Value = exportedLocations.Count > 0;

            // Assigned even when the file has no facility, in which case a default Facility is
            // stored and the count of 0 keeps it out of merging.
            exportedFacility = ExtractFacility(doc);
            // The flag follows the count set inside ExtractFacility, not the returned object.
            fileContainsFacilityProperty.Value = exportedFacilityCount > 0;
        }



        //_______________________________ Templates _____________________________
        private List<ExportedTemplate> ExtractTemplates(XDocument doc)
        {
            // Reads ExportedData/ExportedTemplates/ExportedTemplate elements and returns the
            // templates that converted. Each element is handled on its own: a failure is logged
            // and the loop moves on to the next element.
            var returnList = new List<ExportedTemplate>();
            // An empty root throws, while a missing or empty ExportedTemplates section returns an
            // empty list without touching the counters.
            var rootElement = doc.Element("ExportedData");
            if (rootElement == null || !rootElement.HasElements)
            {
                throw new FrameworkException("Root element not found or empty in export file");
            }
            var templateListElement = rootElement.Element("ExportedTemplates");
            if (templateListElement == null || !templateListElement.HasElements)
            {
                return returnList;
            }

            // Children with other names are ignored and not counted as exported.
            var exportTemplateElementList = templateListElement.Elements().Where(x => x.Name == "ExportedTemplate").ToList();
            totalExportedTemplateCount = exportTemplateElementList.Count;
            totalFailedTemplateCount = 0;
            totalLoadedTemplateCount = 0;

            // Cleared here rather than in ClearValues, so they are only reset when the file
            // actually has a non-empty templates section.
            exportedTemplateNameList.Clear();
            failedTemplateNameList.Clear();
            successTemplateNameList.Clear();

            foreach (var element in exportTemplateElementList)
            {
                try
                {
                    //Get TemplateInfo Xml element of template
                    var templateInfoElement = element.Elements().FirstOrDefault(x => x.Name == "TemplateInfo");
                    // A missing TemplateInfo element is allowed; the template's own values are
                    // used for it further down.
                    var templateElement = element.Elements()
                        .FirstOrDefault(x => x.Name == "Template");

                    // Taken from the Name attribute of the Template element, so it is null
                    // whenever templateElement is null.
                    var templateName = templateElement?.Attributes()
                        .FirstOrDefault(x => x.Name == "Name")?.Value;
                    // A missing Template element is the only case counted as failed; conversion
                    // exceptions below go to the catch block instead.
                    if (templateElement == null)
                    {
                        Logger.Error("Template element not found or empty under ExportedTemplate element.");
                        totalFailedTemplateCount += 1;
                        failedTemplateNameList.Add(templateName);
                        exportedTemplateNameList.Add(templateName);
                        continue;
                    }

                    //Create TemplateInfo object
                    var templateInfo = TemplateInfoXml.Convert<TemplateInfo>(new TemplateInfo(), templateInfoElement);
                    // Create Template object from Xml
                    var template = new ValbeLia.IxtadorCoreReporting.Model.Template(new ObjectSource(new XmlDeserializer(templateElement), templateManager.ReportObjectFactory));

                    // With no TemplateInfo element, the info object starts from defaults and takes
                    // its name from the template.
                    if (templateInfoElement == null && !String.IsNullOrEmpty(template.Name) && !String.IsNullOrWhiteSpace(template.Name))
                    {
                        templateInfo.Name = new ShortText(template.Name);
                    }


                    // Fills gaps in the info from the template (name, type, repository id, entity
                    // id) before the pair is stored.
                    RecoverIncompleteTemplateInfoFromTemplate(templateInfo, template);

                    //Check Thumbnail null and set length
                    if (templateInfo.Thumbnail != null)
                    {
                        // The thumbnail is copied into a new array, so the template gets its own
                        // buffer rather than the info's array instance.
                        template.Thumbnail = new byte[templateInfo.Thumbnail.Length];
                        System.Buffer.BlockCopy(templateInfo.Thumbnail, 0, template.Thumbnail, 0, templateInfo.Thumbnail.Length);
                    }
                    // Counters and name lists are updated only after the add, so a throw anywhere
                    // above leaves this template out of the list, the counters and the name lists.
                    returnList.Add(new ExportedTemplate(template, templateInfo));
                    totalLoadedTemplateCount += 1;
                    successTemplateNameList.Add(template.Name);
                    exportedTemplateNameList.Add(templateName);
                }
                catch (Exception e)
                {
                    // Only the message is logged; the element is skipped and none of the counters
                    // change.
                    Logger.Error(e.Message);
                    //ignore the template, load the next
                }
            }

            return returnList;
        }

        /// <summary>
        /// Reconciles the two objects in place: the name prefers the template's value, the type and
        /// entity id come from the template, and a missing repository id is built from the name.
        /// </summary>
        private static void RecoverIncompleteTemplateInfoFromTemplate(ITemplateInfo templateInfo, ITemplate template)
        {
            //Some necessary properties may be incomplete in the TemplateInfo element
            //Compare and set

            //If names are not equal check both for values and copy the values into the empty one
            if (!Equals(templateInfo.NameString, template.Name))
            {
                // When both names are set but differ, the template's name wins. The info's name is
                // copied back only when the template has a blank name.
                if (!String.IsNullOrWhiteSpace(template.Name) && !String.IsNullOrEmpty(template.Name))
                {
                    templateInfo.Name = new ShortText(template.Name);
                }
                else if (!String.IsNullOrWhiteSpace(templateInfo.Name) && !String.IsNullOrEmpty(templateInfo.Name))
                {
                    template.Name = templateInfo.Name;
                }
            }

            // An existing info type is kept; the template's type is used only to fill a null.
            if (templateInfo.Type == null && template.Type != null)
            {
                templateInfo.Type = template.Type;
            }

            // Example: a name of "Intake" with a blank repository id gives "Intake.xml".
            if (String.IsNullOrWhiteSpace(templateInfo.RepositoryId) && !String.IsNullOrWhiteSpace(templateInfo.NameString))
            {
                templateInfo.RepositoryId = templateInfo.NameString + ".xml";
            }

            // The template's entity id always overrides the info's when they differ, including
            // when the template's id is null.
            if (!Equals(templateInfo.EntityId, template.EntityId))
            {
                Logger.Info(@"TemplateInfo Entity id ({emplateInfo.EntityId}) is different than Template Entity id ({template.EntityId}).");
                Logger.Info(@"Copy the template entity id value to template info entity id");
                templateInfo.EntityId = template.EntityId;
            }
        }

        /// <summary>
        /// Copies each loaded template into the store via the template manager and logs whether the
        /// stored name matches the exported one.
        /// </summary>
        private void MergeTemplates()
        {
            foreach (var exportTemplate in exportedTemplates)
            {
                // The name on the returned info is compared with the exported name to tell a plain
                // import from a renamed one.
                var ti = templateManager.CopyTemplate(exportTemplate.Template, exportTemplate.TemplateInfo, true);
                // A differing name is logged as a rename forced by a duplicate; afterwards the
                // returned info is disposed when it is a TemplateInfo.
                if (Equals(exportTemplate.TemplateInfo.NameString, ti.NameString))
                {
                    Logger.Info("Template [" + exportTemplate.TemplateInfo.NameString + "] imported.");
                }
                else
                {
                    Logger.Info("Template [" + exportTemplate.TemplateInfo.NameString + "] imported as [" + ti.NameString + "] due to duplicate name.");
                }
                (ti as TemplateInfo)?.Dispose();
            }
        }
        //_______________________________ Templates _____________________________


        //_______________________________ Comments _____________________________
        private List<PredefinedComment> ExtractComments(XDocument doc)
        {
            // Converts each ExportedPredefinedComments/PredefinedComment element; unlike
            // templates, the first failure is logged and rethrown, so no partial list is returned.
            var returnList = new List<PredefinedComment>();
            var rootElement = doc.Element("ExportedData");
            if (rootElement == null || !rootElement.HasElements)
            {
                throw new FrameworkException("Root element not found or empty in export file");
            }

            // A missing or empty section gives an empty list, which leaves the comments flag false
            // and excludes comments from merging.
            var templateListElement = rootElement.Element("ExportedPredefinedComments");
            if (templateListElement == null || !templateListElement.HasElements)
            {
                return returnList;
            }

            // The comment element itself is converted, whereas the other categories convert a
            // named child of their wrapper element.
            var exportCommentElementList = templateListElement.Elements().Where(x => x.Name == "PredefinedComment").ToList();

            foreach (var element in exportCommentElementList)
            {
                try
                {
                    var comment = PredefinedCommentXml.Convert<PredefinedComment>(element);
                    returnList.Add(comment);

                }
                catch (Exception e)
                {
                    Logger.Error(e.Message);
                    // The rethrow ends LoadDetailsFromImport, so the categories read after
                    // comments stay at their cleared state.
                    throw;
                }
            }

            return returnList;
        }

        /// <summary>
        /// Reads ExportedReliabilities/ExportedReliability wrappers and converts each one's
        /// Reliability child; any conversion error is logged and rethrown.
        /// </summary>
        private List<Reliability> ExtractReliabilities(XDocument doc)
        {
            var returnList = new List<Reliability>();
            var rootElement = doc.Element("ExportedData");
            if (rootElement == null || !rootElement.HasElements)
            {
                throw new FrameworkException("Root element not found or empty in export file");
            }

            var templateListElement = rootElement.Element("ExportedReliabilities");
            if (templateListElement == null || !templateListElement.HasElements)
            {
                return returnList;
            }

            var exportReliabilityElementList = templateListElement.Elements().Where(x => x.Name == "ExportedReliability").ToList();

            foreach (var element in exportReliabilityElementList)
            {
                try
                {
                    // element.Element returns null when the wrapper has no Reliability child, and
                    // that null is passed straight to the converter.
                    var reliability = ConfigurationDatatXml.Convert<Reliability>(element.Element("Reliability"));
                    returnList.Add(reliability);
                }
                catch (Exception e)
                {
                    Logger.Error(e.Message);
                    throw;
                }
            }

            return returnList;
        }

        /// <summary>
        /// Returns the facility from the ExportedFacilities section and sets exportedFacilityCount
        /// to 0 or 1 as a side effect; MergeFacility later relies on that count.
        /// </summary>
        private Facility ExtractFacility(XDocument doc)
        {
            // Starts as a default Facility, so the method returns a non-null object even when the
            // section is absent.
            Facility reliabilityConfiguration = new Facility();
            var rootElement = doc.Element("ExportedData");
            if (rootElement == null || !rootElement.HasElements)
            {
                throw new FrameworkException("Root element not found or empty in export file");
            }

            // A missing or empty section sets the count to 0 here, because this is the only place
            // that sets it back after a load.
            var templateListElement = rootElement.Element("ExportedFacilities");
            if (templateListElement == null || !templateListElement.HasElements)
            {
                exportedFacilityCount = 0;
                return reliabilityConfiguration;
            }

            var exportReliabilityElementList = templateListElement.Elements().Where(x => x.Name == "ExportedFacility").ToList();

            // Each matching wrapper overwrites the result, so with several ExportedFacility
            // elements the last one is the facility that gets imported.
            foreach (var element in exportReliabilityElementList)
            {
                try
                {
                    reliabilityConfiguration = ConfigurationDatatXml.Convert<ValbeLia.IxtadorCore.Domain.ModelEntities.Facility>(element.Element("Facility"));
                    
                }
                catch (Exception e)
                {
                    Logger.Error(e.Message);
                    throw;
                }
            }
            // Set to 1 whenever the section has any child elements, even if none of them is named
            // ExportedFacility, in which case the default Facility above is returned.
            exportedFacilityCount = 1;
            return reliabilityConfiguration;
        }

        /// <summary>
        /// Same pattern as reliabilities: ExportedLocation wrappers, each with a Location child,
        /// and any conversion failure is logged and rethrown.
        /// </summary>
        private List<Location> ExtractLocations(XDocument doc)
        {
            var returnList = new List<Location>();
            var rootElement = doc.Element("ExportedData");
            if (rootElement == null || !rootElement.HasElements)
            {
                throw new FrameworkException("Root element not found or empty in export file");
            }
            var templateListElement = rootElement.Element("ExportedLocations");
            if (templateListElement == null || !templateListElement.HasElements)
            {
                return returnList;
            }

            var exportLocationElementList = templateListElement.Elements().Where(x => x.Name == "ExportedLocation").ToList();

            foreach (var element in exportLocationElementList)
            {
                try
                {
                    var location = ConfigurationDatatXml.Convert<Location>(element.Element("Location"));

                    returnList.Add(location);
                }
                catch (Exception e)
                {
                    Logger.Error(e.Message);
                    throw;
                }
            }

            return returnList;
        }

        /// <summary>
        /// Reads the ExportedExaminers section and converts the Examiner child of each selected
        /// wrapper, rethrowing on the first conversion error.
        /// </summary>
        private List<Examiner> ExtractExaminers(XDocument doc)
        {
            var returnList = new List<Examiner>();
            var rootElement = doc.Element("ExportedData");
            if (rootElement == null || !rootElement.HasElements)
            {
                throw new FrameworkException("Root element not found or empty in export file");
            }
            var templateListElement = rootElement.Element("ExportedExaminers");
            if (templateListElement == null || !templateListElement.HasElements)
            {
                return returnList;
            }

            var exportExaminerElementList = templateListElement.Elements().Where(x => x.Name == "ExportedExaminers").ToList();

            foreach (var element in exportExaminerElementList)
            {
                try
                {
                    var examiner = ConfigurationDatatXml.Convert<Examiner>(element.Element("Examiner"));

                    returnList.Add(examiner);
                }
                catch (Exception e)
                {
                    Logger.Error(e.Message);
                    throw;
                }
            }

            return returnList;
        }

        /// <summary>
        /// Reads ExportedPhysician wrappers from the ExportedPhysicians section and converts each
        /// Physician child, rethrowing on the first conversion error.
        /// </summary>
        private List<Physician> ExtractPhysicians(XDocument doc)
        {
            var returnList = new List<Physician>();
            var rootElement = doc.Element("ExportedData");
            if (rootElement == null || !rootElement.HasElements)
            {
                throw new FrameworkException("Root element not found or empty in export file");
            }
            var templateListElement = rootElement.Element("ExportedPhysicians");
            if (templateListElement == null || !templateListElement.HasElements)
            {
                return returnList;
            }

            var exportPhysicianElementList = templateListElement.Elements().Where(x => x.Name == "ExportedPhysician").ToList();

            foreach (var element in exportPhysicianElementList)
            {
                try
                {
                    var physician = ConfigurationDatatXml.Convert<Physician>(element.Element("Physician"));

                    returnList.Add(physician);
                }
                catch (Exception e)
                {
                    Logger.Error(e.Message);
                    throw;
                }
            }

            return returnList;
        }

        /// <summary>
        /// Each examiner is copied into the general configuration, which is saved once after the
        /// loop; a throw during copying skips the save.
        /// </summary>
        private void MergeExaminers()
        {
            foreach (var examiner in exportedExaminers)
            {

                generalConfiguration.CopyExaminer(examiner);
            }
            // One save per category, so physicians, examiners, locations and reliabilities each
            // cause a separate save during MergeTasks.
            this.generalConfiguration.Save();
        }

        private void MergeReliabilities()
        {

            foreach (var reliability in exportedReliabilities)
            {
                generalConfiguration.CopyReliability(reliability);
            }
            this.generalConfiguration.Save();
        }

        private void MergeLocations()
        {
            foreach (var location in exportedLocations)
            {
                generalConfiguration.CopyLocation(location);
            }

            generalConfiguration.Save();
        }

        private void MergePhysicians()
        {
            foreach (var physician in exportedPhysicians)
            {
                generalConfiguration.CopyPhysician(physician);
            }
            this.generalConfiguration.Save();
        }

        /// <summary>
        /// Hands the single facility to the shared FacilityUtil instance; unlike the other
        /// categories, no general configuration save follows.
        /// </summary>
        private void MergeFacility()
        {
            // Only reached through MergeTasks when exportedFacilityCount is above zero.
            FacilityUtil.Instance.SaveFacility(exportedFacility);
        }
        private void MergeComments()
        {
            // A new repository on the configured comment file is built for each merge, using the
            // same text factory that GetDocumentFromZip passes to its repository.
            var repo = new PredefinedCommentRepository(ConfigurationUtil.PredefinedCommentRepositoryFilePath, textFactory);

            foreach (var p in exportedComments)
            {
                repo.CopyComment(p);
            }
        }

        #endregion Retrieve info from zip

        #region Dispose



        /// <summary>
        /// The base view model is disposed first, then the property factory that owns the bindable
        /// properties created in the constructor.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            this.propertyFactory.Dispose();
        }

        #endregion Dispose
        #endregion
        #region constructor
        /**
        * Initializes a new TemplateImportViewModel with a TemplateManager.
        * @param tempManager {ITemplateManager} The manager for the Templates.
        */
        public TemplateImportViewModel(ITemplateManager tempManager, IGeneralConfiguration configManager, string lastPath)
        {
            // Name comes from the TemplateImport constant below.
            Name = TemplateImport;

            // The bindings are registered against ClassType, the class type, and connect each
            // routed command to its execute and can-execute handlers above.
            RegisterClassCommandBinding(ClassType, ImportCommand, ImportExecuted, ImportCanExecute);
            RegisterClassCommandBinding(ClassType, CancelCommand, CancelExecuted);
            RegisterClassCommandBinding(ClassType, ImportBrowseCommand, ImportBrowseExecuted, ImportBrowseCanExecute);


            // Properties created through this factory raise property-changed notifications through
            // OnPropertyChangedEvent.
            this.propertyFactory = new ViewModelPropertyFactory<TemplateImportViewModel>(OnPropertyChangedEvent);

            // The two view model properties get String.Empty defaults here; the six FileContains*
            // flags are created without explicit defaults.
            this.propertyFactory.CreateProperty(CompletionStatusPropertyName, String.Empty, String.Empty, out this.completionStatusProperty);
            this.propertyFactory.CreateProperty(ImportFilePathPropertyName, String.Empty, String.Empty, out this.importFilePathProperty);
            this.propertyFactory.CreateProperty(FileContainsCommentsPropertyName, out this.fileContainsCommentsProperty);
            this.propertyFactory.CreateProperty(FileContainsPhysiciansPropertyName, out this.fileContainsPhysiciansProperty);
            this.propertyFactory.CreateProperty(FileContainsLocationsPropertyName, out this.fileContainsLocationsProperty);
            this.propertyFactory.CreateProperty(FileContainsExaminersPropertyName, out this.fileContainsExaminersProperty);
            this.propertyFactory.CreateProperty(FileContainsReliabilitiesPropertyName, out this.fileContainsReliabilitiesProperty);
            this.propertyFactory.CreateProperty(FileContainsFacilityPropertyName, out this.fileContainsFacilityProperty);


            // The general configuration is stored without an argument check, whereas the template
            // manager goes through VerifyMandatoryArgument.
            this.generalConfiguration = configManager;
            this.templateManager = templateManager = ArgumentUtil.VerifyMandatoryArgument(tempManager, "templateManager");
            this.lastImportPath = lastPath;
            // The dialog is built from lastPath, so it opens in the folder of the previous import
            // when the caller supplies one.
            openFileDialogService = FileNameDialogBuilder.CreateOpenZipFileDialog(lastImportPath);
            // Created last, but it must exist before GetDocumentFromZip or MergeComments run,
            // since both pass it to their repositories.
            textFactory = new CryptoTextReaderWriterFactory();
        }

        #endregion constructor
        #region Instance Fields

        /// <summary>
        /// Filled by MergeTasks with one localized phrase per merged category, separated by new
        /// lines.
        /// </summary>
        private string currentWhisperText = String.Empty;
        /// <summary>
        /// Shared by the template document reader and the predefined comment repository.
        /// </summary>
        private ITextReaderWriterFactory textFactory;


        #endregion
        #region Const

        private const string TemplateImport = "Template Import";
        #endregion
        #region Static Fields

        /// <summary>
        /// Used as the owner type both for registering the command bindings and for creating the
        /// routed commands below.
        /// </summary>
        private static readonly Type ClassType = typeof(TemplateImportViewModel);
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        /**
		* CompletionStatusPropertyName property for CompletionStatus which gets and sets the success or failure of the import.
		*/
        public static readonly string CompletionStatusPropertyName = TypeUtil.GetPropertyName((TemplateImportViewModel s) => s.CompletionStatus);

        /**
		* RoutedUICommand for the "Import" command.
		*/
        public static readonly System.Windows.Input.RoutedUICommand ImportCommand = GuiUtil.CreateRoutedUICommand(ClassType, "Import");

        /**
		* RoutedUICommand for the "Cancel" command.
		*/
        public static readonly RoutedUICommand CancelCommand = GuiUtil.CreateRoutedUICommand(ClassType, "Cancel");

        /**
		* RoutedUICommand for the "Browse" command.
		*/
        public static readonly RoutedUICommand ImportBrowseCommand = GuiUtil.CreateRoutedUICommand(ClassType, "Browse");


        /**
		* ImportFilePathPropertyName property for ImportFilePath which gets the path of the zip file to import from.
		*/
        public static readonly string ImportFilePathPropertyName = TypeUtil.GetPropertyName(((TemplateImportViewModel x) => x.ImportFilePath));



        /**
		 * FileContainsCommentsPropertyName property for FileContainsComments which gets if there are comments in the zip file.
		 */
        public static readonly string FileContainsCommentsPropertyName = TypeUtil.GetPropertyName((TemplateImportViewModel x) => x.FileContainsComments);

        /**
         * FileContainsPhysiciansPropertyName property for FileContainsPhysicians which gets if there are physicians in the zip file.
         */
        public static readonly string FileContainsPhysiciansPropertyName = TypeUtil.GetPropertyName((TemplateImportViewModel x) => x.FileContainsPhysicians);

        /**
         * FileContainsLocationsPropertyName property for FileContainsLocations which gets if there are locations in the zip file.
         */
        public static readonly string FileContainsLocationsPropertyName = TypeUtil.GetPropertyName((TemplateImportViewModel x) => x.FileContainsLocations);

        /**
         * FileContainsReliabilitiesPropertyName property for FileContainsReliabilities which gets if there are reliabilities in the zip file.
         */
        public static readonly string FileContainsReliabilitiesPropertyName = TypeUtil.GetPropertyName((TemplateImportViewModel x) => x.FileContainsReliabilities);

        /**
         * FileContainsExaminersPropertyName property for FileContainsExaminers which gets if there are examiners in the zip file.
         */
        public static readonly string FileContainsExaminersPropertyName = TypeUtil.GetPropertyName((TemplateImportViewModel x) => x.FileContainsExaminers);

        /**
         * FileContainsFacilityPropertyName property for FileContainsFacility which gets if there is a facility in the zip file.
         */
        public static readonly string FileContainsFacilityPropertyName = TypeUtil.GetPropertyName((TemplateImportViewModel x) => x.FileContainsFacility);

        #endregion
        #region Properties
        /**
         * CompletionStatus {bool} The ViewModelProperty for the CompletionStatus which gets the completion state for the view. True if successfully completed.
         */
        public bool? CompletionStatus
        {
            // Starts out unset; it becomes false on cancel and true after a successful import.
            get { return this.completionStatusProperty.Value; }
        }
        /// <summary>
        /// Holds only the infos of templates that loaded; it is cleared by ClearValues and refilled
        /// by LoadDetailsFromImport.
        /// </summary>
        public ObservableCollection<TemplateInfo> TemplateInfoList
        {
            get { return templateInfoList; }
        }

        /**
		* ImportFilePath {IViewModelProperty<string>} The ViewModelProperty for the ImportFilePath which gets the full file path chosen for the file to be imported from.
		*/
        public IViewModelProperty<string> ImportFilePath
        {
            get { return importFilePathProperty; }
        }


        /// <summary>
        /// Updated on every successful browse and again for each category merged, always to the
        /// folder of the chosen file.
        /// </summary>
        public string LastImportPath
        {
            get { return this.lastImportPath; }
        }

        /**
         * FileContainsComments {bool} The Property for the FileContainsComments which gets if this import file contains Comments.
         */
        public bool FileContainsComments
        {
            get { return fileContainsCommentsProperty.Value; }
        }

        /**
         * FileContainsPhysicians {bool} The Property for the FileContainsPhysicians which gets if this import file contains Physicians.
         */
        public bool FileContainsPhysicians
        {
            get { return fileContainsPhysiciansProperty.Value; }
        }

        /**
         * FileContainsExaminers {bool} The Property for the FileContainsExaminers which gets if this import file contains Examiners.
         */
        public bool FileContainsExaminers
        {
            get { return fileContainsExaminersProperty.Value; }
        }

        /**
         * FileContainsFacility {bool} The Property for the FileContainsFacility which gets if this import file contains Facility.
         */
        public bool FileContainsFacility
        {
            get { return fileContainsFacilityProperty.Value; }
        }

        /**
         * FileContainsReliabilities {bool} The Property for the FileContainsReliabilities which gets if this import file contains Reliabilities.
         */
        public bool FileContainsReliabilities
        {
            get { return fileContainsReliabilitiesProperty.Value; }
        }

        /**
         * FileContainsLocations {bool} The Property for the FileContainsLocations which gets if this import file contains Locations.
         */
        public bool FileContainsLocations
        {
            get { return fileContainsLocationsProperty.Value; }
        }
        #endregion
        #region Private Fields
        /// <summary>
        /// Created through out parameters in the constructor, so they are readonly yet assigned
        /// after the command bindings are registered.
        /// </summary>
        private readonly ViewModelProperty<bool?> completionStatusProperty;
        private readonly ViewModelProperty<string> importFilePathProperty;
        private readonly Property<bool> fileContainsCommentsProperty;
        private readonly Property<bool> fileContainsPhysiciansProperty;
        private readonly Property<bool> fileContainsLocationsProperty;
        private readonly Property<bool> fileContainsReliabilitiesProperty;
        private readonly Property<bool> fileContainsExaminersProperty;
        private readonly Property<bool> fileContainsFacilityProperty;

        /**
		 * @lastImportPath: The last Import Path visited. This is mainly used to display it as the center of the file dialog
		 * if no Import Path has been chosen. This is to hopefully cut down the number of clicks it takes the user to get
		 * to where he/she wants, instead of it defaulting to the root of the current drive. This is only ever the folders
		 * that the open file dialog visits and never just opens and closes such a dialog.
		*/
        private string lastImportPath;

        /**
		 * @propertyFactory: Contains the PropertyFactory for this ViewModel.
		*/
        private ViewModelPropertyFactory<TemplateImportViewModel> propertyFactory;

        #endregion

    }
}
