namespace ValbeLia.IxtadorCoreReporting.Model
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;

    using ValbeLia.IxtadorCore.Framework;
    using ValbeLia.IxtadorCore.Framework.Property;
    using ValbeLia.IxtadorCore.Framework.Constraints;
    using ValbeLia.IxtadorCore.Util;

    using ValbeLia.IxtadorCoreReporting.Domain;
    using ValbeLia.IxtadorCoreReporting.Interfaces;

    /// <summary>
    /// The template class derives from the domain entity class.  It provides for the in-memory storage of all the attributes of a template.  
    /// It provides for methods that interface with <see cref="IValueChooser{T}"/>, <see cref="IObjectSource"/> and <see cref="ISerializer"/>.  
    /// The class also provides for methods that will aid in the initialization of the attributes structure, notification of a property being changed (if one is), the 
    /// serialization of itself and for other methods as well.
    /// </summary>
    public class Template : DomainEntity, ITemplate, IDisposable
    {
        /// <summary>
        /// Define a read-only <see cref="System.Windows.Size"/> for the template thumbnail used on the home screen.
        /// </summary>
        public static readonly Size ThumbnailSize = new Size(233, 300);

        /// <summary>
        /// The public static read-only properties used to define and identify various aspects of this class...
        /// </summary>
        public static readonly string NamePropertyName = TypeUtil.GetPropertyName((Template t) => t.Name);
        public static readonly string TemplateTypePropertyName = TypeUtil.GetPropertyName((Template t) => t.Type);
        public static readonly string HeaderPropertyName = TypeUtil.GetPropertyName((Template t) => t.Header);
        public static readonly string FooterPropertyName = TypeUtil.GetPropertyName((Template t) => t.Footer);
        public static readonly string PagesPropertyName = TypeUtil.GetPropertyName((Template t) => t.Pages);
        public static readonly string ConfigurationPropertyName = TypeUtil.GetPropertyName((Template t) => t.Configuration);

        /// <summary>
        /// Used as an identifier when serialized.
        /// </summary>
        public const string Moniker = "Template";

        /// <summary>
        /// Used for versioning purposes.
        /// </summary>
        public const string VersionValue = "1.1";

        /// <summary>
        /// Used as a dictionary holder during initialization.
        /// </summary>
        private readonly Dictionary<string, object> initializer;

        /// <summary>
        /// Used to interpret the individual properties of the class.
        /// </summary>
        private SuiteCorePropertyFactory<Template> propertyFactory;

        /// <summary>
        /// <see cref="Property{T}"/> instances for the name, template type and pages.
        /// </summary>
        private Property<string> nameProperty;
        private Property<TemplateType> templateTypeProperty;
        private PrincipalCollectionProperty<Page> pagesProperty;

        /// <summary>
        /// <see cref="PrincipalHolder{TPrincipal}"/> instances for the <see cref="TemplateContainer"/> that holds the template header and footer and the template 
        /// configurations.
        /// </summary>
        private PrincipalHolder<TemplateContainer> headerContainerHolder;
        private PrincipalHolder<TemplateContainer> footerContainerHolder;
        private PrincipalHolder<TemplateConfiguration> configurationHolder;

        /// <summary>
        /// <see cref="List{T}"/> for a list of deleted pages.
        /// </summary>
        private readonly List<Page> deletedPages = new List<Page>();

        /// <summary>
        /// Default constructor.
        /// </summary>
        public Template()
        {
            // The dictionary maps the moniker to this template so that pages and containers built
            // from it can reach their owning template during construction.
            this.initializer =
                new Dictionary<string, object>
                    {
                        { Moniker, this },
                    };

            // The header and footer are registered in the initializer before any page is built,
            // because every new page receives this dictionary and the container must already be
            // present when it looks them up.
            var header = new TemplateContainer(HeaderPropertyName);
            this.initializer.Add(HeaderPropertyName, header);
            var footer = new TemplateContainer(FooterPropertyName);
            this.initializer.Add(FooterPropertyName, footer);
            // A new template always starts with exactly one empty page, the default template type,
            // and an unnamed title.
            var initial
                = new Initializer
                      {
                          Type = Enumeration<TemplateType>.DefaultValue, 
                          Header = header, 
                          Footer = footer, 
                          Pages = new ObservableCollection<Page> { new Page(this.initializer) }, 
                          Configuration = new TemplateConfiguration()
                      };

            this.CtorHelper(new DelegateValueChooser<ITemplate>(initial));
        }

        /// <summary>
        /// The constructor that takes an <see cref="ITemplate"/> and uses it's properties to build the properties for this class.
        /// </summary>
        /// <param name="other">
        /// The <see cref="ITemplate"/> that contains the values and attributes.
        /// </param>
        public Template(ITemplate other)
        {
            this.initializer =
                new Dictionary<string, object>
                    {
                        { Moniker, this },
                    };

            // The header and footer are copied into new containers rather than shared, so that
            // editing the copy never changes the source template.
            var header = new TemplateContainer(other.Header);
            this.initializer.Add(HeaderPropertyName, header);
            var footer = new TemplateContainer(other.Footer);
            this.initializer.Add(FooterPropertyName, footer);
            // A copied template is always user defined, whatever the type of the source.
            var initial = new Initializer
                              {
                                  Name = other.Name,
                                  Type = TemplateType.UserDefined,
                                  Pages =
                                      new ObservableCollection<Page>(
                                      other.Pages.Select(p => new Page(p, this.initializer))), 
                                  Header = header, 
                                  Footer = footer, 
                                  Configuration = new TemplateConfiguration(other.Configuration)
                              };

            // The thumbnail bytes are copied into a fresh array, so later changes to either array
            // are not seen by the other; a null thumbnail stays null.
            if (other.Thumbnail != null)
            {
                this.Thumbnail = new byte[other.Thumbnail.Length];
                System.Buffer.BlockCopy(other.Thumbnail, 0, this.Thumbnail, 0, other.Thumbnail.Length);
            }

            this.CtorHelper(new DelegateValueChooser<ITemplate>(initial));
        }

        /// <summary>
        /// The constructor that is used to deserialize from the database.
        /// </summary>
        /// <param name="objectSource">
        /// The <see cref="IObjectSource"/> used for the deserialization.
        /// </param>
        public Template(IObjectSource objectSource)
            : base(objectSource)
        {
            this.initializer =
                new Dictionary<string, object>
                    {
                        { Moniker, this },
                    };

            // The object source is checked for null before use and disposed once every property
            // has been read from it.
            this.CtorHelper(CreateValueChooser(objectSource.VerifyMandatoryArgument("objectSource")));

            (objectSource as IDisposable)?.Dispose();
        }

        /// <summary>
        /// A helper method used to create properties.
        /// </summary>
        /// <param name="initialValueChooser">
        /// The initial value used of chooser for the properties.
        /// </param>
        private void CtorHelper(IValueChooser<ITemplate> initialValueChooser)
        {
            // The property factory forwards each change notification from the created properties
            // to this entity's property changed event.
            this.propertyFactory =
                new SuiteCorePropertyFactory<Template>(
                    (sender, e) => this.OnPropertyChangedEvent(sender, e));

            // The name must have at least one character; a null or empty name breaks this
            // constraint, which is why ClearName leaves the template in an unsatisfied state.
            this.propertyFactory.CreateProperty(
                NamePropertyName,
                out this.nameProperty,
                new MinimumLengthConstraint(1),
                initialValueChooser.Choose(x => x.Name));

            this.propertyFactory.CreateProperty(
                TemplateTypePropertyName, 
                out this.templateTypeProperty,
                initialValueChooser.Choose(x => x.Type));
            this.configurationHolder =
                new PrincipalHolder<TemplateConfiguration>(
                    initialValueChooser.ChooseSerializable(
                        x => x.Configuration,
                        TypeUtil.GetType(() => this.Configuration))(ConfigurationPropertyName));

            // When deserializing, the header is read from the source here and not from the
            // constructor, so it is added to the initializer afterwards for the pages created
            // below.
            this.headerContainerHolder =
                new PrincipalHolder<TemplateContainer>(
                    initialValueChooser.ChooseSerializable(
                        x => x.Header,
                        TypeUtil.GetType(() => this.Header),
                        this.initializer)(HeaderPropertyName));

            // The first two constructors have already registered the header, and adding the key a
            // second time would throw.
            if (!this.initializer.ContainsKey(HeaderPropertyName))
            {
                this.initializer.Add(HeaderPropertyName, this.headerContainerHolder.Principal);
            }

            this.footerContainerHolder =
                new PrincipalHolder<TemplateContainer>(
                    initialValueChooser.ChooseSerializable(
                        x => x.Footer,
                        TypeUtil.GetType(() => this.Footer),
                        this.initializer)(FooterPropertyName));

            // As with the header, the key is added only when no constructor has registered it,
            // which avoids a duplicate key exception.
            if (!this.initializer.ContainsKey(FooterPropertyName))
            {
                this.initializer.Add(FooterPropertyName, this.footerContainerHolder.Principal);
            }

            // The pages are created last because building them needs the header and footer in the
            // initializer; the add and remove callbacks keep the move subscriptions and the
            // deleted list in step.
            this.propertyFactory.CreateProperty(
                PagesPropertyName, 
                out this.pagesProperty,
                initialValueChooser.ChooseCollection(x => x.Pages, this.initializer),
                this.OnPageAdded,
                this.OnPageRemoved);

            // The change state is reset after everything is built, so the values set during
            // construction do not count as user edits.
            this.headerContainerHolder.Principal.ResetIsChanged();
            this.footerContainerHolder.Principal.ResetIsChanged();
            this.propertyFactory.ResetIsChanged();
            // Existing pages are subscribed to delete requests here, and pages added later are
            // subscribed in AddPage.
            foreach (var p in this.pagesProperty.Value)
            {
                p.DeletePageRequestEvent += this.OnDeletePageRequestEvent;
            }
        }

        /// <summary>
        /// Handles a page's request to delete itself, and ignores it when that page is the only
        /// one, so a template always keeps at least one page.
        /// </summary>
        private void OnDeletePageRequestEvent(Page obj)
        {
            if (this.pagesProperty.Value.Count > 1)
            {
                obj.DeletePage();
            }
        }

        /// <summary>
        /// Gets or sets the name of the <see cref="Template"/>
        /// </summary>
        public string Name
        {
            get
            {
                return this.nameProperty.Value;
            }

            set
            {
                this.nameProperty.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the type of the <see cref="Template"/>
        /// </summary>
        public TemplateType Type
        {
            get
            {
                return this.templateTypeProperty.Value;
            }

            set
            {
                this.templateTypeProperty.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the header of the <see cref="Template"/>
        /// </summary>
        public TemplateContainer Header
        {
            get
            {
                return this.headerContainerHolder.Principal;
            }

            set
            {
                this.headerContainerHolder.Principal = value;
            }
        }

        /// <summary>
        /// Gets or sets the footer of the <see cref="Template"/>
        /// </summary>
        public TemplateContainer Footer
        {
            get
            {
                return this.footerContainerHolder.Principal;
            }

            set
            {
                this.footerContainerHolder.Principal = value;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="ObservableCollection{T}"/> of <see cref="Page">pages</see> for the <see cref="Template"/>
        /// </summary>
        public ObservableCollection<Page> Pages
        {
            get
            {
                return this.pagesProperty.Value;
            }

            set
            {
                this.pagesProperty.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the byte array containing the <see cref="Template"/> thumbnail.
        /// </summary>
        public byte[] Thumbnail { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="TemplateConfiguration"/> for the <see cref="Template"/>.
        /// </summary>
        public TemplateConfiguration Configuration
        {
            get
            {
                return this.configurationHolder.Principal;
            }

            set
            {
                this.configurationHolder.Principal = value;
            }
        }

        /// <summary>
        /// Serializes the <see cref="Template"/>.
        /// </summary>
        /// <param name="serializer">
        /// The <see cref="ISerializer"/> used to serialize the <see cref="Template"/>.
        /// </param>
        public override void Serialize(ISerializer serializer)
        {
            // The name and version are written before the base entity data and the properties, and
            // deserialization depends on this order.
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);

            base.Serialize(serializer);

            this.propertyFactory.Serialize(serializer);
            // The configuration, header and footer are written as separate values, because the
            // property factory serializes only the name, type and pages.
            serializer.WriteValue(ConfigurationPropertyName, this.configurationHolder.Principal);
            serializer.WriteValue(HeaderPropertyName, this.headerContainerHolder.Principal);
            serializer.WriteValue(FooterPropertyName, this.footerContainerHolder.Principal);
        }

        /// <summary>
        /// Adds a <see cref="Page"/>.
        /// </summary>
        /// <returns>
        /// An instance of <see cref="Page"/>.
        /// </returns>
        public Page AddPage()
        {
            // A new page gets the shared initializer so that it can reach the template, header and
            // footer.
            var newPage = new Page(this.initializer);
            newPage.DeletePageRequestEvent += this.OnDeletePageRequestEvent;

            this.Pages.Add(newPage);
            // Adding a page makes the stored preview out of date, so the thumbnail is dropped
            // until UpdateThumbnail is called again.
            this.Thumbnail = null;
            return newPage;
        }

        /// <summary>
        /// Saves any outstanding changes (i.e. the header, footer.  If there are pages, save any changes in them and finally, if there are any pages to 
        /// delete, them do so.
        /// </summary>
        public void SaveChanges()
        {
            this.Header.SaveChanges();
            this.Footer.SaveChanges();
            // Removed pages are deleted and disposed only when changes are saved, and the list is
            // emptied afterwards so that no page is deleted twice.
            foreach (var p in this.deletedPages)
            {
                p.DeletePageRequestEvent -= this.OnDeletePageRequestEvent;
                p.Delete();
                p.Dispose();
            }

            this.deletedPages.Clear();

            foreach (var p in this.Pages)
            {
                p.SaveChanges();
            }
        }

        /// <summary>
        /// Updates the thumbnail for the <see cref="Template"/>.
        /// </summary>
        /// <param name="userFolder">
        /// The user folder.
        /// </param>
        /// <param name="lockedFolder">
        /// The locked folder.
        /// </param>
        /// <param name="templateSourcePath">
        /// The template source path.
        /// </param>
        public void UpdateThumbnail(string userFolder, string lockedFolder, string templateSourcePath)
        {
            var util = new TemplateUtil(userFolder, lockedFolder);
            this.Thumbnail = util.UpdateThumbnail(templateSourcePath);
        }

        /// <summary>
        /// Clears the name of the <see cref="Template"/>.
        /// </summary>
        public void ClearName()
        {
            this.nameProperty.Value = null;
        }

        /// <summary>
        /// Sets the entity identifier of the <see cref="Template"/>.
        /// </summary>
        /// <param name="id">
        /// The <see cref="Guid"/> that is the identifier.
        /// </param>
        public void SetTemplateEntityId(Guid id)
        {
            this.SetEntityId(id);
        }

        /// <summary>
        /// A disposal method that should be called when all work on this object is complete.
        /// </summary>
        public override void Dispose()
        {
            // configuration...
            this.configurationHolder.Dispose();
            // The principal is read after its holder is disposed, and the null-conditional call
            // skips a configuration that is not set.
            this.configurationHolder.Principal?.Dispose();

            // start with the dictionary...
            this.initializer.Clear();

            // delete pages...
            foreach (var p in this.deletedPages)
            {
                // Handlers are detached before each page is disposed, so a disposed page holds no
                // reference back to this template.
                p.MovePageEvent -= this.OnMovePageEvent;
                p.DeletePageRequestEvent -= this.OnDeletePageRequestEvent;
                p.Dispose();
            }

            // current pages...
            foreach (var p in this.Pages)
            {
                p.MovePageEvent -= this.OnMovePageEvent;
                p.DeletePageRequestEvent -= this.OnDeletePageRequestEvent;
                p.Dispose();
            }

            // some house keeping...            
            this.Pages.Clear();
            // The holders are disposed before their principals, and each principal is then reached
            // through the property getters.
            this.headerContainerHolder.Dispose();
            this.footerContainerHolder.Dispose();
            this.Header.Dispose();
            this.Footer.Dispose();
            this.Thumbnail = null;

            // and finally, the property factory...
            this.propertyFactory.Dispose();

            base.Dispose();
        }

        /// <summary>
        /// A private helper that is used when a page was added to this template.
        /// </summary>
        /// <param name="page">
        /// The page of type <see cref="Page"/>.
        /// </param>
        private void OnPageAdded(Page page)
        {
            page.MovePageEvent += this.OnMovePageEvent;
        }

        /// <summary>
        /// Used when a page has been removed from this template.
        /// </summary>
        /// <param name="page">
        /// The page that has been removed.
        /// </param>
        private void OnPageRemoved(Page page)
        {
            // A removed page is kept until SaveChanges so that its deletion can be saved, and it
            // stops raising move events for this template.
            this.deletedPages.Add(page);
            page.MovePageEvent -= this.OnMovePageEvent;
        }

        /// <summary>
        /// Used for the notification that a page has moved within this <see cref="Template"/>.
        /// </summary>
        /// <param name="page">
        /// Instance of <see cref="Page"/> that is being moved.
        /// </param>
        /// <param name="newPageNumber">
        /// The integer indicating the new page number.
        /// </param>
        private void OnMovePageEvent(Page page, int newPageNumber)
        {
            // Page numbers start at 1 while indexes start at 0; moving to page 3 means index 2,
            // and the move is skipped when the page is already there.
            var oldPageNumber = this.Pages.IndexOf(page);
            var newPageIndex = newPageNumber - 1;
            if (oldPageNumber != newPageIndex)
            {
                this.Pages.Move(oldPageNumber, newPageIndex);
            }
        }

        /// <summary>
        /// Creates the value chooser used when deserializing.
        /// </summary>
        /// <param name="objectSource">
        /// The <see cref="IObjectSource"/> to read from.
        /// </param>
        /// <returns>
        /// A <see cref="DeserializerValueChooser{T}"/> over the object source.
        /// </returns>
        private static DeserializerValueChooser<ITemplate> CreateValueChooser(IObjectSource objectSource)
        {
            return new DeserializerValueChooser<ITemplate>(objectSource);
        }

        /// <summary>
        /// Determines whether the <see cref="Template"/>, its header or its footer has changed.
        /// </summary>
        /// <returns>
        /// True if anything has changed.
        /// </returns>
        public override bool IsChanged()
        {
            // Page edits are not included here; only the template properties, the header and the
            // footer are checked.
            return this.propertyFactory.IsChanged()
                   || this.headerContainerHolder.Principal.IsChanged()
                   || this.footerContainerHolder.Principal.IsChanged();
        }

        /// <summary>
        /// Determines whether the named property has changed.
        /// </summary>
        /// <param name="propertyName">
        /// The name of the property.
        /// </param>
        /// <returns>
        /// True if the property has changed.
        /// </returns>
        public override bool IsChanged(string propertyName)
        {
            // The header and footer are kept outside the property factory, so their change state
            // is asked for directly.
            if (propertyName == HeaderPropertyName)
            {
                return this.headerContainerHolder.Principal.IsChanged();
            }

            if (propertyName == FooterPropertyName)
            {
                return this.footerContainerHolder.Principal.IsChanged();
            }

            return this.propertyFactory.IsChanged(propertyName);
        }

        /// <summary>
        /// Resets the changed state of the <see cref="Template"/>, its header, its footer and the components on its pages.
        /// </summary>
        public override void ResetIsChanged()
        {
            this.propertyFactory.ResetIsChanged();
            this.headerContainerHolder.Principal.ResetIsChanged();
            this.footerContainerHolder.Principal.ResetIsChanged();
            // The template components on each page are reset as well; pages with no component
            // list, or an empty one, are skipped.
            if (this.Pages != null && this.Pages.Count > 0)
            {
                foreach (var page in this.Pages)
                {
                    if (page.TemplateComponents?.Count > 0)
                    {
                        foreach (TemplateComponent component in page.TemplateComponents)
                        {
                            component.ResetIsChanged();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Initializer class for a <see cref="Template"/>.
        /// </summary>
        private class Initializer : ITemplate
        {
            /// <summary>
            /// Gets the identifier of the <see cref="EntityBase"/>.
            /// </summary>
            public Guid EntityId { get; }

            /// <summary>
            /// Gets or sets the <see cref="Template"/> name.
            /// </summary>
            public string Name { get; set; }

            /// <summary>
            /// Gets or sets the <see cref="Template"/> type.
            /// </summary>
            public TemplateType Type { get; set; }

            /// <summary>
            /// Gets or sets the <see cref="TemplateContainer"/> given to the <see cref="Template"/> for the header.
            /// </summary>
            public TemplateContainer Header { get; set; }

            /// <summary>
            /// Gets or sets the <see cref="TemplateContainer"/> given to the <see cref="Template"/> for the footer.
            /// </summary>
            public TemplateContainer Footer { get; set; }

            /// <summary>
            /// Gets or sets the list of <see cref="Page"/>s i.e. the <see cref="ObservableCollection{T}"/>.
            /// </summary>
            public ObservableCollection<Page> Pages { get; set; }

            /// <summary>
            /// Gets or sets an array of Bytes that will be used to store the thumbnail as a series of bytes.
            /// </summary>
            public byte[] Thumbnail { get; set; }

            /// <summary>
            /// Gets or sets the instance of <see cref="TemplateConfiguration"/> that is a part of this <see cref="Template"/>.
            /// </summary>
            public TemplateConfiguration Configuration { get; set; }

            /// <summary>
            /// Saves any outstanding changes.
            /// </summary>
            public void SaveChanges()
            {
                // N/A...
            }

            /// <summary>
            /// Clears the name of the <see cref="Template"/>.
            /// </summary>
            public void ClearName()
            {
                // N/A...
            }

            /// <summary>
            /// Used to notify the <see cref="Template"/> to create a new thumbnail.
            /// </summary>
            /// <param name="userFolder">
            /// The user folder.
            /// </param>
            /// <param name="lockedFolder">
            /// The locked folder.
            /// </param>
            /// <param name="templateSourcePath">
            /// The template source path.
            /// </param>
            public void UpdateThumbnail(string userFolder, string lockedFolder, string templateSourcePath)
            {
                // N/A...
            }

            /// <summary>
            /// Adds a <see cref="Page"/>
            /// </summary>
            /// <returns>
            /// An instance of <see cref="Page"/>.
            /// </returns>
            public Page AddPage()
            {
                // The initializer builds no pages, and callers get null.
                return null;
            }

            /// <summary>
            /// Used to set the <see cref="Template"/> entity identifier.
            /// </summary>
            /// <param name="id">
            /// The <see cref="Guid"/> that is the entity identifier.
            /// </param>
            public void SetTemplateEntityId(Guid id)
            {
                // N/A...
            }

            /// <summary>
            /// The initializer only carries starting values into the value chooser, so it never
            /// reports a change.
            /// </summary>
            bool IChanged.IsChanged()
            {
                // N/A...
                return false;
            }

            public void ResetIsChanged()
            {
                // N/A...
            }

            public void Serialize(ISerializer serializer)
            {
                // N/A...
            }

            public void Dispose()
            {
            }
        }
    }
}
