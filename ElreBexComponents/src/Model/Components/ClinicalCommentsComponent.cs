/*
 * Represents a clinical comments section as a report component whose size, header choice and
 * overflow choice feed a dynamic layout. The Layout overload that takes a size and two flags
 * stores those settings. The LayoutResult overload later passes them, with the header font size,
 * to CommentsComponent.Layout. View-model creation sets an initial size from the size it is given
 * when no positive size is stored yet. Created view models and configuration view models are
 * recorded so Dispose releases them together.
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
using ValbeLia.ElreBex.Views;

namespace ValbeLia.ElreBex.Model.Components
{
    public class ClinicalCommentsComponent : Component, IDynamicLayout, IDynamicLayoutProvider
    {
        #region Nested Class: Initializer
        private class Initializer : IClinicalCommentsComponent
        {
        }
        #endregion

        public const string Moniker = "ClinicalCommentsComponent";
        public const string VersionValue = "1.0";

        /// <summary>
        /// Starts as an empty size; both dimensions must be positive for it to count as set.
        /// </summary>
        private Size initialSize;
        private bool displayHeader;
        private bool useOverflowLayout;

        private List<ClinicalCommentsViewModel> componentViewModelList = new List<ClinicalCommentsViewModel>();
        private List<DefaultConfigurationViewModel> componentConfigurationViewModelList = new List<DefaultConfigurationViewModel>();

        public ClinicalCommentsComponent()
            : base(ComponentType<ClinicalCommentsComponentType>.Instance)
        {
        }

        public ClinicalCommentsComponent(IReportComponent other)
            : this(other as ClinicalCommentsComponent)
        {
        }

        public ClinicalCommentsComponent(ClinicalCommentsComponent other)
            : this(new DelegateValueChooser<IClinicalCommentsComponent>(new Initializer()))
        {
        }

        public ClinicalCommentsComponent(IObjectSource objectSource)
            : this(new DeserializerValueChooser<IClinicalCommentsComponent>(objectSource))
        {
        }

        private ClinicalCommentsComponent(IValueChooser<IClinicalCommentsComponent> initialValueChooser)
            : base(ComponentType<ClinicalCommentsComponentType>.Instance)
        {
        }

        public override IReportComponentViewModel CreateReportComponentViewModel(bool designMode, IDataProvider dataProvider, Size? size = null)
        {
            // A size is only taken when the stored one is not fully positive. For example, a
            // stored 0x0 with a requested 300x200 stores 300x200, and a later request for 500x400
            // keeps 300x200 unless Layout(Size, ...) overrides it. A null size leaves the stored
            // value as it is.
            if (initialSize.Width <= 0 || initialSize.Height <= 0)
            {
                if (size != null)
                {
                    initialSize = size.Value;
                }
            }

            var componentViewModel = new ClinicalCommentsViewModel(dataProvider, initialSize);
            componentViewModelList.Add(componentViewModel);

            return componentViewModel;
        }

        public override IReportComponentConfigurationViewModel CreateReportComponentConfigurationViewModel()
        {
            // The configuration view model is built from the component type, not from any
            // per-component settings object.
            var componentConfigurationViewModel = new DefaultConfigurationViewModel(componentType);
            componentConfigurationViewModelList.Add(componentConfigurationViewModel);
            return componentConfigurationViewModel;
        }

        public override void Serialize(ISerializer serializer)
        {
            // Only the moniker, version and base data are written; the stored size and the two
            // layout flags are not serialized.
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
            base.Serialize(serializer);
        }

        public void Layout(Size size, bool displayHeaderChecked, bool useOverflowLayoutChecked)
        {
            initialSize = size;
            displayHeader = displayHeaderChecked;
            useOverflowLayout = useOverflowLayoutChecked;
        }

        /// <summary>
        /// Uses the stored size and the header and overflow settings, which are an empty size and
        /// false flags until something sets them. The true argument is always passed.
        /// </summary>
        public LayoutResult Layout(LayoutResult lastResult, Size maximumSize, IDataProvider dataProvider)
        {
            return CommentsComponent.Layout(lastResult, initialSize, maximumSize, dataProvider,
                                            componentConfiguration.HeaderTextSettings.FontSize,
                                            true, displayHeader, useOverflowLayout);
        }

        /// <summary>
        /// Null entries are skipped, and both lists are cleared so that repeated calls do not
        /// dispose the same objects again.
        /// </summary>
        public override void Dispose()
        {
            foreach (var componentViewModel in componentViewModelList)
            {
                componentViewModel?.Dispose();
            }

            componentViewModelList.Clear();

            foreach (var componentConfiguration in componentConfigurationViewModelList)
            {
                componentConfiguration?.Dispose();
            }

            componentConfigurationViewModelList.Clear();
        }
    }
}
