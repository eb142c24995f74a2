/*
 * Wraps a single TemplateInfo for a template browser list and mirrors its name, type, favorite,
 * default and page count in change-notifying Property fields made by a PropertyFactory. Most
 * setters write the mirrored Property first, then copy the value to the wrapped TemplateInfo only
 * when it differs. Renaming follows BeginRenaming, then edits through TemplateName, then
 * EndRenaming. EndRenaming asks the template manager about duplicates and validity and restores
 * the remembered name when a check fails. Dispose detaches the change handler and disposes the
 * factory.
 */
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Services;
using ValbeLia.IxtadorCoreReporting.Data;
using Ixtador.Wpf;
using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Properties;
using System.Windows;

namespace ValbeLia.IxtadorCoreReporting.Views
{
    public class TemplateBrowseViewModel : ViewModel, ISupportsRename
    {
        #region Properties

        #region IsRenaming

        public static readonly string IsRenamingPropertyName = TypeUtil.GetPropertyName<TemplateBrowseViewModel>(x => x.IsRenaming);
        /// <summary>
        /// Also gates whether oldName is captured; see the IsRenaming setter.
        /// </summary>
        private readonly Property<bool> isRenamingProperty;

        #endregion

        #region IsLocked

        public static readonly string IsLockedPropertyName = TypeUtil.GetPropertyName<TemplateBrowseViewModel>(x => x.IsLocked);
        private readonly Property<bool> isLockedProperty;

        #endregion

        #endregion

        #region Fields

        private ITemplateManager templateManager;
        private ITemplateService templateService;
        /// <summary>
        /// Holds the name from when renaming began and is reset to empty when renaming ends.
        /// </summary>
        private string oldName;
        private PropertyFactory<TemplateBrowseViewModel> propertyFactory;
        #region TemplateName

        public static readonly string TemplateNamePropertyName = TypeUtil.GetPropertyName<TemplateBrowseViewModel>(x => x.TemplateName);
        private readonly Property<ShortText> templateNameProperty;

        #endregion

        #region Type

        public static readonly string TypePropertyName = TypeUtil.GetPropertyName<TemplateBrowseViewModel>(x => x.Type);
        private readonly Property<TemplateType> typeProperty;

        #endregion

        #region IsFavorite

        public static readonly string IsFavoritePropertyName = TypeUtil.GetPropertyName<TemplateBrowseViewModel>(x => x.IsFavorite);
        private readonly Property<bool> isFavoriteProperty;

        #endregion

        #region IsDefault

        public static readonly string IsDefaultPropertyName = TypeUtil.GetPropertyName<TemplateBrowseViewModel>(x => x.IsDefault);
        private readonly Property<bool> isDefaultProperty;

        #endregion

        #region PageCount

        public static readonly string PageCountPropertyName = TypeUtil.GetPropertyName<TemplateBrowseViewModel>(x => x.PageCount);
        private readonly Property<int> pageCountProperty;

        #endregion

        private TemplateInfo templateInfo;

        #endregion

        #region Constructors

        public TemplateBrowseViewModel(ITemplateInfo info, ITemplateService templateService)
        {
            templateManager = templateService.TemplateManager;
            this.templateService = templateService;
            // Any info that is not a TemplateInfo yields null here, and the constructor then
            // throws when it reads templateInfo.Name.
            templateInfo = info as TemplateInfo;
            
            // The factory is given this view model's change handler, which Dispose later detaches.
            propertyFactory = new PropertyFactory<TemplateBrowseViewModel>(OnPropertyChangedEvent);

            propertyFactory.CreateProperty(IsRenamingPropertyName, out isRenamingProperty);
            propertyFactory.CreateProperty(IsLockedPropertyName, out isLockedProperty);
            propertyFactory.CreateProperty(TemplateNamePropertyName, out templateNameProperty, templateInfo.Name);
            propertyFactory.CreateProperty(TypePropertyName, out typeProperty, templateInfo.Type);
            propertyFactory.CreateProperty(IsFavoritePropertyName, out isFavoriteProperty, templateInfo.IsFavorite);
            propertyFactory.CreateProperty(IsDefaultPropertyName, out isDefaultProperty, templateInfo.IsDefault);
            propertyFactory.CreateProperty(PageCountPropertyName, out pageCountProperty, templateInfo.PageCount);

            // The locked state is derived once from the initial type. Setting Type afterwards does
            // not change IsLocked.
            isLockedProperty.Value = Type.Equals(TemplateType.Locked);
        }

        #endregion

        #region Public Properties

        public string TemplateName
        {
            get { return templateNameProperty.Value.ToString(); }

            set
            {
                templateNameProperty.Value = new ShortText(value);
                // The model is written only when its TemplateName text differs from the new
                // ShortText's string. Note that the raw value, not the ShortText's string, is what
                // gets stored.
                if (!object.Equals(templateInfo.TemplateName, templateNameProperty.Value.ToString()))
                {
                    templateInfo.TemplateName = value;
                }
            }
        }

        public bool IsFavorite
        {
            get { return isFavoriteProperty.Value; }

            set
            {
                isFavoriteProperty.Value = value;

                // A notification is raised explicitly here, before the model is synced. Type and
                // PageCount raise none of their own.
                RaisePropertyChangedEvent(IsFavoritePropertyName);

                if (!templateInfo.IsFavorite.Equals(isFavoriteProperty.Value))
                {
                    templateInfo.IsFavorite = isFavoriteProperty.Value;
                }
            }
        }

        public bool IsDefault
        {
            get { return isDefaultProperty.Value; }

            set
            {
                isDefaultProperty.Value = value;

                RaisePropertyChangedEvent(IsDefaultPropertyName);

                if (!templateInfo.IsDefault.Equals(isDefaultProperty.Value))
                {
                    templateInfo.IsDefault = isDefaultProperty.Value;
                }
            }
        }

        public byte[] Thumbnail
        {
            // Unlike the other properties, Thumbnail has no Property field. It reads and writes
            // the wrapped TemplateInfo directly and raises its notification by literal name.
            get { return TemplateInfo.Thumbnail; }

            set
            {
                TemplateInfo.Thumbnail = value;
                RaisePropertyChangedEvent("Thumbnail");
            }
        }

        public TemplateType Type
        {
            get { return typeProperty.Value; }

            set
            {
                typeProperty.Value = value;

                if (!templateInfo.Type.Equals(typeProperty.Value))
                {
                    templateInfo.Type = typeProperty.Value;
                }
            }
        }

        public int PageCount
        {
            get { return pageCountProperty.Value; }
            set
            {
                pageCountProperty.Value = value;

                if (!templateInfo.PageCount.Equals(pageCountProperty.Value))
                {
                    templateInfo.PageCount = pageCountProperty.Value;
                }
            }
        }

        #endregion
        /// <summary>
        /// The setter never replaces the wrapped reference. It copies fields into the existing
        /// object, and the mirrored Property fields keep their old values.
        /// </summary>
        public TemplateInfo TemplateInfo 
        {
            get
            {
                return templateInfo;
            }
            
            set
            {
                // A null value, or one for a different entity, is silently ignored.
                if (value is  null)
                {
                    return;
                }

                // object.Equals also handles null or boxed ids.
                if (!object.Equals(templateInfo.EntityId, value.EntityId))
                {
                    return;
                }

                templateInfo.IsDefault = value.IsDefault;
                templateInfo.IsFavorite = value.IsFavorite;
                templateInfo.Name = value.Name;
                templateInfo.PageCount = value.PageCount;
                templateInfo.Thumbnail = value.Thumbnail;
                templateInfo.TemplateName = value.TemplateName;
                templateInfo.Type = value.Type;
                templateInfo.RepositoryId = value.RepositoryId;
            }
        }
        
        public bool IsLocked
        {
            get { return isLockedProperty.Value; }

            set
            {
                isLockedProperty.Value = value;
                RaisePropertyChangedEvent(IsLockedPropertyName);
            }
        }

        public bool IsRenaming
        {
            get { return isRenamingProperty.Value; }

            set
            {
                // oldName changes only on a real transition, so setting true twice keeps the first
                // captured name. For example, with name "Q1", setting true stores "Q1" and setting
                // false stores an empty string.
                if (isRenamingProperty.Value != value)
                {
                    oldName = value ? (string) templateNameProperty.Value : string.Empty;
                }

                isRenamingProperty.Value = value;
            }
        }

        public void BeginRenaming()
        {
            if (IsRenaming)
                return;

            IsRenaming = true;

        }

        /// <summary>
        /// Does nothing unless a rename is in progress.
        /// </summary>
        public void EndRenaming()
        {
            if (!IsRenaming)
                return;

            // This must be copied before the next line, because clearing IsRenaming resets oldName
            // to empty.
            var oldTemplateName = oldName;
            
            IsRenaming = false;

            var failed = false;

            // A duplicate is the only failure that shows a message box.
            if (templateManager.DuplicateNameExists(TemplateInfo))
            {
                templateService.ShowMessageBox(Resources.TemplateNameWarningPhrase,
                    Resources.DuplicateNamePhrase,
                    MessageBoxButton.OK, MessageBoxImage.Asterisk);

                failed = true;
            }

            else if (!templateManager.IsValidTemplateName((string)TemplateInfo.Name) || !templateManager.UpdateName(TemplateInfo, oldTemplateName))
            {
                failed = true;
            }

            if (failed)
            {
                // The model's Name is restored first. Going through the TemplateName setter then
                // refreshes the bound property and the model's TemplateName.
                TemplateInfo.Name = new ShortText(oldTemplateName);
                TemplateName = (string)TemplateInfo.Name;
            }
        }

        #region IDisposable Members

        public override void Dispose()
        {
            templateNameProperty.PropertyChanged -= OnPropertyChangedEvent;
            typeProperty.PropertyChanged -= OnPropertyChangedEvent;
            isFavoriteProperty.PropertyChanged -= OnPropertyChangedEvent;
            isDefaultProperty.PropertyChanged -= OnPropertyChangedEvent;
            pageCountProperty.PropertyChanged -= OnPropertyChangedEvent;
            propertyFactory.Dispose();
            base.Dispose();
        }

        #endregion
    }
}
