/*
 * Produces the formatted page-number text for a report component from the configured format and
 * the report data provider's current page and total page count. Two principal holders watch the
 * configuration's PageNumberFormat and the provider's Page and TotalPages. Any change to these
 * recomputes the text and raises a change notification for PageNumber. Lock freezes the text at
 * its last value, because every update returns early once locked. Dispose detaches the same three
 * handlers before disposing the holders.
 */
using System.ComponentModel;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.ElreBex.Model.Configuration;
using ValbeLia.IxtadorSuiteCore.Properties;

namespace ValbeLia.ElreBex.Views
{
    public class PageNumberViewModel : ReportComponentViewModel, ILockableReportComponentViewModel
    {
        public static readonly string PageNumberPropertyName = ValbeLia.IxtadorCore.Util.TypeUtil.GetPropertyName<PageNumberViewModel>(x => x.PageNumber);
        public static readonly string PageNumberFormatPropertyName = ValbeLia.IxtadorCore.Util.TypeUtil.GetPropertyName<PageNumberViewModel>(x => x.PageNumberFormat);

        /// <summary>
        /// Used to watch for changes in the page number format in the configuration.
        /// </summary>
        private readonly PrincipalHolder<PageNumberConfiguration> configurationHolder;

        /// <summary>
        /// Used to watch for changes in any of the page number values from the data provider.
        /// </summary>
        private readonly PrincipalHolder<IReportDataProvider> dataProviderHolder;

        /// <summary>
        /// Current selected page number format.
        /// </summary>
        private Property<PageNumberFormat> pageNumberFormatProperty;

        /// <summary>
        /// Set by Lock and never cleared in this class; once true, UpdatePageNumber no longer
        /// changes formattedPageNumber.
        /// </summary>
        private bool locked;
        /// <summary>
        /// Cached text returned by PageNumber; it is first filled by the constructor's call to
        /// UpdatePageNumber.
        /// </summary>
        private string formattedPageNumber;


        public PageNumberViewModel(IReportComponentConfiguration componentConfiguration, PageNumberConfiguration configuration,
            IDataProvider dataProvider, bool designMode)
            : base(componentConfiguration)
        {
            configurationHolder = new PrincipalHolder<PageNumberConfiguration>(configuration);
            configurationHolder.Add(p=>p.PageNumberFormat, OnPageNumberProvidersChanged);

            // Design mode comes from either the argument or the provider, and it later decides
            // whether Dispose also disposes the configuration.
            this.designMode = designMode || dataProvider.IsDesignTime;
            // Holds the ReportDataProvider as it was at construction; dataProvider is dereferenced
            // here, so it must not be null.
            dataProviderHolder = new PrincipalHolder<IReportDataProvider>(dataProvider.ReportDataProvider);
            dataProviderHolder.Add(p=>p.Page, OnPageNumberProvidersChanged);
            dataProviderHolder.Add(p=>p.TotalPages, OnPageNumberProvidersChanged);

            // Computes the initial text, so PageNumber is populated before any change event
            // arrives.
            UpdatePageNumber();
        }

        /// <summary>
        /// Gets the page number for the current report page, formatted for this report component.
        /// </summary>
        public string PageNumber => formattedPageNumber;

        public PageNumberFormat PageNumberFormat => configurationHolder.Principal.PageNumberFormat;

        public void Lock()
        {
            locked = true;
        }

        /// <summary>
        /// All three watched properties share this handler, and the event data is ignored because
        /// the text is rebuilt from the current values.
        /// </summary>
        private void OnPageNumberProvidersChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdatePageNumber();
        }

        private void UpdatePageNumber()
        {
            if (locked)
            {
                return;
            }

            // The PageNumber format shows only the current page, and every other format also
            // appends the total: page 3 of 10 gives PagePhrase, 3, PageOfPhrase and 10, joined by
            // single spaces.
            if (configurationHolder.Principal.PageNumberFormat.Equals(PageNumberFormat.PageNumber))
            {
                formattedPageNumber = string.Format("{0} {1}", Resources.PagePhrase, dataProviderHolder.Principal.Page);
            }
            else
            {
                formattedPageNumber = string.Format("{0} {1} {2} {3}", Resources.PagePhrase, dataProviderHolder.Principal.Page, Resources.PageOfPhrase, dataProviderHolder.Principal.TotalPages);
            }

            RaisePropertyChangedEvent(PageNumberPropertyName);
        }

        public override bool IsChanged()
        {
            return pageNumberFormatProperty != null && pageNumberFormatProperty.IsChanged();
        }

        public override void Dispose()
        {
            // Handlers are removed before the holders are disposed, mirroring the three Add calls
            // in the constructor.
            configurationHolder.Remove(p => p.PageNumberFormat, OnPageNumberProvidersChanged);
            dataProviderHolder.Remove(p => p.Page, OnPageNumberProvidersChanged);
            dataProviderHolder.Remove(p => p.TotalPages, OnPageNumberProvidersChanged);
            configurationHolder.Dispose();
            
            // Outside design mode the view model also disposes the configuration it was given,
            // while in design mode that configuration is left alive.
            if (!designMode)
            {
                configurationHolder.Principal.Dispose();
            }

            dataProviderHolder.Dispose();
            base.Dispose();
        }
    }
}
