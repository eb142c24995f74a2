/*
 * Holds the descriptive data of a report template as change-tracked values: name, type, favorite
 * and default flags, thumbnail bytes, page count, entity id and repository id. Each constructor
 * fills a private Initializer with starting values and passes it, wrapped in a value chooser, to
 * CtorHelper. CtorHelper builds one tracked property per value through a property factory that
 * reports changes through this entity's property-changed event. Later, that factory answers change
 * queries, clears change state, serializes the values and is disposed along with the entity. The
 * static name fields give the property names used for tracking and notifications.
 */
namespace ValbeLia.IxtadorCoreReporting.Data
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq.Expressions;
    using System.Reflection;
    using Domain;
    using IxtadorCore.Domain.ModelProperties;
    using IxtadorCore.Framework;
    using IxtadorCore.Framework.Property;
    using IxtadorCore.Util;
    using Interfaces;

    public class TemplateInfo : DomainEntity, ITemplateInfo
    {
        public const string Moniker = "TemplateInfo";
        public static readonly string NamePropertyName = TypeUtil.GetPropertyName<TemplateInfo>(x => x.Name);
        public static readonly string TemplateTypePropertyName = TypeUtil.GetPropertyName<TemplateInfo>(x => x.Type);
        public static readonly string IsFavoritePropertyName = TypeUtil.GetPropertyName<TemplateInfo>(x => x.IsFavorite);
        public static readonly string IsDefaultPropertyName = TypeUtil.GetPropertyName<TemplateInfo>(x => x.IsDefault);
        public static readonly string ThumbnailPropertyName = TypeUtil.GetPropertyName<TemplateInfo>(x => x.Thumbnail);
        public static readonly string PageCountPropertyName = TypeUtil.GetPropertyName<TemplateInfo>(x => x.PageCount);
        public static readonly string EntityIdPropertyName = TypeUtil.GetPropertyName<TemplateInfo>(x => x.EntityId);
        public static readonly string NameStringName = TypeUtil.GetPropertyName<TemplateInfo>(x => x.NameString);
        public static readonly string RepositoryIdPropertyName = TypeUtil.GetPropertyName<TemplateInfo>(x => x.RepositoryId);
        public static int MaxNameLength = 40;
        private readonly Dictionary<string, object> initializer;
        private Property<bool> isDefaultProperty;
        private Property<bool> isFavoriteProperty;
        private Property<Guid> entityIdProperty;
        private Property<ShortText> nameProperty;
        private Property<byte[]> thumbnailProperty;
        private SuiteCorePropertyFactory<TemplateInfo> propertyFactory;
        private Property<int> pageCountProperty;
        private Property<string> repositoryIdProperty;
        private Property<TemplateType> typeProperty;

        /// <summary>
        /// Starts a blank template with an empty name, the default type, both flags false, no
        /// thumbnail and one page.
        /// </summary>
        public TemplateInfo()
        {
            this.initializer = new Dictionary<string, object> { { Moniker, this } };

            var initializer = new Initializer
                              {
                                  Name = new ShortText(""),
                                  Type = Enumeration<TemplateType>.DefaultValue,
                                  IsFavorite = false,
                                  IsDefault = false,
                                  Thumbnail = null,
                                  PageCount = 1
                              };

            this.CtorHelper(new DelegateValueChooser<ITemplateInfo>(initializer));

            // Initializer leaves EntityId at Guid.Empty, so the base entity's id is copied in
            // through the setter. This must come after CtorHelper, because the setter writes to
            // entityIdProperty.
            this.EntityId = base.EntityId;
        }

        /// <summary>
        /// Builds the info from a full template. The page count is the number of its pages, the
        /// repository id is the template name plus ".xml" (a template named "Sales" gives
        /// "Sales.xml"), and both flags start false.
        /// </summary>
        public TemplateInfo(ITemplate template)
        {
            this.initializer = new Dictionary<string, object> { { Moniker, this } };

            var initializer = new Initializer
                              {
                                  EntityId = template.EntityId,
                                  Name = new ShortText(template.Name),
                                  Type = template.Type,
                                  IsFavorite = false,
                                  IsDefault = false,
                                  Thumbnail = template.Thumbnail,
                                  PageCount = template.Pages.Count,
                                  RepositoryId = template.Name + ".xml"
                              };

            this.CtorHelper(new DelegateValueChooser<ITemplateInfo>(initializer));
        }

        /// <summary>
        /// Copies all eight values from another template info, including its flags, entity id and
        /// repository id.
        /// </summary>
        public TemplateInfo(ITemplateInfo templateInfo)
        {
            this.initializer = new Dictionary<string, object> { { Moniker, this } };

            var initializer = new Initializer
                              {
                                  Name = templateInfo.Name,
                                  Type = templateInfo.Type,
                                  IsFavorite = templateInfo.IsFavorite,
                                  IsDefault = templateInfo.IsDefault,
                                  EntityId = templateInfo.EntityId,
                                  Thumbnail = templateInfo.Thumbnail,
                                  PageCount = templateInfo.PageCount,
                                  RepositoryId = templateInfo.RepositoryId
                              };
            this.CtorHelper(new DelegateValueChooser<ITemplateInfo>(initializer));
        }

        /// <summary>
        /// Must run once in every constructor before any accessor is used, because each getter and
        /// setter dereferences a property field assigned here. Each Choose call is given a lambda
        /// that selects one member of the chooser's source, which supplies that property's starting
        /// value.
        /// </summary>
        private void CtorHelper(IValueChooser<ITemplateInfo> initialValueChooser)
        {
            this.propertyFactory = new SuiteCorePropertyFactory<TemplateInfo>(this.OnPropertyChangedEvent);

            this.propertyFactory.CreateProperty(NamePropertyName, out this.nameProperty, initialValueChooser.Choose(x => x.Name));
            this.propertyFactory.CreateProperty(TemplateTypePropertyName, out this.typeProperty, initialValueChooser.Choose(x => x.Type));
            this.propertyFactory.CreateProperty(IsFavoritePropertyName, out this.isFavoriteProperty, initialValueChooser.Choose(x => x.IsFavorite));
            this.propertyFactory.CreateProperty(IsDefaultPropertyName, out this.isDefaultProperty, initialValueChooser.Choose(x => x.IsDefault));
            this.propertyFactory.CreateProperty(ThumbnailPropertyName, out this.thumbnailProperty, initialValueChooser.Choose(x => x.Thumbnail));
            this.propertyFactory.CreateProperty(PageCountPropertyName, out this.pageCountProperty, initialValueChooser.Choose(x => x.PageCount));
            this.propertyFactory.CreateProperty(EntityIdPropertyName, out this.entityIdProperty, initialValueChooser.Choose(x => x.EntityId));
            this.propertyFactory.CreateProperty(RepositoryIdPropertyName, out this.repositoryIdProperty, initialValueChooser.Choose(x => x.RepositoryId));
        }

        /// <summary>
        /// A string view of Name that relies on ShortText's conversion to string; the setter wraps
        /// the new text in a fresh ShortText.
        /// </summary>
        public string TemplateName
        {
            get { return (string)this.Name; }
            set { this.Name = new ShortText(value); }
        }

        public Guid EntityId
        {
            get => this.entityIdProperty.Value;
            // Rebuilding the Guid from its string form gives a Guid equal to value, which is then
            // stored in the tracked property.
            set => this.entityIdProperty.Value = new Guid(value.ToString());
        }

        public ShortText Name
        {
            get => this.nameProperty.Value;
            set
            {
                this.nameProperty.Value = value;
                // NameString has no tracked property of its own and is derived from the name, so
                // its change notification is raised here after the name is stored.
                this.RaisePropertyChangedEvent(nameof(NameString));
            }
        }
        public string NameString => this.nameProperty.Value.ToString();

        public TemplateType Type
        {
            get => this.typeProperty.Value;
            set => this.typeProperty.Value = value;
        }

        public bool IsFavorite
        {
            get => this.isFavoriteProperty.Value;
            set => this.isFavoriteProperty.Value = value;
        }

        public bool IsDefault
        {
            get => this.isDefaultProperty.Value;
            set => this.isDefaultProperty.Value = value;
        }

        public byte[] Thumbnail
        {
            get => this.thumbnailProperty.Value;
            set
            {
                // The property is set to null before the new array is stored, and a Thumbnail
                // notification is then raised explicitly, in addition to anything the tracked
                // property raises itself.
                this.thumbnailProperty.Value = null;
                this.thumbnailProperty.Value = value;
                this.RaisePropertyChangedEvent(ThumbnailPropertyName);
            }
        }

        public int PageCount
        {
            get => this.pageCountProperty.Value;
            set => this.pageCountProperty.Value = value;
        }

        public string RepositoryId
        {
            get => this.repositoryIdProperty.Value;
            set => this.repositoryIdProperty.Value = value;
        }

        /// <summary>
        /// Change state is kept by the property factory, so these overrides delegate to it.
        /// </summary>
        public override bool IsChanged()
        {
            return this.propertyFactory.IsChanged();
        }

        public override bool IsChanged(string propertyName)
        {
            return this.propertyFactory.IsChanged(propertyName);
        }

        public override void ResetIsChanged()
        {
            this.propertyFactory.ResetIsChanged();
        }

        /// <summary>
        /// Finds the backing field by naming convention: the first letter is lowercased and
        /// "Property" is appended, so "PageCount" maps to pageCountProperty and "Type" to
        /// typeProperty. A name with no such private instance field, such as "NameString", or a
        /// field that is not an IModelProperty, is ignored. An empty name throws on
        /// propertyName[0], and a null name throws as well.
        /// </summary>
        public void ResetIsChanged(string propertyName)
        {
            var firstLetterLowerCased = $"{char.ToLowerInvariant(propertyName[0])}{propertyName.Substring(1)}Property";
           var field = this.GetType().GetField(firstLetterLowerCased,
               BindingFlags.NonPublic | BindingFlags.Instance);

            if (field != null)
            {
                if (field.GetValue(this) is IModelProperty modelProperty)
                {
                    modelProperty.ResetIsChanged();
                }
            }
        }

        /// <summary>
        /// The serializer's name is set to the moniker first, then the base entity data is written,
        /// and then the factory writes the tracked values.
        /// </summary>
        public override void Serialize(ISerializer serializer)
        {
            serializer.Name = Moniker;

            base.Serialize(serializer);

            this.propertyFactory.Serialize(serializer);
        }

        public override String ToString()
        {
            // Returns the plain name text, so a list that shows the object displays the template
            // name.
            return (string)this.nameProperty.Value;
        }

        public override void Dispose()
        {
            // Base cleanup runs first, then the factory holding the tracked properties is
            // released.
            base.Dispose();
            this.propertyFactory.Dispose();
        }

        /// <summary>
        /// A plain holder of starting values for the value chooser; only its property getters are
        /// read. Its tracking and serialization members throw NotSupportedException, NameString is
        /// always null, and any member a constructor leaves unset keeps its default.
        /// </summary>
        private class Initializer : ITemplateInfo
        {
            public Guid EntityId { get; set; }
            public ShortText Name { get; set; }
            public TemplateType Type { get; set; }
            public bool IsFavorite { get; set; }
            public bool IsDefault { get; set; }
            public byte[] Thumbnail { get; set; }
            public int PageCount { get; set; }
            public string RepositoryId { get; set; }
            public string NameString { get; }

            public event PropertyChangedEventHandler PropertyChanged;

            public void ResetIsChanged(string propertyName)
            {
                throw new NotSupportedException();
            }

            public bool IsChanged()
            {
                throw new NotSupportedException();
            }

            public void ResetIsChanged()
            {
                throw new NotSupportedException();
            }

            public void Serialize(ISerializer serializer)
            {
                throw new NotSupportedException();
            }
        }

    }
}
