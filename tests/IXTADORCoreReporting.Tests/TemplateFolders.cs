/*
 * A disposable test fixture that acts as the reporting configuration. It points a user folder and
 * a locked folder at a unique temporary root and supplies the object factory that rebuilds
 * templates and note components from saved data. StartManager initializes the shared
 * ReportingFactory with this fixture and returns its template manager. NewRepository opens a
 * separate encrypted filesystem repository on the same folders, and AddLocked writes through such
 * a repository. Dispose deletes the whole root, so every template, index and copy a test writes
 * goes with it. NoteComponent is a one-text report component saved under its moniker, with
 * NoteComponentType as its shared type.
 */
using System;
using System.IO;
using System.Windows;
using TestSupport;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Repositories;
using ValbeLia.IxtadorCoreReporting;
using ValbeLia.IxtadorCoreReporting.Data;
using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.IxtadorCoreReporting.Domain.Model;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Model;
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.IxtadorCore.Domain.Model;

namespace IXTADORCoreReporting.Tests
{
    /// <summary>
    /// A user and a locked template folder under a fresh temporary folder, with the object factory
    /// the report manager registers (IXTADORReporting's ReportingObjectFactory) and the test's note component.
    /// </summary>
    internal sealed class TemplateFolders : IReportingConfiguration, ITemplateConfigurationDefaults, IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits without hyphens. Each fixture therefore gets its own
        /// root, and no two tests share template folders.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "TemplateTests" + Guid.NewGuid().ToString("N"));

        public TemplateFolders()
        {
            // Builders are keyed by moniker. Page, TemplateComponentConfiguration,
            // TemplateContainer and TextSettings each get both a source-only builder and one that
            // also takes an initializer, while TemplateComponent gets only the second kind.
            Objects.Add("TemplateConfiguration", source => new TemplateConfiguration(source));
            Objects.Add("Option", source => new Option(source));
            Objects.Add("OrderedOption", source => new OrderedOption(source));
            Objects.Add("Page", source => new Page(source));
            Objects.Add("Page", (source, initializer) => new Page(source, initializer));
            Objects.Add("TemplateComponent", (source, initializer) => new TemplateComponent(source, initializer));
            Objects.Add("TemplateComponentConfiguration", source => new TemplateComponentConfiguration(source));
            Objects.Add("TemplateComponentConfiguration", (source, initializer) => new TemplateComponentConfiguration(source, initializer));
            Objects.Add("TemplateContainer", source => new TemplateContainer(source));
            Objects.Add("TemplateContainer", (source, initializer) => new TemplateContainer(source, initializer));
            Objects.Add("TextSettings", source => new TextSettings(source));
            Objects.Add("TextSettings", (source, initializer) => new TextSettings(source, initializer));
            Objects.Add("MarginSettings", source => new MarginSettings(source));
            Objects.Add("TestInformationConfiguration", source => new TestInformationConfiguration(source));
            Objects.Add("TestInformationOptions", source => new TestInformationOptions(source));
            // NoteComponent registers under the same moniker that its Serialize method writes as
            // the element name. That match is what lets a saved note be rebuilt on load.
            Objects.Add(NoteComponent.Moniker, source => new NoteComponent(source));
        }

        /// <summary>
        /// Auto-property initializers run before the constructor body, so Objects already exists
        /// when the constructor adds builders to it.
        /// </summary>
        public ObjectFactory Objects { get; } = new ObjectFactory();

        public string TemplateRepositoryDirectoryPath => Path.Combine(root, "User");

        public string LockedTemplateRepositoryPath => Path.Combine(root, "Locked");

        public ITemplateSettings TemplateSettings { get; set; }

        public TextSettings HeaderTextSettings { get; } = new TextSettings(new TextSettings.Initializer { FontFamily = "Arial", FontSize = 14 });

        public TextSettings TextSettings { get; } = new TextSettings(new TextSettings.Initializer { FontFamily = "Arial", FontSize = 10 });

        /// <summary>The program's template manager, started on these folders as the report manager starts it.</summary>
        public ITemplateManager StartManager()
        {
            // ReportingFactory.Instance is shared, and every call re-initializes it with this
            // fixture's folders and factory. The tests call this again whenever they want what a
            // newly started manager lists.
            ReportingFactory.Instance.Initialize(this, null, new SessionData(), this, null, Objects, null);
            return ReportingFactory.Instance.TemplateManager;
        }

        /// <summary>A fresh repository on these folders, as the template export and import make one.</summary>
        public FilesystemTemplateRepository NewRepository() =>
            new FilesystemTemplateRepository(TemplateRepositoryDirectoryPath, LockedTemplateRepositoryPath, new CryptoTextReaderWriterFactory(), Objects);

        /// <summary>Writes a locked template into the locked folder, as shipped templates arrive.</summary>
        public void AddLocked(string name)
        {
            var template = new Template { Name = name, Type = TemplateType.Locked };
            // The template is saved with TemplateType.Locked. The tests then find it as the name
            // plus .xml in the Locked folder and listed as Locked.
            NewRepository().SaveTemplate(template, new TemplateInfo(template));
        }

        public void Dispose()
        {
            // The recursive delete removes both subfolders and every file written beneath them.
            Directory.Delete(root, true);
        }
    }

    /// <summary>A report component holding one text, with its component type.</summary>
    public class NoteComponent : Component
    {
        /// <summary>
        /// The same value serves as the factory key and as the serialized element name, so changing
        /// one without the other would stop saved notes from loading.
        /// </summary>
        public const string Moniker = "NoteComponent";

        /// <summary>
        /// Every other constructor chains here, so each note uses the single shared
        /// NoteComponentType instance.
        /// </summary>
        public NoteComponent() : base(ComponentType<NoteComponentType>.Instance)
        {
        }

        public NoteComponent(IReportComponent other) : this()
        {
            // The other component must be a NoteComponent; any other type makes this cast throw.
            Text = ((NoteComponent)other).Text;
        }

        public NoteComponent(IObjectSource source) : this()
        {
            // Choose reads the value stored under nameof(Text), the same key Serialize writes.
            source.Choose(nameof(Text), out string text);
            Text = text;
        }

        public string Text { get; set; }

        public override void Serialize(ISerializer serializer)
        {
            serializer.Name = Moniker;
            serializer.WriteValue(nameof(Text), Text);
        }

        /// <summary>
        /// Returns no view model. These tests never display components.
        /// </summary>
        public override IReportComponentViewModel CreateReportComponentViewModel(bool designMode, IDataProvider dataProvider, Size? size = null) => null;

        public override IReportComponentConfigurationViewModel CreateReportComponentConfigurationViewModel() => new DefaultConfigurationViewModel(ReportComponentType);
    }

    public class NoteComponentType : ComponentType<NoteComponentType>
    {
        /// <summary>
        /// New notes measure 200 wide by 80 high, which is what TemplateManagerTests expects from a
        /// freshly added note.
        /// </summary>
        private const int ComponentDefaultHeight = 80;
        private const int ComponentDefaultWidth = 200;
    }
}
