/*
 * Wraps an approval-block configuration as a report component and hands out view models built from
 * it. Every public constructor leads to the private one through a value chooser. New components
 * and copies supply an Initializer that holds a fresh or copied configuration. Loading supplies a
 * deserializer over an object source instead. The chosen configuration is kept for the component's
 * lifetime and is the state that view models, serialization and change tracking all share. Each
 * view model it creates is recorded, so Dispose can release them together.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Model;
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.ElreBex.Model.Configuration;
using ValbeLia.ElreBex.Views;
using ValbeLia.IxtadorCoreReporting.Domain;

namespace ValbeLia.ElreBex.Model.Components
{
    public class ApprovalBlockComponent : Component
    {
        public ApprovalBlockComponent()
            : this(new DelegateValueChooser<IApprovalBlockComponent>(
                       new Initializer {Configuration = new ApprovalBlockConfiguration()}))
        {
        }

        /// <summary>
        /// Callers must pass an ApprovalBlockComponent: the as cast yields null for any other
        /// component, and the chained constructor then reads Configuration from that argument.
        /// </summary>
        public ApprovalBlockComponent(IReportComponent other)
            : this(other as ApprovalBlockComponent)
        {
            
        }

        /// <summary>
        /// The copy gets a new ApprovalBlockConfiguration built from the one in other, rather than
        /// holding the same configuration object.
        /// </summary>
        public ApprovalBlockComponent(ApprovalBlockComponent other)
            : this(new DelegateValueChooser<IApprovalBlockComponent>(
                       new Initializer {Configuration = new ApprovalBlockConfiguration(other.Configuration) }))
        {
        }

        public ApprovalBlockComponent(IObjectSource objectSource)
            : this(new DeserializerValueChooser<IApprovalBlockComponent>(objectSource))
        {
        }

        private ApprovalBlockComponent(IValueChooser<IApprovalBlockComponent> initialValueChooser) : base(ComponentType<ApprovalBlockComponentType>.Instance)
        {
            // ChooseSerializable picks the Configuration value from the chooser, which is either
            // the Initializer's property or the deserialized entry. The returned delegate is
            // invoked with the property name as the serialized key, the same key that Serialize
            // writes.
            configuration = initialValueChooser.ChooseSerializable(x => x.Configuration, TypeUtil.GetType(() => Configuration)).Invoke(ConfigurationPropertyName);

            approvalBlockComponentViewModelList = new List<ApprovalBlockViewModel>();
            componentConfigurationViewModelList = new List<ComponentConfigurationViewModel>();
        }

        public ApprovalBlockConfiguration Configuration
        {
            get
            {
                return configuration;
            }
        }

        /// <summary>
        /// designMode and size are not used here; each call makes a new view model over the shared
        /// configuration and records it for disposal.
        /// </summary>
        public override IReportComponentViewModel CreateReportComponentViewModel(bool designMode, IDataProvider dataProvider, Size? size = null)
        {
            var componentViewModel = new ApprovalBlockViewModel(componentConfiguration, configuration, dataProvider);
            approvalBlockComponentViewModelList.Add(componentViewModel);
            return componentViewModel;
        }

        public override IReportComponentConfigurationViewModel CreateReportComponentConfigurationViewModel()
        {
            var componentConfigurationViewModel = new ComponentConfigurationViewModel(configuration);
            componentConfigurationViewModelList.Add(componentConfigurationViewModel);
            return componentConfigurationViewModel;
        }

        public override void Serialize(ISerializer serializer)
        {
            // Writes the moniker and version before the base data, then writes the configuration
            // under the key that the deserializing constructor reads back.
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
            base.Serialize(serializer);

            serializer.WriteValue(ConfigurationPropertyName, configuration);
        }

        /// <summary>
        /// Change state lives entirely in the configuration, so only edits to it mark the component
        /// as changed.
        /// </summary>
        public override bool IsChanged()
        {
            return configuration.IsChanged();
        }

        public override void ResetIsChanged()
        {
            configuration.ResetIsChanged();
        }

        /// <summary>
        /// Null entries are skipped, and the lists are cleared after disposal, so a second Dispose
        /// finds nothing to release again.
        /// </summary>
        public override void Dispose()
        {
            foreach (var componentViewModel in approvalBlockComponentViewModelList)
            {
                componentViewModel?.Dispose();
            }

            approvalBlockComponentViewModelList.Clear();

            foreach (var componentConfiguration in componentConfigurationViewModelList)
            {
                componentConfiguration?.Dispose();
            }

            componentConfigurationViewModelList.Clear();
        }

        #region Nested Class: Initializer
        private class Initializer : IApprovalBlockComponent
        {
            public ApprovalBlockConfiguration Configuration
            {
                get;
                set;
            }
        }
        #endregion

        public const string Moniker = "ApprovalBlockComponent";
        public const string VersionValue = "1.0";

        private readonly ApprovalBlockConfiguration configuration;
        /// <summary>
        /// Computed once from the Configuration property expression; it names the serialized entry
        /// in both the constructor and Serialize.
        /// </summary>
        private static readonly string ConfigurationPropertyName = TypeUtil.GetPropertyName<ApprovalBlockComponent>(x => x.Configuration);

        private List<ApprovalBlockViewModel> approvalBlockComponentViewModelList;
        private List<ComponentConfigurationViewModel> componentConfigurationViewModelList;
    }
}
