using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using TestSupport;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCoreReporting.Interfaces;

namespace IXTADORReporting.Tests
{
    /// <summary>
    /// Loads the report manager as the suite does (MEF over IXTADORReporting.dll in the program's
    /// folder) and starts it on a user and a locked template folder under a fresh temporary folder.
    /// </summary>
    internal sealed class ReportingHost : IReportingConfiguration, ITemplateConfigurationDefaults, IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "ReportingTests" + Guid.NewGuid().ToString("N"));

        [Import(typeof(IReportManagerPlugin))]
        public IReportManagerPlugin ReportManager { get; private set; }

        public ReportingHost()
        {
            var catalog = new DirectoryCatalog(AppDomain.CurrentDomain.BaseDirectory, "IXTADORReporting.dll");
            new CompositionContainer(catalog).SatisfyImportsOnce(this);
        }

        public string TemplateRepositoryDirectoryPath => Path.Combine(root, "User");

        public string LockedTemplateRepositoryPath => Path.Combine(root, "Locked");

        /// <summary>The browser's and editor's window settings: no window is opened here.</summary>
        public ITemplateSettings TemplateSettings { get; set; }

        public TextSettings HeaderTextSettings { get; } = new TextSettings(new TextSettings.Initializer { FontFamily = "Arial", FontSize = 14 });

        public TextSettings TextSettings { get; } = new TextSettings(new TextSettings.Initializer { FontFamily = "Arial", FontSize = 10 });

        /// <summary>The report manager, initialized as the suite initializes it.</summary>
        public IReportManagerPlugin Start()
        {
            ReportManager.Initialize(this, TemplateSettings, this, new SessionData(), new SessionData());
            return ReportManager;
        }

        public void Dispose()
        {
            if (Directory.Exists(root))
            {
                Directory.Delete(root, true);
            }
        }
    }
}
