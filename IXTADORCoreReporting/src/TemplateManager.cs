/*
 * Keeps a name-sorted in-memory list of template infos read from a filesystem template repository
 * and tracks which entry is the default, together with a template loaded for it. Saves, copies,
 * renames, deletes and favorite or default flag changes go to the repository first, and the list
 * is updated only after that. Initialize must run first because it creates the repository and does
 * the first load; until then loading does nothing and the list stays empty. Reading the list while
 * it is empty starts a reload. Replaced or removed TemplateInfo and Template instances are
 * disposed, and listeners are told through the TemplateAdded, TemplateChanged and TemplateDeleted
 * events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using ValbeLia.IxtadorCore;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Repositories;
using ValbeLia.IxtadorCoreReporting.Data;
using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Model;
using ValbeLia.IxtadorCoreReporting.Properties;
using NLog;

namespace ValbeLia.IxtadorCoreReporting
{
	internal class TemplateManager : ITemplateManager
	{
		/// <summary>
		/// Handlers receive the affected info and a CollectionChangeAction: Add from
		/// RefreshListInfo, Refresh for changes, Remove for deletions.
		/// </summary>
		public delegate void TemplateChangedEventHandler(object sender, TemplateEventArgs e);

		/// <summary>
		/// Raised after the repository delete and the list removal, but before the info is
		/// disposed. Handlers can read the info but must not keep it.
		/// </summary>
		public event TemplateChangedEventHandler TemplateDeleted;

		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Makes LoadTemplateInfoList do nothing after a completed load. Initialize and the list
		/// getter set it back to false to force a reload.
		/// </summary>
		private bool templatesLoaded;
		/// <summary>
		/// After loads and refreshes this list is sorted by NameString through TemplateInfoSort.
		/// Its entries are disposed when they are replaced or removed.
		/// </summary>
		private List<ITemplateInfo> templateInfoList;
		private ITemplateRepository repository;
		private IReportConfiguration configuration;
		private IReportingConfiguration reportingConfiguration;
		private ITemplateInfo defaultTemplateInfo;
		/// <summary>
		/// A template loaded through GetTemplateFromInfo for defaultTemplateInfo; the
		/// DefaultTemplate setter disposes the previous one.
		/// </summary>
		private ITemplate defaultTemplate;
		/// <summary>
		/// Log message formats; {0} takes the template name.
		/// </summary>
		private const string saveTemplateFormat = "Save Template [{0}]";
		private const string deleteTemplateFormat = "Delete Template [{0}]";
		private const string CopyTemplateFormat = "Copying Template [{0}]";

		public TemplateChangedEventManager TemplateEventManager { get; private set; }

		public TemplateManager()
		{
			templateInfoList = new List<ITemplateInfo>();
			TemplateEventManager = new TemplateChangedEventManager(this);
		}

		/// <summary>
		/// An empty list is treated as not loaded. Each read of an empty list runs
		/// LoadTemplateInfoList again, which does nothing while no repository exists, so the getter
		/// can return an empty list.
		/// </summary>
		public List<ITemplateInfo> TemplateInfoList
		{
			get
			{
				if (templateInfoList == null)
				{
					templateInfoList = new List<ITemplateInfo>();
				}

				if (templateInfoList.Count == 0)
				{
					templatesLoaded = false;
					LoadTemplateInfoList();
				}
				return templateInfoList;
			}
			// When a different list is assigned, every TemplateInfo in the old list is disposed
			// and the old list is cleared. Assigning the same list keeps its entries. In both
			// cases the default is chosen again from the new contents.
			set
			{
				List<ITemplateInfo> oldList = templateInfoList;
				templateInfoList = value;
				if (!Equals(oldList, value))
				{
					foreach (ITemplateInfo info in oldList)
					{
						(info as TemplateInfo)?.Dispose();
					}

					oldList?.Clear();
				}

				SetupDefaultTemplateAndTemplateInfo();
			}
		}

		public ITemplateInfo DefaultTemplateInfo
		{
			get { return defaultTemplateInfo; }
			// A different value disposes the previous info if it is a TemplateInfo. Delete and
			// SetDefault set the field directly when the old info must stay usable in the list.
			set
			{
				ITemplateInfo oldInfo = defaultTemplateInfo;
				defaultTemplateInfo = value;
				if (!Equals(oldInfo, value))
				{
					(oldInfo as TemplateInfo)?.Dispose();
				}
			}
		}

		public ITemplate DefaultTemplate
		{
			get { return defaultTemplate; }
			// The first assignment only stores the value. Later assignments of a different
			// template dispose the old one if it is a Template; the static Equals also handles
			// null on either side.
			set
			{
				if (defaultTemplate == null)
				{
					defaultTemplate = value;
				}
				else
				{
					ITemplate oldTemp = defaultTemplate;
					defaultTemplate = value;
					if (!Equals(oldTemp, value))
					{
						(oldTemp as Template)?.Dispose();
					}
				}
			}
		}

		public IReportConfiguration ReportConfiguration
		{
			get { return configuration; }
			set { configuration = value; }
		}

		public IReportingConfiguration ReportingConfiguration
		{
			get { return reportingConfiguration; }
			private set { reportingConfiguration = value; }
		}

		/// <summary>
		/// Passed to the repository in Initialize along with the directory paths.
		/// </summary>
		public IObjectFactory ReportObjectFactory
		{
			get;
			private set;
		}

		public IComponentFactory ComponentFactory
		{
			get;
			private set;
		}

		/// <summary>
		/// With an empty list, both defaults are disposed and cleared. Otherwise the first listed
		/// entry flagged IsDefault wins; since the list is sorted, that is the first by name.
		/// Failing that, the first Locked entry is used, then the first entry of any kind. For
		/// example, for [A user-defined, B locked, C locked] with no flag set, B is chosen. Its
		/// template is loaded through the repository.
		/// </summary>
		private void SetupDefaultTemplateAndTemplateInfo()
		{
			if (templateInfoList.Count == 0)
			{
				// No templates found on machine
				if (defaultTemplateInfo != null)
				{
					(defaultTemplateInfo as TemplateInfo)?.Dispose();
					defaultTemplateInfo = null;
				}

				if (defaultTemplate != null)
				{
					(defaultTemplate as Template)?.Dispose();
					defaultTemplate = null;
				}

				return;
			}

			bool defaultTemplateInfoSet = false;
			if (templateInfoList.Count > 0)
			{
				foreach (ITemplateInfo templateInfo in TemplateInfoList)
				{
					if (templateInfo.IsDefault)
					{
						DefaultTemplateInfo = templateInfo;
						DefaultTemplate = GetTemplateFromInfo(templateInfo);
						defaultTemplateInfoSet = true;
						break;
					}
				}
			}

			if (!defaultTemplateInfoSet)
			{
				if ((TemplateInfoList == null) || (TemplateInfoList.Count == 0))
				{
					DefaultTemplateInfo = null;
					DefaultTemplate = null;
					return;
				}

				ITemplateInfo defaultInfo = TemplateInfoList.FirstOrDefault(t => t.Type == TemplateType.Locked) ?? TemplateInfoList[0];

				// Set temp default
				DefaultTemplateInfo = defaultInfo;
				DefaultTemplate = GetTemplateFromInfo(defaultInfo);
			}
		}

		/// <summary>
		/// Stores the collaborators, builds the repository over the user and locked template
		/// directories, and forces a fresh load. Save, Delete, the flag setters and reconciliation
		/// call the repository directly, so they need this call first.
		/// </summary>
		public void Initialize(IReportConfiguration config, IReportingConfiguration reportingConfig, IObjectFactory reportObjects, IComponentFactory componentFactory)
		{
			ReportConfiguration = config;
			ReportingConfiguration = reportingConfig;
			ReportObjectFactory = reportObjects;
			ComponentFactory = componentFactory;

			ITextReaderWriterFactory textFactory = null;

			textFactory = new CryptoTextReaderWriterFactory();

			repository = new FilesystemTemplateRepository(reportingConfig.TemplateRepositoryDirectoryPath, reportingConfig.LockedTemplateRepositoryPath, textFactory, reportObjects);
			templatesLoaded = false;
			LoadTemplateInfoList();
		}

		/// <summary>
		/// Returns a new blank Template when the info is null or has an empty EntityId; otherwise
		/// it loads the template from the repository.
		/// </summary>
		public ITemplate GetTemplateFromInfo(ITemplateInfo info)
		{
			return info != null && !info.EntityId.Equals(Guid.Empty) ? this.repository.GetTemplate(info, false) : new Template();
		}

		/// <summary>
		/// Matches on both EntityId and name text and returns null when nothing matches. It reads
		/// the field, so it never starts a reload.
		/// </summary>
		public ITemplateInfo GetInfoFromTemplate(ITemplate template)
		{
			return templateInfoList.FirstOrDefault(t => t.EntityId == template.EntityId && Equals(t.Name.ToString(), template.Name));
		}

		public event TemplateChangedEventHandler TemplateAdded;

		public event TemplateChangedEventHandler TemplateChanged;

		public IEnumerable<ITemplateInfo> GetTemplateInfoList() => TemplateInfoList;

		/// <summary>
		/// The list is read when the method is called, but the filter by type runs only when the
		/// result is enumerated.
		/// </summary>
		public IEnumerable<ITemplateInfo> GetTemplateInfoList(TemplateType type) => 
			from x in this.TemplateInfoList
			where x.Type == type
			select x;

		/// <summary>
		/// Disposes and clears the current entries, fills the list from the repository, sorts it,
		/// and picks the default. The loaded flag is set only at the end, so if the repository call
		/// throws, the next call tries again.
		/// </summary>
		public void LoadTemplateInfoList()
		{
			if (templatesLoaded)
			{
				return;
			}

			if (repository == null)
			{
				return;
			}

			if ((templateInfoList.Count > 0))
			{
				foreach (var templateInfo in templateInfoList)
				{
					(templateInfo as TemplateInfo)?.Dispose();
				}

				templateInfoList.Clear();
			}

			// Get all templates in the template directory
			templateInfoList.AddRange(repository.GetTemplateInfoList(true));
			templateInfoList.Sort(TemplateInfoSort);

			// Find the default template.
			SetupDefaultTemplateAndTemplateInfo();

			templatesLoaded = true;
		}

		/// <summary>
		/// string.Compare is culture-sensitive and case-sensitive here, and a null name sorts
		/// before any other name.
		/// </summary>
		private static int TemplateInfoSort(ITemplateInfo infoA, ITemplateInfo infoB)
		{
			return string.Compare(infoA.NameString, infoB.NameString);
		}

		/// <summary>
		/// A null template returns false, where the two-argument overload throws instead. If no
		/// listed info matches, null is passed on, and that overload creates a new info.
		/// </summary>
		public bool Save(ITemplate template)
		{
			if (template == null)
			{
				return false;
			}

			ITemplateInfo info = GetInfoFromTemplate(template);
			if (info != null)
			{
				info.PageCount = template.Pages.Count;
			}

			return Save(template, info);
		}

		/// <summary>
		/// First SaveChanges stores the template's own content, then the repository stores the
		/// template with its info. Only after both succeed are change flags reset, the thumbnail
		/// copied and the list refreshed. If either step fails and the template had no thumbnail at
		/// entry, its name is cleared. A SaveChanges error is logged and shown in a message box; a
		/// repository failure just returns false.
		/// </summary>
		public bool Save(ITemplate template, ITemplateInfo info)
		{
			if (template == null)
			{
				throw new FrameworkException(Resources.CantSaveInvalidTemplate);
			}

			bool thumbNailIsNull = template.Thumbnail == null;

			Logger.Info(string.Format(saveTemplateFormat, template.Name));
			// This saves header and page info and all constituents.
			try
			{
				template.SaveChanges();
			}
			catch (Exception e)
			{
				if (thumbNailIsNull)
				{
					template.ClearName();
				}
				Logger.Error(e);

				MessageBox.Show(e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Information);
				return false;
			}

			// Create a new info when one isn't provided.
			bool newInfo = false;
			if (info == null)
			{
				// If the repository save fails, this info is disposed below; otherwise
				// RefreshListInfo takes it into the list.
				info = new TemplateInfo(template);
				newInfo = true;
			}

			if (!repository.SaveTemplate(template, info))
			{
				if (thumbNailIsNull)
				{
					template.ClearName();
				}

				// Clean up the new info instance prior to exit.
				if (newInfo)
				{
					((TemplateInfo) info).Dispose();
				}

				return false;
			}

#pragma warning disable 612
			// Suppresses the obsolete-member warning for this call.
			template.ResetIsChanged();
#pragma warning restore 612
			// Copied after the save so the listed info shows the template's current thumbnail.
			info.Thumbnail = template.Thumbnail;

			RefreshListInfo(info);

			return true;
		}

		/// <summary>
		/// Deletes the template.
		/// </summary>
		/// <param name="info">The info.</param>
		/// <remarks>After deleting a template, if the template being deleted is the default, a different template
		/// is chosen to be as default.  That template will be of type locked if one exists.
		/// If there are no locked templates, the first not being deleted template will be made default. </remarks>
		public void Delete(ITemplateInfo info)
		{
			if (info == null)
			{
				return;
			}

			Logger.Info(string.Format(deleteTemplateFormat, info.Name.ToString()));
			if (info.IsDefault)
			{
				// The new default is chosen and saved before the repository delete, and SetDefault
				// raises TemplateChanged before TemplateDeleted is raised.
				ITemplateInfo newDefaultInfo = TemplateInfoList.FirstOrDefault(t => t.Type.Equals(TemplateType.Locked) && t.EntityId != info.EntityId);
				newDefaultInfo = newDefaultInfo ?? TemplateInfoList.FirstOrDefault(t => t.EntityId != info.EntityId);
				SetDefault(newDefaultInfo);
				// With no template left there is no default; the deleted info is disposed below.
				if (newDefaultInfo == null)
				{
					defaultTemplateInfo = null;
					DefaultTemplate = null;
				}
			}
			repository.Delete(info);

			TemplateInfoList.Remove(info);
			TemplateDeleted?.Invoke(this, new TemplateEventArgs {TemplateInfo = info, Action = CollectionChangeAction.Remove});
			(info as TemplateInfo)?.Dispose();
		}

		/// <summary>
		/// If the source has no thumbnail, one is built first from the locked or user directory
		/// that matches the info's type. The copy is always UserDefined. It gets a new name only
		/// when getUniqueName is set and the name already exists ignoring case: copying "Audio"
		/// while "Audio" is listed gives "Audio - Copy(1)". Save inserts the copy's info and raises
		/// TemplateAdded. That info is returned whatever Save returns.
		/// </summary>
		public ITemplateInfo CopyTemplate(ITemplate template, ITemplateInfo info, bool getUniqueName)
		{
			if (template == null || info == null)
			{
				return null;
			}

			Logger.Info(string.Format(CopyTemplateFormat, template.Name));
			TemplateInfo newTempInfo;
			if (template.Thumbnail == null)
			{
				string thumbNailPath = Equals(info.Type, TemplateType.Locked) ? Path.Combine(reportingConfiguration.LockedTemplateRepositoryPath, info.RepositoryId) : Path.Combine(reportingConfiguration.TemplateRepositoryDirectoryPath, info.RepositoryId);
				template.UpdateThumbnail(reportingConfiguration.TemplateRepositoryDirectoryPath, reportingConfiguration.LockedTemplateRepositoryPath, thumbNailPath);
			}

			using (Template newTemplate = new Template(template))
			{
				if (getUniqueName && TemplateInfoList.Any(t => string.Compare(t.NameString, newTemplate.Name, true) == 0))
				{
					newTemplate.Name = GetUniqueTemplateName(newTemplate.Name);
				}

				newTemplate.Type = TemplateType.UserDefined;
				newTempInfo = new TemplateInfo(newTemplate);
				Save(newTemplate, newTempInfo);
				newTemplate.Dispose();
			}

			return newTempInfo;
		}

		/// <summary>
		/// Writes only the IsFavorite property to the repository, then copies the flag to every
		/// listed TemplateInfo with the same id and name, in case info is a separate object.
		/// TemplateChanged is raised for newSelectedTemplateInfo when one is given. Otherwise it is
		/// raised for info, unless isLastElementInFavoriteList is set, in which case no event is
		/// raised.
		/// </summary>
		public void SetFavorite(ITemplateInfo info, ITemplateInfo newSelectedTemplateInfo = null, bool isLastElementInFavoriteList = false)
		{
			if (info == null)
			{
				return;
			}

			repository.Save(info, TemplateInfo.IsFavoritePropertyName, null);
			info.ResetIsChanged(TemplateInfo.IsFavoritePropertyName);

			foreach (var ti in TemplateInfoList)
			{
				var templateInfo = ti as TemplateInfo;
				if (templateInfo != null && Equals(templateInfo.EntityId, info.EntityId) && Equals(templateInfo.Name, info.Name))
				{
					templateInfo.IsFavorite = info.IsFavorite;
				}
			}

			if (newSelectedTemplateInfo != null)
			{
				TemplateChanged?.Invoke(this, new TemplateEventArgs {TemplateInfo = newSelectedTemplateInfo, Action = CollectionChangeAction.Refresh});
			}
			else
			{
				if (!isLastElementInFavoriteList)
				{
					TemplateChanged?.Invoke(this, new TemplateEventArgs {TemplateInfo = info, Action = CollectionChangeAction.Refresh});
				}
			}
		}

		/// <summary>
		/// Does nothing if the info is already the default. Otherwise it saves the flag for info,
		/// then clears and saves the flag on each listed entry with a different id that was marked
		/// default. This leaves at most one flagged id.
		/// </summary>
		public void SetDefault(ITemplateInfo info)
		{
			if (info == null)
			{
				return;
			}

			if (!info.IsDefault)
			{
				info.IsDefault = true;
				repository.Save(info, TemplateInfo.IsDefaultPropertyName, null);
				info.ResetIsChanged(TemplateInfo.IsDefaultPropertyName);

				foreach (ITemplateInfo templateInfo in TemplateInfoList)
				{
					if (templateInfo.EntityId != info.EntityId)
					{
						if (templateInfo.IsDefault)
						{
							templateInfo.IsDefault = false;
							repository.Save(templateInfo, TemplateInfo.IsDefaultPropertyName, null);
						}
					}
				}

				// The field is set directly, since the previous default stays listed and must not be
				// disposed.
				defaultTemplateInfo = info;
				DefaultTemplate = GetTemplateFromInfo(info);
				TemplateChanged?.Invoke(this, new TemplateEventArgs {TemplateInfo = info, Action = CollectionChangeAction.Refresh});
			}
		}

		/// <summary>
		/// Only Template instances are handled. It looks for the listed info with the same id and
		/// name and makes it the default; if none matches, nothing happens.
		/// </summary>
		public void SetDefault(ITemplate template)
		{
			if (template == null)
			{
				return;
			}

			Template template1 = template as Template;
			if (template1 == null)
			{
				return;
			}

			string templateName = template1.Name;
			Guid templateId = template1.EntityId;
			foreach (ITemplateInfo templateInfo in TemplateInfoList)
			{
				if (Equals(templateInfo.EntityId, templateId) && Equals(templateInfo.Name.ToString(), templateName))
				{
					SetDefault(templateInfo);
					break;
				}
			}
		}

		/// <summary>
		/// info already carries the new name and oldName is the previous one. An unchanged name
		/// returns true with no work; the check is ordinal and case-sensitive. A name used by
		/// another id, ignoring case, is rejected.
		/// </summary>
		public bool UpdateName(ITemplateInfo info, string oldName)
		{
			if (info == null || string.IsNullOrEmpty(oldName))
			{
				return false;
			}

			if (info.NameString.Equals(oldName))
			{
				return true;
			}

			// Prevent duplicate names.
			bool nameFound = TemplateInfoList.Any(t => t.EntityId.Equals(info.EntityId) == false && string.Compare(t.Name, info.Name, true) == 0);
			if (nameFound)
			{
				return false;
			}

			// A template file that can't be renamed, such as a locked one, fails the rename.
			if (!repository.Save(info, TemplateInfo.NamePropertyName, oldName))
			{
				return false;
			}

			// After the rename, RepositoryId is read again from the repository, and the change
			// flags for both properties are cleared.
			info.RepositoryId = repository.GetRepositoryIdFromTemplateDirectoryEntry(info.EntityId);
			info.ResetIsChanged(TemplateInfo.NamePropertyName);
			info.ResetIsChanged(TemplateInfo.RepositoryIdPropertyName);

			RefreshListInfo(info);
			return true;
		}

		/// <summary>
		/// Without an info, the name is checked against every listed entry, and a temporary info
		/// built from the template holds the new name; it is disposed before returning. With an
		/// info, only entries with other ids count as a clash. The name is set on both objects only
		/// when there is no clash, and the result says whether that happened.
		/// </summary>
		private bool SetTemplateName(ITemplate template, ITemplateInfo info, string name)
		{
			var tmpinfo = info;
			ITemplateInfo newinfo = null;
			bool setNewName = false;

			// Do some checks.
			bool nameExists;
			if (tmpinfo == null)
			{
				nameExists = TemplateNameExists(name);
				newinfo = new TemplateInfo(template);
				tmpinfo = newinfo;
			}
			else
			{
				nameExists = DuplicateNameExists(tmpinfo, name);
			}

			if (!nameExists)
			{
				tmpinfo.Name = new ShortText(name);
				template.Name = name;
				setNewName = true;
			}

			(newinfo as IDisposable)?.Dispose();
			return setNewName;
		}

		/// <summary>
		/// For a template that has no info yet: any listed name that matches, ignoring case, blocks
		/// the rename.
		/// </summary>
		public bool SetNewTemplateName(ITemplate template, string name)
		{
			return SetTemplateName(template, null, name);
		}

		/// <summary>
		/// Decodes encoded image bytes into a WPF BitmapImage that no longer depends on the stream.
		/// </summary>
		public static BitmapImage ConvertEncodedBitmapToImageSource(byte[] encodedImage, System.Windows.Size size)
		{
			BitmapImage customImageWithStream = new BitmapImage();
			using (MemoryStream stream = new MemoryStream(encodedImage))
			{
				customImageWithStream.BeginInit();
				customImageWithStream.CacheOption = BitmapCacheOption.OnLoad;
				// The image is decoded during EndInit with the load cache option, so the
				// stream can be disposed afterwards.
				customImageWithStream.StreamSource = stream;
				customImageWithStream.EndInit();
				stream.Close();
				stream.Dispose();
			}

			return customImageWithStream;
		}

		public string GetUniqueTemplateName(string templateName)
		{
			string newTemplate;
			string prefixStr = templateName;
			int index = 1;
			int offset = templateName.IndexOf(" - Copy(");
			if (offset > -1)
			{
				int first = offset + " - Copy(".Length;
				// When a " - Copy(" marker is followed by a closing parenthesis, the numbering
				// resumes after the existing number and the marker is not repeated, so "Audio -
				// Copy(2)" yields "Audio - Copy(3)" rather than "Audio - Copy(2) - Copy(1)". Text
				// between the parentheses that is no 16-bit integer is kept as part of the name.
				int last = templateName.IndexOf(")", offset);
				if (last > -1 && short.TryParse(templateName.Substring(first, last - first), out short number))
				{
					prefixStr = templateName.Substring(0, offset);
					index = number;
					index++;
				}
			}

			// Tries numbers upward until no listed name matches. "Report" with "Report - Copy(1)"
			// already listed tries 1, then returns "Report - Copy(2)".
			do
			{
				newTemplate = $"{prefixStr} - Copy({index++})";
			}
			while (TemplateInfoList.Any(t => t.Name == newTemplate));

			return newTemplate;
		}

		public bool DuplicateNameExists(ITemplateInfo info)
		{
			return DuplicateNameExists(info, info.NameString);
		}

		/// <summary>
		/// Entries with the same id as info are skipped, so a template is never counted as clashing
		/// with its own name. The comparison ignores case.
		/// </summary>
		public bool DuplicateNameExists(ITemplateInfo info, string name)
		{
			return TemplateInfoList.Any(t => t.EntityId.Equals(info.EntityId) == false && string.Compare(t.Name, name, true) == 0);
		}

		/// <summary>
		/// Counts any entry regardless of id; the comparison ignores case.
		/// </summary>
		public bool TemplateNameExists(string name)
		{
			return TemplateInfoList.Exists(t => string.Compare(t.NameString, name, true) == 0);
		}

		public bool TemplateNameExists(ITemplateInfo templateInfo, string templateName)
		{
			// Together the two checks cover both cases, same id and different id, so this is true
			// when any listed entry has that name, ignoring case.
			return ExistingTemplateNameAndDifferentIdFound(templateInfo, templateName) || ExistingTemplateNameAndEntityIdFound(templateInfo, templateName);
		}

		private bool ExistingTemplateNameAndEntityIdFound(ITemplateInfo templateInfo, string templateName)
		{
			return TemplateInfoList.Exists(t => string.Compare(t.Name, templateName, true) == 0
				&& t.EntityId.Equals(templateInfo.EntityId));
		}

		private bool ExistingTemplateNameAndDifferentIdFound(ITemplateInfo templateInfo, string templateName)
		{
			return TemplateInfoList.Exists(t => string.Compare(t.Name, templateName, true) == 0
				&& !t.EntityId.Equals(templateInfo.EntityId));
		}

		public void RefreshListInfo(ITemplateInfo info)
		{
			// A template whose id is not listed is inserted and announced as added; a known id
			// replaces the old info in place, disposes it unless it is the same object, and is
			// announced as changed.
			ITemplateInfo found = TemplateInfoList.FirstOrDefault(t => t.EntityId == info.EntityId);
			if (found == null)
			{
				// New template added to the directory
				TemplateInfoList.Insert(0, info);
				TemplateInfoList.Sort(TemplateInfoSort);

				TemplateAdded?.Invoke(this, new TemplateEventArgs {TemplateInfo = info, Action = CollectionChangeAction.Add});
			}
			else
			{
				// we have a copy, so update the name
				int index = TemplateInfoList.FindIndex(0, t => t.EntityId == info.EntityId);
				if (index > -1)
				{
					TemplateInfo oldInfo = TemplateInfoList[index] as TemplateInfo;
					// Replaced in place: removing first would leave a one-entry list empty, and the
					// list reloads itself from the repository when read empty.
					TemplateInfoList[index] = info;
					TemplateInfoList.Sort(TemplateInfoSort);
					if (!ReferenceEquals(oldInfo, info))
					{
						oldInfo?.Dispose();
					}
				}

				TemplateChanged?.Invoke(this, new TemplateEventArgs {TemplateInfo = info, Action = CollectionChangeAction.Refresh});
			}
		}

		/// <summary>
		/// Rejects an empty name, a name with characters invalid in file names, and a name longer
		/// than TemplateInfo.MaxNameLength. Each rejection shows a warning message box before
		/// returning false.
		/// </summary>
		public bool IsValidTemplateName(string templateName)
		{
			if (string.IsNullOrEmpty(templateName) || templateName.IndexOfAny(Path.GetInvalidFileNameChars()) != -1)
			{
				MessageBox.Show(Resources.InvalidTemplateName, Resources.InvalidNameCaption, MessageBoxButton.OK, MessageBoxImage.Warning);
				return false;
			}

			if (templateName.Length > TemplateInfo.MaxNameLength)
			{
				MessageBox.Show(Resources.TemplateNameTooLong, Resources.InvalidNameCaption, MessageBoxButton.OK, MessageBoxImage.Warning);
				return false;
			}

			return true;
		}

		public void ReconcileAllTemplates()
		{
			this.repository.ReconcileAllTemplates();
		}

		/// <summary>
		/// Returns the repository's result without adding it to the list.
		/// </summary>
		public ITemplateInfo ReconcileTemplate(string templateFile)
		{
			return this.repository.ReconcileTemplate(templateFile);
		}
	}
}
