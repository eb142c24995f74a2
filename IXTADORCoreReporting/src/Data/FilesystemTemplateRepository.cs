/*
 * Stores report templates as XML files in two folders, one for locked and one for user-defined
 * templates, and keeps a separate XML index, TemplateDirectory.xml in the repository folder, with
 * one TemplateInfo element per template holding its name, type, flags, page count and thumbnail.
 * Files are read and written through the injected text reader/writer factory, template bodies are
 * built with XmlDeserializer and ObjectSource and written with XmlSerializer. The index is loaded
 * once into the repositoryDirectory field, and every index change edits that in-memory document
 * and then rewrites the whole file. ReconcileAllTemplates reloads the index, drops entries whose
 * file is missing or whose name is taken by another entry, syncs the rest from their files,
 * indexes unlisted files, and marks a default if none is marked. Templates with no Version or
 * version 1.0 are rewritten in the current format when saved or reconciled, and most failures are
 * logged and rethrown as FrameworkException.
 */
namespace ValbeLia.IxtadorCoreReporting.Data
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Xml.Linq;
    using ValbeLia.IxtadorCore.Domain.ModelProperties;
    using ValbeLia.IxtadorCore.Framework;
    using ValbeLia.IxtadorCore.Repositories;
    using ValbeLia.IxtadorCore.Util;
    using ValbeLia.IxtadorCore.Xml;
    using ValbeLia.IxtadorCoreReporting.Domain;
    using ValbeLia.IxtadorCoreReporting.Interfaces;
    using ValbeLia.IxtadorCoreReporting.Model;

    using NLog;

    public class FilesystemTemplateRepository : ITemplateRepository
    {
        /// <summary>
        /// Name of the index file; it is combined with repositoryPath, which is also the
        /// user-defined folder, so the index sits among the user-defined template files and matches
        /// the *.xml search there.
        /// </summary>
        private const string DirectoryName = "TemplateDirectory.xml";
        /// <summary>
        /// A search pattern for Directory.EnumerateFiles rather than a bare extension.
        /// </summary>
        private const string TemplateFileExtension = "*.xml";
        private const string DirectoryFolderNotExist = "Filesystem template folder '{0}' does not exist; creating a new one.";
        private const string FailedToLoadTemplateFormat = "Failed to load Template [{0}].";
        /// <summary>
        /// Lowest ZIndex the renumbering hands out; components get MinimumZIndex, MinimumZIndex +
        /// 1, and so on in list order.
        /// </summary>
        private const int MinimumZIndex = 1;
        private const string FailToSaveTemplateFormat = "Failed to save Template [{0}]";
        private const string NewTemplateAddedFormat = "New Template [{0}] added";
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IObjectFactory objectFactory;
        private readonly ITextReaderWriterFactory textReaderWriterFactory;
        private readonly string repositoryDirectoryFilePath;
        private readonly string lockedTemplatePath;
        private readonly string userDefinedTemplatePath;
        /// <summary>
        /// In-memory copy of the index, loaded on first use by GetRepositoryDirectory and replaced
        /// by ReadRepositoryDirectory; every index change edits this document and then rewrites the
        /// whole file, so edits made to the file by anything else are not seen until the next
        /// ReadRepositoryDirectory.
        /// </summary>
        private XDocument repositoryDirectory;

        /// <summary>
        /// Only the two factories are checked for null; the paths are used as given, and missing
        /// folders are created at once, so construction touches the file system. The index file
        /// itself is not read here.
        /// </summary>
        public FilesystemTemplateRepository(
            string repositoryPath,
            string lockedRepositoryPath,
            ITextReaderWriterFactory textReaderWriterFactory,
            IObjectFactory objectFactory)
        {
            this.lockedTemplatePath = lockedRepositoryPath;
            this.userDefinedTemplatePath = repositoryPath;
            this.textReaderWriterFactory = ArgumentUtil.VerifyMandatoryArgument(textReaderWriterFactory, "textReaderWriterFactory");
            this.objectFactory = ArgumentUtil.VerifyMandatoryArgument(objectFactory, "objectFactory");

            if (!Directory.Exists(repositoryPath))
            {
                Logger.Info(string.Format(DirectoryFolderNotExist, repositoryPath));
                Directory.CreateDirectory(repositoryPath);
            }

            this.repositoryDirectoryFilePath = Path.Combine(repositoryPath, DirectoryName);

            if (!Directory.Exists(this.lockedTemplatePath))
            {
                Logger.Info(string.Format(DirectoryFolderNotExist, this.lockedTemplatePath));
                Directory.CreateDirectory(this.lockedTemplatePath);
            }

            if (!Directory.Exists(this.userDefinedTemplatePath))
            {
                Logger.Info(string.Format(DirectoryFolderNotExist, this.userDefinedTemplatePath));
                Directory.CreateDirectory(this.userDefinedTemplatePath);
            }
        }

        /// <summary>
        /// Returns a list of all the <see cref="TemplateInfo"/> stored in the repository
        /// </summary>
        /// <param name="type">The TemplateType of the templates being queried for, one or more of the <see cref="TemplateType"/> Values OR'd together</param>
        /// <returns>A <see cref="IReadOnlyList{TemplateInfo}"/> containing the list of <see cref="TemplateInfo"/> objects stored in the repository</returns>
        public IEnumerable<TemplateInfo> GetTemplateInfoList(TemplateType type)
        {
            // Equals needs an exact match: only Locked or UserDefined on its own selects a set,
            // and any other value, including the two OR'd together, gives an empty list. The
            // result comes straight from the index, with no check that the files exist.
            if (type.Equals(TemplateType.Locked))
            {
                return this.FetchAllLocked();
            }

            if (type.Equals(TemplateType.UserDefined))
            {
                return this.FetchAllUserDefined();
            }

            return new List<TemplateInfo>();
        }

        /// <summary>
        /// Returns a list of all the <see cref="TemplateInfo"/> stored in the repository
        /// </summary>
        /// <param name="forceDefault"> Flag to indicate the repository should guarantee that one and only one template is marked as IsDefault</param>
        /// <returns>A <see cref="IReadOnlyList{TemplateInfo}"/> containing the list of <see cref="TemplateInfo"/> objects stored in the repository</returns>
        public IEnumerable<TemplateInfo> GetTemplateInfoList(bool forceDefault = true)
        {
            // Copies the lazy index query into a list so the default flag set below stays on the
            // objects that are returned; enumerating FetchAll again would build new objects.
            var infoList = new List<TemplateInfo>(this.FetchAll());
            if (forceDefault && infoList.Count > 0) // force one and only one template to be default
            {
                // Only the in-memory object gets the flag; the index is not written. The pick
                // follows index order, and an entry moves to the end of the index each time
                // UpdateDirectoryEntry rewrites it.
                if (!infoList.Any(t => t.IsDefault))
                {
                    infoList.First().IsDefault = true;
                }
            }

            var validInfo = new List<TemplateInfo>();
            foreach (var info in infoList)
            {
                // RepositoryId is the stored file name, the template name plus .xml, as
                // TemplateDirectoryEntry writes it.
                var name = info.RepositoryId;
                var type = info.Type;
                if (string.IsNullOrEmpty(name))
                {
                    continue;
                }

                // A type other than Locked or UserDefined gives a null folder and the entry is
                // dropped; so is any entry whose file is gone from its folder.
                var path = this.GetXmlPath(type);
                if (!string.IsNullOrEmpty(path) && File.Exists(Path.Combine(path, name)))
                {
                    validInfo.Add(info);
                }
            }

            return validInfo;
        }

        /// <summary>
        /// Gets a <see cref="Template"/> from the repository
        /// </summary>
        /// <param name="info">The <see cref="TemplateInfo"/> to get the <see cref="Template"/> for</param>
        /// <param name="createNewIfNotFound">Flag to indicate whether to create a new template or throw an exception when there is no template found with the given <paramref name="info"/></param>
        /// <returns>A <see cref="Template"/> from the repository or a new <see cref="Template"/></returns>
        public ITemplate GetTemplate(ITemplateInfo info, bool createNewIfNotFound)
        {
            try
            {
                // With createNewIfNotFound false a missing file yields null; with it true an empty
                // Template document is first written to disk and then deserialized.
                var document = this.GetTemplateXml(info.Name, info.Type, createNewIfNotFound);
                if (document == null)
                {
                    return null;
                }

                Template template;

                // The document root is the Template element; the deserializer and object source
                // are disposed once the Template has been built from them.
                using (var deserializer = new XmlDeserializer(document.Element("Template")))
                {
                    using (var source = new ObjectSource(deserializer, this.objectFactory))
                    {
                        template = new Template(source);
                        // Renumbering runs on every load, and ResetIsChanged is called after it
                        // rather than before, so the renumbering is covered by the reset.
                        this.MigrateLegacyTemplateZIndices(template);
                        template.ResetIsChanged();
                    }
                }

                return template;
            }
            catch (Exception ex)
            {
                // Any failure, including a parse error from ReadDocumentFromFile, is logged with
                // the template name and rethrown as FrameworkException carrying only the message;
                // the stack trace survives only in the log.
                Logger.Warn(string.Format(FailedToLoadTemplateFormat, info.Name));
                Logger.Warn(ex.StackTrace);
                throw new FrameworkException(ex.Message);
            }
        }

        /// <summary>
        /// ZIndex is broken when it lands on zero because IXTADORCore.Reporting depends on at least a 1..n ZIndex order
        /// this method looks at the minimum found Z value and enforces the 1..n ZIndex order as the template is being read in
        /// </summary>
        /// <param name="template">Template to modify</param>
        private void MigrateLegacyTemplateZIndices(ITemplate template)
        {
            // The ?. makes a null component list compare as not greater than zero, so only
            // non-empty lists reach the renumbering, whose Min and Max would throw on an empty
            // sequence.
            if (template.Header != null && template.Header.TemplateComponents?.Count > 0)
            {
                this.UpdateTemplateContainerZIndices(template.Header);
            }

            if (template.Footer != null && template.Footer.TemplateComponents?.Count > 0)
            {
                this.UpdateTemplateContainerZIndices(template.Footer);
            }

            // Pages are always walked; each page with components is renumbered on its own,
            // starting again at 1.
            foreach (var page in template.Pages)
            {
                if (page.TemplateComponents?.Count > 0)
                {
                    this.UpdateTemplatePage(page.TemplateComponents);
                }
            }
        }

        /// <summary>
        /// Renumbers one container's components to MinimumZIndex..n in collection order. Example:
        /// ZIndex values 0, 2, 5 in that order give min 0, so they become 1, 2, 3; values 3, 1, 2
        /// give min 1 and max 3 with three items and are left untouched.
        /// </summary>
        private void UpdateTemplateContainerZIndices(TemplateContainer templateHeader)
        {
            // Convert.ToInt16 throws OverflowException if a ZIndex lies outside the Int16 range;
            // GetTemplate reports that as FrameworkException.
            var min = Convert.ToInt16(templateHeader.TemplateComponents.Min(c => c.ZIndex));
            var max = Convert.ToInt16(templateHeader.TemplateComponents.Max(c => c.ZIndex));

            // Skips renumbering when min is 1 and max is the count, so a run already numbered
            // 1..n keeps its stacking order.
            if (!(min == MinimumZIndex && max == (MinimumZIndex + templateHeader.TemplateComponents.Count - 1)))
            {
                // j is the 1-based position of the current item in the collection, not its old
                // ZIndex, so the new stacking follows list order.
                int j = MinimumZIndex;

                foreach (var item in templateHeader.TemplateComponents)
                {
                    // The two loops step ZIndex one unit at a time until it equals j; together
                    // they amount to setting ZIndex to j.
                    if (item.ZIndex < j)
                    {
                        while (item.ZIndex < j)
                        {
                            item.ZIndex++;
                        }
                    }

                    if (item.ZIndex > j)
                    {
                        while (item.ZIndex > j)
                        {
                            item.ZIndex--;
                        }
                    }

                    j++;
                }
            }
        }

        /// <summary>
        /// Same renumbering as UpdateTemplateContainerZIndices, applied to one page's component
        /// list. Example: a page whose components hold ZIndex 0, 0 in that order ends with 1, 2.
        /// </summary>
        private void UpdateTemplatePage(ObservableCollection<TemplateComponent> pageTemplateComponents)
        {
            var min = Convert.ToInt16(pageTemplateComponents.Min(c => c.ZIndex));
            var max = Convert.ToInt16(pageTemplateComponents.Max(c => c.ZIndex));

            // The skip test and the stepping loops mirror the container version, so a change to
            // one belongs in the other too.
            if (!(min == MinimumZIndex && max == (MinimumZIndex + pageTemplateComponents.Count - 1)))
            {
                int j = MinimumZIndex;

                foreach (var item in pageTemplateComponents)
                {
                    if (item.ZIndex < j)
                    {
                        while (item.ZIndex < j)
                        {
                            item.ZIndex++;
                        }
                    }

                    if (item.ZIndex > j)
                    {
                        while (item.ZIndex > j)
                        {
                            item.ZIndex--;
                        }
                    }

                    j++;
                }
            }
        }

        /// <summary>
        /// Reloads a new <see cref="TemplateInfo"/> based on the given <see cref="ITemplate"/>
        /// </summary>
        /// <param name="template">The <see cref="ITemplate"/> to reload the <see cref="TemplateInfo"/> for</param>
        /// <returns>A new <see cref="TemplateInfo"/> stored in the repository that matches the <paramref name="template"/> data</returns>
        public ITemplateInfo ReloadTemplateInfo(ITemplate template)
        {
            // Uses the default-forcing, file-checked list, so the result is null when the template
            // is not indexed or its file is missing.
            var templateInfoList = new List<TemplateInfo>(this.GetTemplateInfoList());
            return templateInfoList.FirstOrDefault(t => t.EntityId == template.EntityId);
        }

        /// <summary>
        /// One-time save to write the xml changes back out; called on SaveTemplate if the source version is 1.0
        /// </summary>
        /// <param name="template">The <see cref="ITemplate"/> containing the data to save</param>
        /// <param name="info">The <see cref="TemplateInfo"/> for the template</param>
        /// <param name="fileFullName">The full path name to write to</param>
        private void SaveTemplateToFixNameSpaceChange(Template template, ITemplateInfo info, string fileFullName)
        {
            // Returns without writing when either object is null or the target file does not
            // exist, so this only rewrites files already on disk.
            if (template == null || info == null || !File.Exists(fileFullName))
            {
                return;
            }

            try
            {
                Logger.Info("SaveTemplateToFixNameSpace: [" + fileFullName + "]");

                // resave the file
                var document = this.GetNewTemplateXml(info.Name, info.Type);

                // A fresh document replaces the one on disk, so nothing of the old file survives
                // except what the Template serializes.
                var serializer = new ValbeLia.IxtadorCore.Xml.XmlSerializer("Template");
                template.Serialize(serializer);

                // An XDocument holds one root element, so the empty Template root must be removed
                // before the serialized one is added; adding a second root throws.
                document.Element("Template")?.Remove();
                document.Add(serializer.XElement);

                this.SaveDocumentToFile(document, fileFullName);
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, including the FrameworkException from
                // SaveDocumentToFile, so the load or reconcile that called this carries on.
                Logger.Warn("Failed to save Template [" + fileFullName + "]");
                Logger.Warn(ex.StackTrace);
            }
        }

        /// <summary>
        /// Saves an <see cref="ITemplate"/> and <see cref="TemplateInfo"/> into the repository
        /// </summary>
        /// <param name="template">The <see cref="ITemplate"/> containing the data to save</param>
        /// <param name="info">The settings for the <see cref="ITemplate"/></param>
        /// <returns>True if the save operation succeeded, false otherwise</returns>
        public bool SaveTemplate(ITemplate template, ITemplateInfo info)
        {
            // Null inputs return false without touching disk; later failures, apart from
            // serialization, are rethrown as FrameworkException rather than returned as false.
            if (template == null || info == null)
            {
                return false;
            }

            try
            {
                var document = this.GetTemplateXml(info.Name, info.Type, false);
                // Root is the Template element, so Version is its attribute. A missing file also
                // gives an empty version, which routes it to the fresh document below, so document
                // is never null after this block.
                var version = document == null ? string.Empty : document.Root?.Attribute("Version")?.Value.Trim();
                // create the new xml in a newer format
                if (string.IsNullOrEmpty(version) || version == "1.0")
                {
                    document = this.GetNewTemplateXml(info.Name, info.Type);
                }

                var serializer = new ValbeLia.IxtadorCore.Xml.XmlSerializer("Template");

                try
                {
                    // A serialization failure returns false before anything is written, leaving
                    // the file and the index as they were.
                    template.Serialize(serializer);

                    // As with any XDocument, the old Template root has to go before the serialized
                    // one is added.
                    document.Element("Template")?.Remove();
                    document.Add(serializer.XElement);
                }
                catch (Exception exception)
                {
                    Logger.Warn(string.Format(FailToSaveTemplateFormat, info.NameString));
                    Logger.Warn(exception.StackTrace);
                    return false;
                }

                // The file is written under info.Name in the folder for info.Type, so a template
                // whose name changed is written to a new file here.
                var path = this.GetXmlFilePath(info.Name, info.Type);
                this.SaveDocumentToFile(document, path);

                // refresh the thumbnail
                var thumbnailPath = info.Type.Equals(TemplateType.Locked) ? Path.Combine(this.lockedTemplatePath, info.RepositoryId) : Path.Combine(this.userDefinedTemplatePath, info.RepositoryId);
                // For an info read from the index, RepositoryId is the name plus .xml, so this
                // path is normally the template file just written; the thumbnail is refreshed only
                // when that file exists, and the result is copied back into info.
                if (File.Exists(thumbnailPath))
                {
                    template.UpdateThumbnail(this.userDefinedTemplatePath, this.lockedTemplatePath, thumbnailPath);
                    info.Thumbnail = template.Thumbnail;
                }

                // Looked up by EntityId only, so a known template updates its one entry instead of
                // gaining a second.
                var directoryEntry = this.FindTemplateDirectoryEntry(template.EntityId);
                var saveComplete = false;

                // A new entry takes every value from info; an existing one only gets its thumbnail
                // and page count refreshed, so its name and flags are left to Save.
                if (directoryEntry == null)
                {
                    // new template, add it
                    this.AddTemplateToDirectory(info);
                    saveComplete = true;
                }
                else
                {
                    // The template's thumbnail goes to the entry even when the refresh above was
                    // skipped.
                    directoryEntry.Thumbnail = template.Thumbnail;
                    // If the template page count is out of sync, update the template directory.
                    if (directoryEntry.PageCount != template.Pages.Count)
                    {
                        directoryEntry.PageCount = template.Pages.Count;
                    }

                    // Removes and re-adds the element, which moves it to the end of the index.
                    this.UpdateDirectoryEntry(directoryEntry);
                }

                if (saveComplete)
                {
                    Logger.Info(string.Format(NewTemplateAddedFormat, info.NameString));
                }
            }
            catch (Exception ex)
            {
                throw new FrameworkException(ex.Message);
            }

            return true;
        }

        /// <summary>
        /// Saves a <see cref="ITemplateInfo"/> into the repository
        /// </summary>
        /// <param name="info">The info to save</param>
        /// <param name="templatePropertyName">The name of the TemplateInfo property to save, only these strings are acceptable values: TemplateInfo.IsDefaultPropertyName, TemplateInfo.IsFavoritePropertyName, TemplateInfo.NamePropertyName, TemplateInfo.PageCountPropertyName, TemplateInfo.ThumbnailPropertyName</param>
        /// <param name="previousName">The name of template to update. If null/empty, the entityId in the info object will be used in the search for the correct XML file to save to</param>
        /// <returns>True if the save operation succeeded, false otherwise</returns>
        public bool Save(ITemplateInfo info, string templatePropertyName, string previousName = null)
        {
            // Every property but IsDefault and IsFavorite is first written as an attribute of the
            // template file's Template element; then the matching index entry is changed and the
            // whole index rewritten.
            if (info == null)
            {
                return false;
            }

            try
            {
                // IsDefault and IsFavorite live only in the index, so for them the template file
                // is neither read nor written.
                if (templatePropertyName != TemplateInfo.IsDefaultPropertyName && templatePropertyName != TemplateInfo.IsFavoritePropertyName)
                {
                    // attributes on Template element:
                    var document = !string.IsNullOrEmpty(previousName) ? this.GetTemplateXml(previousName, TemplateType.UserDefined, false) : this.GetTemplateXml(info, false);
                    // A missing file gives a null document and so false, since this read never
                    // creates one; the index is left unchanged.
                    var element = document?.Element("Template");
                    if (element == null)
                    {
                        return false;
                    }

                    // find the existing attribute
                    var attribute = element.Attribute(templatePropertyName);

                    // save new value
                    if (attribute != null)
                    {
                        // The attribute is found by the property name and its value read by
                        // reflection from a public property of the same name on info's runtime
                        // type. An attribute missing from the file is not added, yet the file is
                        // still rewritten below; a null property value makes ToString throw,
                        // surfacing as FrameworkException.
                        var property = info.GetType().GetProperty(templatePropertyName);

                        if (property != null)
                        {
                            var value = property.GetValue(info, null);

                            attribute.Value = value.ToString();
                        }
                    }

                    // Written to the path for info's current name and type, so on a rename the
                    // content read from previousName lands in the new-name file.
                    this.SaveDocumentToFile(document, this.GetXmlFilePath(info.Name, info.Type));
                }

                // find the directory entry
                var directoryEntry = this.FindTemplateDirectoryEntry(info.EntityId);
                // A fresh entry built from info already carries every property, so no property
                // branch is needed and the method returns at once.
                if (directoryEntry == null)
                {
                    // The entry doesn't exist, add it
                    this.AddTemplateToDirectory(info);
                    return true;
                }

                if (templatePropertyName == TemplateInfo.IsDefaultPropertyName)
                {
                    // Only this entry changes; other entries keep any IsDefault flag they already
                    // have.
                    directoryEntry.IsDefault = info.IsDefault;
                }
                else if (templatePropertyName == TemplateInfo.IsFavoritePropertyName)
                {
                    directoryEntry.IsFavorite = info.IsFavorite;
                }
                else if (templatePropertyName == TemplateInfo.NamePropertyName)
                {
                    // Renaming is for user-defined templates only, as the read above shows. The
                    // old-name file is removed before the index entry takes the new name, unless
                    // the name is unchanged but for case: that file is the one just saved.
                    if (StringUtil.CompareNoCase((string)directoryEntry.Name, (string)info.Name) != 0)
                    {
                        File.Delete(Path.Combine(this.userDefinedTemplatePath, (string)directoryEntry.Name + ".xml"));
                    }
                    directoryEntry.Name = info.Name;
                }
                else if (templatePropertyName == TemplateInfo.PageCountPropertyName)
                {
                    directoryEntry.PageCount = info.PageCount;
                }
                else if (templatePropertyName == TemplateInfo.ThumbnailPropertyName)
                {
                    // The entry gets its own copy of the bytes, not the same array; a null
                    // info.Thumbnail throws and is rethrown as FrameworkException.
                    directoryEntry.Thumbnail = new byte[info.Thumbnail.Length];
                    Buffer.BlockCopy(info.Thumbnail, 0, directoryEntry.Thumbnail, 0, info.Thumbnail.Length);
                }

                this.UpdateDirectoryEntry(directoryEntry);
            }
            catch (Exception ex)
            {
                throw new FrameworkException(ex.Message);
            }

            return true;
        }

        /// <summary>
        /// Writes the whole document through the injected factory. Returns false only for a null
        /// document or an empty path; a write failure is logged, the writer closed and disposed,
        /// and FrameworkException thrown, so callers never see false for an I/O error.
        /// </summary>
        public bool SaveDocumentToFile(XDocument document, string path)
        {
            if (document == null || string.IsNullOrEmpty(path))
            {
                return false;
            }

            TextWriter textWriter = null;
            try
            {
                textWriter = this.textReaderWriterFactory.CreateTextWriter(path, false);
                document.Save(textWriter);
                textWriter.Close();
                textWriter.Dispose();
                return true;
            }
            catch (Exception ex)
            {
                Logger.Warn("Failed to save Template into file '" + path + "' because " + ex.Message + ".");
                Logger.Warn(ex.StackTrace);

                textWriter?.Close();
                textWriter?.Dispose();
                throw new FrameworkException(ex.Message);
            }
        }

        /// <summary>
        /// Loads a whole file as an XDocument through the factory. Any failure, from opening the
        /// file to parsing bad XML, is logged with the path and rethrown as FrameworkException; it
        /// never returns null.
        /// </summary>
        public XDocument ReadDocumentFromFile(string path)
        {
            TextReader textReader = null;
            try
            {
                textReader = this.textReaderWriterFactory.CreateTextReader(path, false);
                var document = XDocument.Load(textReader);
                textReader.Close();
                textReader.Dispose();
                return document;
            }
            catch (Exception ex)
            {
                Logger.Error("Exception reading file '" + path + "'");
                Logger.Warn(ex.StackTrace);
                textReader?.Close();
                textReader?.Dispose();
                throw new FrameworkException(ex.Message);
            }
        }

        /// <summary>
        /// deletes the <see cref="ITemplateInfo"/> and its associated <see cref="ITemplate"/>
        /// </summary>
        /// <param name="info">The info to delete</param>
        /// <returns>True if the delete operation succeeded, false otherwise</returns>
        public bool Delete(ITemplateInfo info)
        {
            // A null info counts as already deleted and returns true.
            if (info == null)
            {
                return true;
            }

            try
            {
                // delete the file
                var path = this.GetXmlFilePath(info.Name, info.Type);
                try
                {
                    // GetXmlFilePath throws for a type with no folder. File.Delete does not throw
                    // when the file is absent, so a missing template file still lets the index
                    // entry be removed.
                    File.Delete(path);
                }
                catch (Exception exception)
                {
                    throw new FrameworkException(exception.Message);
                }

                // remove it from the directory
                this.DeleteDirectoryEntry(info);
                Logger.Info("Template [" + info.NameString + "] deleted");
            }
            catch (Exception ex)
            {
                throw new FrameworkException(ex.Message);
            }

            // True is the only result for a non-null info; every failure arrives as
            // FrameworkException.
            return true;
        }

        /// <summary>
        /// Removes one entry from the cached index by EntityId and saves the whole index, returning
        /// true even when no entry matched. Only the index changes, never a template file.
        /// </summary>
        private bool DeleteDirectoryEntry(ITemplateInfo info)
        {
            if (info == null)
            {
                return true;
            }

            try
            {
                // open the document
                var document = this.GetRepositoryDirectory();

                // remove the element
                var element = document.Element("TemplateRepository")?.Elements().SingleOrDefault(e =>
                {
                    // The attribute is parsed as a Guid, so any format new Guid accepts will
                    // match, unlike the text comparison in FindTemplateDirectoryEntry; a malformed
                    // value throws FormatException, and SingleOrDefault throws if two elements
                    // carry the same EntityId.
                    var attribute = e.Attribute("EntityId");

                    // ReSharper disable once ReplaceWithSingleAssignment.True
                    return attribute != null && new Guid(attribute.Value).Equals(info.EntityId);
                });
                element?.Remove();

                // save the document
                return this.SaveDocumentToFile(document, this.repositoryDirectoryFilePath);
            }
            catch (Exception ex)
            {
                throw new FrameworkException(ex.Message);
            }
        }

        private XDocument GetTemplateXml(ITemplateInfo info, bool createNewIfNotFound)
        {
            return this.GetTemplateXml(info.Name, info.Type, createNewIfNotFound);
        }

        /// <summary>
        /// Returns the parsed file for the name and type, a fresh document already written to disk
        /// when the file is missing and createNewIfNotFound is set, or null otherwise.
        /// </summary>
        private XDocument GetTemplateXml(string templateName, TemplateType type, bool createNewIfNotFound)
        {
            XDocument document = null;
            var path = this.GetXmlFilePath(templateName, type);

            if (File.Exists(path))
            {
                document = this.ReadDocumentFromFile(path);
            }
            else if (createNewIfNotFound)
            {
                document = this.GetNewTemplateXml(templateName, type);
                this.SaveDocumentToFile(document, path);
            }

            return document;
        }

        /// <summary>
        /// Returns an empty Template root with no Version attribute, which SaveTemplate and the
        /// reconcile path treat the same as a version 1.0 file.
        /// </summary>
        private XDocument GetNewTemplateXml(string templateName, TemplateType type)
        {
            var document = new XDocument();
            document.Add(new XElement("Template"));
            return document;
        }

        /// <summary>
        /// Template name plus .xml in the type's folder; example: name Invoice with type Locked
        /// gives lockedTemplatePath joined with Invoice.xml. A type with no folder makes GetXmlPath
        /// return null, and Path.Combine then throws ArgumentNullException.
        /// </summary>
        public string GetXmlFilePath(string templateName, TemplateType type)
        {
            var fileName = templateName + ".xml";
            return Path.Combine(this.GetXmlPath(type), fileName);
        }

        private string GetXmlPath(TemplateType type)
        {
            if (type.Equals(TemplateType.Locked))
            {
                return this.lockedTemplatePath;
            }

            return type.Equals(TemplateType.UserDefined) ? this.userDefinedTemplatePath : null;
        }

        private IEnumerable<TemplateInfo> FetchAll()
        {
            // The three fetch methods return lazy queries over the cached index that run only when
            // enumerated, so callers copy them into lists to fix a snapshot. Each child of the
            // TemplateRepository root becomes a TemplateInfo through TemplateInfoXml.
            return this.GetRepositoryDirectory().Elements("TemplateRepository").Elements().Select(element => TemplateInfoXml.Convert<TemplateInfo>(element));
        }

        private IEnumerable<TemplateInfo> FetchAllLocked()
        {
            // Type is matched against the literal attribute text Locked; an entry without the
            // attribute falls out of both typed lists but stays in FetchAll.
            return this.GetRepositoryDirectory().Elements("TemplateRepository").Elements().Where(element => (string)element.Attribute(TemplateInfoXml.TypeMoniker) == "Locked").Select(element => TemplateInfoXml.Convert<TemplateInfo>(element));
        }

        private IEnumerable<TemplateInfo> FetchAllUserDefined()
        {
            return this.GetRepositoryDirectory().Elements("TemplateRepository").Elements().Where(element => (string)element.Attribute(TemplateInfoXml.TypeMoniker) == "UserDefined").Select(element => TemplateInfoXml.Convert<TemplateInfo>(element));
        }

        /// <summary>
        /// Built only in memory; it reaches disk with the next index write.
        /// </summary>
        private static XDocument CreateRepositoryDirectory()
        {
            var document = new XDocument();
            document.Add(new XElement("TemplateRepository"));

            return document;
        }

        /// <summary>
        /// Replaces the cache from disk. A missing index file gives an empty index; an unreadable
        /// one is logged and also replaced by an empty index in memory.
        /// </summary>
        private void ReadRepositoryDirectory()
        {
            if (!File.Exists(this.repositoryDirectoryFilePath))
            {
                this.repositoryDirectory = CreateRepositoryDirectory();
            }
            else
            {
                try
                {
                    this.repositoryDirectory = this.ReadDocumentFromFile(this.repositoryDirectoryFilePath);
                }
                catch (Exception ex)
                {
                    Logger.Warn("Failed to open filesystem template repository '" + this.repositoryDirectoryFilePath + "' '" + ex.Message + "'; creating a new one.");
                    this.repositoryDirectory = CreateRepositoryDirectory();
                }
            }
        }

        /// <summary>
        /// Writes the cached index back to its file; a null cache means the index was never loaded,
        /// so nothing is written. Failures close the writer and throw FrameworkException.
        /// </summary>
        private void WriteRepositoryDirectory()
        {
            if (this.repositoryDirectory == null)
            {
                return;
            }

            TextWriter textWriter = null;
            try
            {
                textWriter = this.textReaderWriterFactory.CreateTextWriter(this.repositoryDirectoryFilePath, false);
                this.repositoryDirectory.Save(textWriter);
                textWriter.Close();
                textWriter.Dispose();
            }
            catch (Exception ex)
            {
                textWriter?.Close();
                textWriter?.Dispose();
                throw new FrameworkException(ex.Message);
            }
        }

        /// <summary>
        /// Every index access goes through here, so the file is read at most once until
        /// ReadRepositoryDirectory is called again.
        /// </summary>
        private XDocument GetRepositoryDirectory()
        {
            if (this.repositoryDirectory == null)
            {
                this.ReadRepositoryDirectory();
            }

            return this.repositoryDirectory;
        }

        /// <summary>
        /// Appends an entry built from info and rewrites the index, unless an entry with the same
        /// EntityId and Type already exists, in which case that entry is returned and nothing is
        /// written. An entry with the same EntityId but another Type does not stop the append,
        /// leaving two elements with that EntityId.
        /// </summary>
        private TemplateDirectoryEntry AddTemplateToDirectory(ITemplateInfo info)
        {
            if (info == null)
            {
                return null;
            }

            var directoryEntry = this.FindTemplateDirectoryEntry(info.EntityId);
            if (directoryEntry != null && Equals(info.Type, directoryEntry.Type))
            {
                // the path already has a directory entry, return it
                return directoryEntry;
            }

            // add the directory entry
            directoryEntry = new TemplateDirectoryEntry(this.repositoryDirectoryFilePath, info);
            // Elements().First() is the TemplateRepository root of the cached document.
            this.GetRepositoryDirectory().Elements().First().Add(directoryEntry.Convert());

            // save the directory
            this.WriteRepositoryDirectory();
            return directoryEntry;
        }

        /// <summary>
        /// Replaces the index element whose EntityId text equals the entry's id with one built from
        /// the entry's current values, then writes the index. First throws
        /// InvalidOperationException when no element matches; the new element goes at the end of
        /// the root.
        /// </summary>
        private void UpdateDirectoryEntry(TemplateDirectoryEntry directoryEntry)
        {
            if (directoryEntry == null)
            {
                return;
            }

            var targetEntityId = directoryEntry.EntityId.ToString();
            var repositoryDirectory = this.GetRepositoryDirectory();

            repositoryDirectory.Elements("TemplateRepository").Elements().First(x => (string)x.Attribute(TemplateInfoXml.EntityIdMoniker) == targetEntityId).Remove();
            repositoryDirectory.Elements("TemplateRepository").First().Add(directoryEntry.Convert());

            this.WriteRepositoryDirectory();
        }

        /// <summary>
        /// Same replacement keyed on the exact Name attribute text; used when the stored element
        /// still holds an EntityId other than the entry's, so a lookup by id would miss it.
        /// </summary>
        private void UpdateDirectoryEntryByName(TemplateDirectoryEntry directoryEntry)
        {
            if (directoryEntry == null)
            {
                return;
            }

            ShortText targetName = directoryEntry.Name;
            var repositoryDirectory = this.GetRepositoryDirectory();

            repositoryDirectory.Elements("TemplateRepository").Elements().First(x => (string)x.Attribute(TemplateInfoXml.NameMoniker) == (string)targetName).Remove();
            repositoryDirectory.Elements("TemplateRepository").First().Add(directoryEntry.Convert());

            this.WriteRepositoryDirectory();
        }

        /// <summary>
        /// Brings the index entry in line with info and info in line with the index: the entry is
        /// found by EntityId, or failing that by name, and if neither matches nothing changes.
        /// </summary>
        private void UpdateDirectoryEntry(TemplateInfo info)
        {
            var nameUpdate = false;
            if (info == null)
            {
                // there is no thumbnail to update
                return;
            }

            // find the matching entry in the directory
            var directoryEntry = this.FindTemplateDirectoryEntry(info.EntityId);
            if (directoryEntry == null)
            {
                // an ID hasn't been found, have to search by name
                directoryEntry = this.FindTemplateDirectoryEntry((string)info.Name);
                if (directoryEntry == null)
                {
                    return;
                }

                // The entry found by name takes info's id while the element in the index still
                // holds the old one, which is why the write below goes by name.
                directoryEntry.EntityId = info.EntityId;
                nameUpdate = true;
            }

            // Flags flow from the index to info, not the other way, so the index's default and
            // favourite choices survive a reconcile from the file.
            info.IsDefault = directoryEntry.IsDefault;
            info.IsFavorite = directoryEntry.IsFavorite;
            // update the thumbnail
            if (info.Thumbnail?.GetUpperBound(0) > -1)
            {
                // Reached only for a thumbnail with at least one byte: GetUpperBound(0) is -1 for
                // an empty array, and a null thumbnail makes the lifted comparison false, so an
                // empty or missing thumbnail keeps the stored one.
                directoryEntry.Thumbnail = new byte[info.Thumbnail.Length];
                Buffer.BlockCopy(info.Thumbnail, 0, directoryEntry.Thumbnail, 0, info.Thumbnail.Length);
            }

            if (nameUpdate)
            {
                this.UpdateDirectoryEntryByName(directoryEntry);
            }
            else
            {
                // write the directory
                this.UpdateDirectoryEntry(directoryEntry);
            }
        }

        /// <summary>
        /// Compares the EntityId attribute text with entityId.ToString(), the lowercase hyphenated
        /// form, and returns the first match or null. Building each entry through
        /// TemplateDirectoryEntry.Convert also rewrites RepositoryId on the matching cached
        /// elements.
        /// </summary>
        private TemplateDirectoryEntry FindTemplateDirectoryEntry(Guid entityId)
        {
            var matchingEntries = new List<TemplateDirectoryEntry>(this.GetRepositoryDirectory().Elements("TemplateRepository").Elements().Where(element => element.Attribute(TemplateInfoXml.EntityIdMoniker)?.Value == entityId.ToString()).Select(element => TemplateDirectoryEntry.Convert(this.repositoryDirectoryFilePath, element)));
            if (!matchingEntries.Any())
            {
                return null;
            }

            return matchingEntries.First();
        }

        private TemplateDirectoryEntry FindTemplateDirectoryEntry(string templateName)
        {
            // Names are compared through StringUtil.CompareNoCase; an element without the name
            // attribute passes a null value to it. Returns the first match or null.
            var matchingEntries = new List<TemplateDirectoryEntry>(this.GetRepositoryDirectory().Elements("TemplateRepository").Elements().Where(element => StringUtil.CompareNoCase(element.Attribute(TemplateInfoXml.NameMoniker)?.Value, templateName) == 0).Select(element => TemplateDirectoryEntry.Convert(this.repositoryDirectoryFilePath, element)));
            return matchingEntries.Any() ? matchingEntries.First() : null;
        }

        public string GetRepositoryIdFromTemplateDirectoryEntry(Guid entityId)
        {
            // An id with no entry gives null here, and reading RepositoryId then throws
            // NullReferenceException.
            var entry = this.FindTemplateDirectoryEntry(entityId);
            return entry.RepositoryId;
        }

        /// <summary>
        /// The index is reloaded from disk, locked templates are reconciled before user-defined
        /// ones, and the default is settled only after both, so it is picked from the final list.
        /// </summary>
        public void ReconcileAllTemplates()
        {
            Logger.Info("Reconciling Templates");
            // Drops the cache so edits made to the file outside this object are picked up.
            this.ReadRepositoryDirectory();

            this.ReconcileTemplates(TemplateType.Locked);
            this.ReconcileTemplates(TemplateType.UserDefined);
            this.EnsureDefault();

            Logger.Info("Template reconciliation complete");
        }

        private void ReconcileTemplates(TemplateType type)
        {
            // Any type but Locked maps to the user-defined folder here.
            var path = type.Equals(TemplateType.Locked) ? this.lockedTemplatePath : this.userDefinedTemplatePath;

            if (!Directory.Exists(path))
            {
                throw new FrameworkException("Path [" + path + "] does not exist");
            }

            // ReSharper disable once SuggestVarOrType_SimpleTypes
            var fileBasedInfoList = new List<TemplateInfo>(this.GetTemplateInfoList(type));
            // The typed list comes from the index, not from the folder. infoList is a working copy
            // that loses entries as they are dropped, so each duplicate check sees only entries
            // still kept.
            var infoList = new List<TemplateInfo>(fileBasedInfoList);

            // remove invalid directory entries from the list
            foreach (var info in fileBasedInfoList)
            {
                // ReSharper disable once SuggestVarOrType_Elsewhere
                var templateFile = Path.Combine(path, info.NameString + ".xml");
                var hasFile = File.Exists(templateFile);
                // Example: two entries both named Invoice, ids A then B. For A, B is still in
                // infoList, so A is dropped as a duplicate; for B, A is already gone, so B is kept
                // and reconciled.
                var duplicateName = infoList.Find(x => x.Name.Equals(info.Name) && !x.EntityId.Equals(info.EntityId)) != null;

                if (hasFile && !duplicateName)
                {
                    // good entry, need to sincronize it with the file
                    var templateInfo = this.ReconcileTemplate(templateFile);
                    // A null result keeps the old entry both in the index and in infoList.
                    if (templateInfo != null)
                    {
                        infoList.Remove(info);
                        infoList.Add(templateInfo);
                    }
                    continue;
                }

                // A file present means the entry fell out as a duplicate name; otherwise its file
                // is missing. Only the index entry is removed, never the file.
                this.RemoveTemplate(info, hasFile ? TemplateRemoveReason.Duplicate : TemplateRemoveReason.Missing);
                infoList.Remove(info);
            }

            // Second pass: every *.xml file in the folder with no index entry of that name, of
            // either type, is added as a new template.
            var directoryXmlFileExisted = new List<string>(Directory.EnumerateFiles(path, TemplateFileExtension));
            foreach (var source in directoryXmlFileExisted)
            {
                if (source.Equals(DirectoryName))
                {
                    continue;
                }

                // The file name without its extension is the template name looked up in the index.
                var id = Path.GetFileNameWithoutExtension(source);
                // see if there's an info matching the file, if not, add a new info
                if (this.FindTemplateDirectoryEntry(id) == null)
                {
                    this.AddTemplate(path, source, type);
                }
            }
        }

        /// <summary>
        /// Logs why the entry is going, then removes only its index entry; the template file stays
        /// on disk.
        /// </summary>
        private void RemoveTemplate(ITemplateInfo info, TemplateRemoveReason reason)
        {
            switch (reason)
            {
                case TemplateRemoveReason.Missing:
                    Logger.Info("TemplateInfo [" + info.NameString + "] found with no matching file, removing TemplateInfo");
                    break;

                case TemplateRemoveReason.Duplicate:
                    Logger.Info("Duplicate TemplateInfo found for [" + info.NameString + "] (Name), removing TemplateInfo");
                    break;
            }

            // remove the directory entry for the template
            this.DeleteDirectoryEntry(info);
        }

        /// <summary>
        /// Reads one template file, refreshes its thumbnail and syncs its index entry from it
        /// through UpdateDirectoryEntry, returning the new TemplateInfo or null. A thumbnail
        /// failure returns null; any other failure is logged and returns whatever was built by
        /// then, so a failure after the info was created still returns it.
        /// </summary>
        public TemplateInfo ReconcileTemplate(string templateFile)
        {
            TemplateInfo templateInfo = null;
            var templateName = Path.GetFileNameWithoutExtension(templateFile);

            Logger.Info("Reconciling Template [" + templateName + "]");

            try
            {
                // The root must be the Template element; any other root gives null, and null is
                // returned.
                var element = this.ReadDocumentFromFile(templateFile).Element("Template");

                if (element != null)
                {
                    using (var template = new Template(new ObjectSource(new XmlDeserializer(element), this.objectFactory)))
                    {
                        try
                        {
                            template.UpdateThumbnail(this.userDefinedTemplatePath, this.lockedTemplatePath, templateFile);
                        }
                        catch (Exception exception)
                        {
                            Logger.Warn(exception.StackTrace);
                            Logger.Warn(string.Format(FailedToLoadTemplateFormat, templateName));
                            return null;
                        }

                        templateInfo = new TemplateInfo(template);

                        // Updates the entry matched by id or by name, and copies the index's
                        // default and favourite flags into templateInfo.
                        this.UpdateDirectoryEntry(templateInfo);

                        var version = element.Attribute("Version")?.Value.Trim();

                        // Files with no Version or 1.0 are rewritten once in the current format;
                        // failures of that rewrite are only logged.
                        if (string.IsNullOrEmpty(version) || version == "1.0")
                        {
                            // one time change to update it on load
                            this.SaveTemplateToFixNameSpaceChange(template, templateInfo, templateFile);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Warn("Exception detected, skipping Template [" + templateName + "]");
                Logger.Warn(ex.StackTrace);
            }

            return templateInfo;
        }

        /// <summary>
        /// add a <see cref="Template"/> to the repository
        /// </summary>
        /// <param name="templatePath">The path to where the <see cref="Template"/> is stored</param>
        /// <param name="fileName">The filename to add as a new <see cref="Template"/></param>
        /// <param name="type">The <see cref="TemplateType"/> to create the template as</param>
        private void AddTemplate(string templatePath, string fileName, TemplateType type)
        {
            // Indexes one file found during reconcile. fileName comes from
            // Directory.EnumerateFiles and so already includes the folder; Path.Combine returns it
            // unchanged when it is rooted.
            try
            {
                var path = Path.Combine(templatePath, fileName);
                var element = this.ReadDocumentFromFile(path).Element("Template");

                // When the index file, which sits in the user-defined folder, reaches here, its
                // TemplateRepository root gives null and it is skipped.
                if (element == null)
                {
                    return;
                }

                Logger.Info($"Template [{fileName}] found, creating new TemplateInfo");

                using (var template = new Template(new ObjectSource(new XmlDeserializer(element), this.objectFactory)))
                {                    
                    // ensure the template type is changed if migrating from user defined to Lock 
                    if (Equals(type, TemplateType.UserDefined) && Equals(template.Type, TemplateType.Locked))
                    {
                        // The folder decides the type: a Locked template found in the user-defined
                        // folder is indexed as UserDefined.
                        template.Type = TemplateType.UserDefined;
                    }

                    // An EntityId already in the index means this file repeats a known template;
                    // it is replaced by a copy made through the Template copy constructor and
                    // saved afresh.
                    if (this.FindTemplateDirectoryEntry(template.EntityId) != null)
                    {
                        // the entry already exists, but this is a duplicate so re-apply all data w/ a new guid to fix the template
                        using (var templateCopy = new Template(template))
                        {
                            var info = new TemplateInfo(templateCopy);
                            try
                            {
                                // The original file is deleted first; SaveTemplate then writes the
                                // copy under info's name and type and adds or updates its index
                                // entry, and AddTemplateToDirectory appends only if no entry with
                                // that id and type exists by then.
                                File.Delete(Path.Combine(templatePath, fileName));
                                this.SaveTemplate(templateCopy, info);
                                this.AddTemplateToDirectory(info);
                            }
                            finally
                            {
                                // Disposed in finally so the info is released even when the save
                                // throws; the outer catch then logs and skips the file.
                                info?.Dispose();
                            }
                        }
                        return;
                    }

                    // new template, save it as an info and update the directory
                    template.UpdateThumbnail(this.userDefinedTemplatePath, this.lockedTemplatePath, path);
                    
                    // Appended to the index with every value from the freshly read template.
                    var templateInfo = new TemplateInfo(template);
                    try
                    {
                        // ReSharper disable once ObjectCreationAsStatement
                        this.AddTemplateToDirectory(templateInfo);

                        // Files with no Version or 1.0 are rewritten once; fileName is the full
                        // path of the file read above.
                        var version = element.Attribute("Version")?.Value;
                        if (string.IsNullOrEmpty(version) || version == "1.0")
                        {
                            // one time change to update it on load
                            this.SaveTemplateToFixNameSpaceChange(template, templateInfo, fileName);
                        }
                    }
                    finally
                    {
                        templateInfo?.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure skips just this file, so one bad file does not stop reconciliation.
                Logger.Warn(ex, "Exception detected; skipping file '" + fileName + "'");
            }
        }

        /// <summary>
        /// Picks a default only when no listed template carries the flag; an existing default, or
        /// several, are left as they are. The list is file-checked, so entries whose file is
        /// missing play no part.
        /// </summary>
        private void EnsureDefault()
        {
            // ReSharper disable once SuggestVarOrType_SimpleTypes
            var infoList = new List<TemplateInfo>(this.GetTemplateInfoList(false)); // skip forcing a default, we will do it now
            if (infoList.Count == 0)
            {
                return;
            }

            var defaultTemplate = infoList.FirstOrDefault(t => t.IsDefault);
            if (defaultTemplate == null)
            {
                // nothing is marked as default
                infoList.Sort(TemplateInfoListCompare); // sort in ascending alphabetical order
                // Locked templates win, then name order. Example: Zeta (Locked), Alpha
                // (UserDefined) and Beta (Locked) sort to Alpha, Beta, Zeta, and Beta becomes the
                // default; with no Locked entry, Alpha would.
                defaultTemplate = infoList.FirstOrDefault(t => t.Type.Equals(TemplateType.Locked)) ?? infoList.First();
                defaultTemplate.IsDefault = true;
                // Saved as the default flag itself: UpdateDirectoryEntry would take the flag back
                // from the index.
                this.Save(defaultTemplate, TemplateInfo.IsDefaultPropertyName);
            }

            // Every info read for this check is disposed once the default is settled, and the list
            // is emptied.
            this.DisposeInfoList(infoList);
        }

        private void DisposeInfoList(List<TemplateInfo> infoList)
        {
            infoList.ForEach(info => info.Dispose());
            infoList.Clear();
        }

        /// <summary>
        /// Comparison for List.Sort: nulls sort first, the rest by NameString through
        /// string.CompareTo, which is culture-sensitive.
        /// </summary>
        private static int TemplateInfoListCompare(TemplateInfo infoA, TemplateInfo infoB)
        {
            if (infoA == null && infoB == null)
            {
                return 0;
            }

            if (infoA == null)
            {
                return -1;
            }

            if (infoB == null)
            {
                return 1;
            }

            return infoA.NameString.CompareTo(infoB.NameString);
        }
        
        /// <summary>
        /// An index entry: a TemplateInfo that converts to and from a TemplateInfo element of the
        /// index, always deriving RepositoryId as the Name attribute plus .xml. Example: Name
        /// Quarterly gives RepositoryId Quarterly.xml.
        /// </summary>
        private class TemplateDirectoryEntry : TemplateInfo
        {
            private const string ElementMoniker = "TemplateInfo";
            private const string RepositoryIdMoniker = "RepositoryId";
            private const string NameMoniker = "Name";
            private readonly string fullPath;

            public TemplateDirectoryEntry(string repositoryPath, ITemplateInfo info)
                : this(repositoryPath, CreateUniqueFileName(info.Name), info)
            {
            }

            public TemplateDirectoryEntry(string repositoryPath, string fileName, ITemplateInfo info) : base(info)
            {
                // fullPath joins the index file's folder with the file name; every caller passes
                // the index file path as repositoryPath.
                this.fullPath = Path.Combine(Path.GetDirectoryName(repositoryPath), fileName);
            }

            public TemplateDirectoryEntry(string repositoryPath, string fileName)
            {
                this.fullPath = Path.Combine(Path.GetDirectoryName(repositoryPath), fileName);
            }

            public XElement Convert()
            {
                // TemplateInfoXml.Convert fills a new TemplateInfo element from this entry; the
                // Name attribute must be present or the lookup below throws
                // NullReferenceException.
                var element = TemplateInfoXml.Convert(new XElement(ElementMoniker), this);

                // append the xml file name using the RepositoryIdMoniker; the file name comes from the name moniker, but the storage attribute is called Repository Id
                var fileString = $"{element.Attribute(NameMoniker).Value}.xml";
                // Any RepositoryId the entry already held is overwritten, so a rename through Name
                // also renames the stored file name.
                element.SetAttributeValue(RepositoryIdMoniker, fileString);

                return element;
            }

            /// <summary>
            /// Builds an entry from an index element. It writes RepositoryId onto the passed
            /// element itself before reading it, so the cached index changes in memory; a missing
            /// Name attribute throws NullReferenceException.
            /// </summary>
            public static TemplateDirectoryEntry Convert(string repositoryPath, XElement element)
            {
                var fileString = $"{element.Attribute(NameMoniker).Value}.xml";
                element.SetAttributeValue(RepositoryIdMoniker, fileString);
                return TemplateInfoXml.Convert<TemplateDirectoryEntry>(new TemplateDirectoryEntry(repositoryPath, fileString), element);
            }

            /// <summary>
            /// The file name is the template name plus .xml, with nothing added to set it apart
            /// from other files.
            /// </summary>
            private static string CreateUniqueFileName(string templateName)
            {
                return $"{templateName}.xml";
            }
        }
    }
}
