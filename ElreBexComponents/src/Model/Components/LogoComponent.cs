/*
 * A logo report block that keeps no state beyond what the base component holds. Every constructor
 * ends in the parameterless one, and change tracking is left to the base class. Each view model is
 * built from the data provider alone and kept until Dispose. The configuration panel gets a null
 * view model titled with the logo phrase.
 */
using System.Collections.Generic;
using System.Windows;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Model;
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.ElreBex.Properties;
using ValbeLia.ElreBex.Views;

namespace ValbeLia.ElreBex.Model.Components
{
    /// <summary>
    /// The clinic's logo. It holds no settings of its own: the picture is the one the report
    /// configuration's logo path names, so only the block itself is saved.
    /// </summary>
    public class LogoComponent : Component
    {
        public const string Moniker = "LogoComponent";
        public const string VersionValue = "1.0";

        private readonly List<LogoViewModel> componentViewModelList = new List<LogoViewModel>();

        public LogoComponent()
            : base(ComponentType<LogoComponentType>.Instance)
        {
        }

        /// <summary>
        /// Both the copy constructor and the loading constructor ignore their argument, because
        /// this class has no fields to copy or read.
        /// </summary>
        public LogoComponent(IReportComponent other)
            : this()
        {
        }

        public LogoComponent(IObjectSource objectSource)
            : this()
        {
        }

        public override IReportComponentViewModel CreateReportComponentViewModel(bool designMode, IDataProvider dataProvider, Size? size = null)
        {
            var viewModel = new LogoViewModel(dataProvider);
            componentViewModelList.Add(viewModel);
            return viewModel;
        }

        public override IReportComponentConfigurationViewModel CreateReportComponentConfigurationViewModel()
        {
            return new NullReportComponentConfigurationViewModel(Resources.LogoPropertiesPhrase);
        }

        public override void Serialize(ISerializer serializer)
        {
            serializer.Name = Moniker;
            serializer.WriteVersion(VersionValue);
            // Only the name, the version and the base data are written, and the loading
            // constructor reads nothing back.
            base.Serialize(serializer);
        }

        public override void Dispose()
        {
            componentViewModelList.ForEach(vm => vm?.Dispose());
            componentViewModelList.Clear();
        }
    }
}
