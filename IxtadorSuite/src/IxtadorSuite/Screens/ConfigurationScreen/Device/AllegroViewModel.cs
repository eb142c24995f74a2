/*
 * Lets the user edit two tympanometry settings for the Allegro device: the batch transfer file
 * option and the reflex polarity. The constructor reads the current enum values from
 * Configuration.Instance.TympanometryConfiguration. Through a property factory, it wraps each
 * value in a string-valued property backed by a static string-to-enum mapper. The UI binds to the
 * string side. SaveChanges converts the selections back through MappedValue and writes them to the
 * shared configuration. Dispose releases the base view model first and then the factory.
 */
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuite.Properties;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Configuration = ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities.Configuration;

namespace ValbeLia.IxtadorSuite.Screens.ConfigurationScreen.Device
{
    public class AllegroViewModel : ViewModel
    {
        /// <summary>
        /// Passes the getter as an expression to TypeUtil.GetPropertyName, so the registered name
        /// follows the public property rather than a typed literal.
        /// </summary>
        public static readonly string BatchTransferFileOptionPropertyName = GetPropertyName(x => x.BatchTransferFileOption);
        private readonly MappedViewModelProperty<string, BatchTransferOption> batchTransferFileOptionProperty;
        private const string AllegroDevice = "Allegro";

        /// <summary>
        /// Two entries, keyed by the enum's own ToString text. For example, "NewFilesOnly" maps to
        /// BatchTransferOption.NewFilesOnly, so the choices shown are enum names rather than
        /// resource strings.
        /// </summary>
        private static readonly Mapper<string, BatchTransferOption> BatchTransferOptionValueChoices =
            new Mapper<string, BatchTransferOption>(new List<Tuple<string, BatchTransferOption>>()
            {
                new Tuple<string, BatchTransferOption>(BatchTransferOption.NewFilesOnly.ToString(), BatchTransferOption.NewFilesOnly),
                new Tuple<string, BatchTransferOption>(BatchTransferOption.AllFiles.ToString(), BatchTransferOption.AllFiles),
            })
            {
                CanDispose = false
            };

        public static readonly string ReflexPolarityOptionPropertyName = GetPropertyName(x => x.ReflexPolarityOption);
        private readonly MappedViewModelProperty<string, ReflexPolarityOption> reflexPolarityOptionProperty;

        /// <summary>
        /// The enum is written with its namespace because, inside this class, the bare name
        /// ReflexPolarityOption in an expression binds to the string property of that name rather
        /// than the enum type.
        /// </summary>
        private static readonly Mapper<string, ReflexPolarityOption> ReflexPolarityOptionValueChoices =
            new Mapper<string, ReflexPolarityOption>(new List<Tuple<string, ReflexPolarityOption>>()
            {
                new Tuple<string, ReflexPolarityOption>(IxtadorCore.Configurations.ReflexPolarityOption.Downward.ToString(), IxtadorCore.Configurations.ReflexPolarityOption.Downward),
                new Tuple<string, ReflexPolarityOption>(IxtadorCore.Configurations.ReflexPolarityOption.Upward.ToString(), IxtadorCore.Configurations.ReflexPolarityOption.Upward),
            })
            {
                CanDispose = false
            };

        private static string GetPropertyName(Expression<Func<AllegroViewModel, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }


        private ViewModelPropertyFactory<AllegroViewModel> propertyFactory;

        public AllegroViewModel()
        {
            // Reads the tympanometry configuration once. The factory receives this view model's
            // OnPropertyChangedEvent as its change callback.
            Name = AllegroDevice;

            var tympConfig = Configuration.Instance.TympanometryConfiguration;
            propertyFactory = new ViewModelPropertyFactory<AllegroViewModel>(OnPropertyChangedEvent);
            // The same resource phrase fills both text arguments. The stored enum value is the
            // initial selection, and the mapper relates it to its string key.
            propertyFactory.CreateProperty(
                BatchTransferFileOptionPropertyName,
                Resources.BatchTransferOptionPhrase,
                Resources.BatchTransferOptionPhrase,
                out batchTransferFileOptionProperty,
                BatchTransferOptionValueChoices,
                tympConfig.BatchTransferFileOption);

            propertyFactory.CreateProperty(
                ReflexPolarityOptionPropertyName,
                Resources.ReflexPolarityOptionsPhrase,
                Resources.ReflexPolarityOptionsPhrase,
                out reflexPolarityOptionProperty,
                ReflexPolarityOptionValueChoices,
                tympConfig.ReflexPolarityOption);
        }

        /// <summary>
        /// Exposes only the string side. The enum value is read through MappedValue in SaveChanges.
        /// </summary>
        public IViewModelProperty<string> BatchTransferFileOption
        {
            get { return batchTransferFileOptionProperty; }
        }

        public IViewModelProperty<string> ReflexPolarityOption
        {
            get { return reflexPolarityOptionProperty; }
        }

        /// <summary>
        /// Settings are copied back to the shared configuration only in this method. Each string
        /// selection is turned back into its enum by the mapper, e.g. "Upward" becomes
        /// ReflexPolarityOption.Upward.
        /// </summary>
        public void SaveChanges()
        {
            Configuration.Instance.TympanometryConfiguration.BatchTransferFileOption = batchTransferFileOptionProperty.MappedValue;
            Configuration.Instance.TympanometryConfiguration.ReflexPolarityOption = reflexPolarityOptionProperty.MappedValue;
        }

        /// <summary>
        /// Base view model first, then the factory that created the two properties.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            propertyFactory.Dispose();
        }
    }
}
