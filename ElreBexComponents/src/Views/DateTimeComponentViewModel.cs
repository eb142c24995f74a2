/*
 * Shows the report's generation time as text, formatted as a date, a time, or both, according to
 * the DateTime configuration. The time is captured once at construction. A later change to the
 * configuration's DateTimeOptions re-formats that same instant into the DateTime property.
 */
using System;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.ElreBex.Model.Configuration;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Interfaces;

namespace ValbeLia.ElreBex.Views
{
    public class DateTimeComponentViewModel : ReportComponentViewModel
    {
        #region Property names

        public static readonly string DateTimePropertyName =
            TypeUtil.GetPropertyName<DateTimeComponentViewModel>(x => x.DateTime);
        #endregion

        private readonly ViewModelProperty<string> dateTimeProperty;

        private readonly PrincipalHolder<DateTimeConfiguration> configurationHolder;

        private DateTime reportCreationDateTime;

        private ViewModelPropertyFactory<DateTimeComponentViewModel> propertyFactory;

        public DateTimeComponentViewModel(IReportComponentConfiguration componentConfiguration, DateTimeConfiguration configuration, IDataProvider dataProvider)
            : base(componentConfiguration)
        {
            designMode = dataProvider.IsDesignTime;
            configurationHolder = new PrincipalHolder<DateTimeConfiguration>(configuration);
            // Must be set before the property is created below, since the property's initial value
            // comes from FormatDate.
            reportCreationDateTime = dataProvider.ReportDataProvider.ReportGenerationTime;
            // The change flag is reset before the handler is attached, so IsChanged starts from a
            // reset state.
            configurationHolder.Principal.ResetIsChanged();
            configurationHolder.Principal.PropertyChanged += OnConfigurationChanged;
            propertyFactory = new ViewModelPropertyFactory<DateTimeComponentViewModel>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(DateTimePropertyName, "", "", out dateTimeProperty, FormatDate()); 
        }

        public string DateTime
        {
            get { return dateTimeProperty.Value; }
        }

        private void OnConfigurationChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Changes to any other configuration property leave the displayed text as it is.
            if (e.PropertyName == DateTimeConfiguration.DateTimeOptionsPropertyName)
            {
                dateTimeProperty.Value = FormatDate();
            }
        }

        private string FormatDate()
        {
            
            // Time gives the short time, DateAndTime the general short date and time pattern, and
            // any other option the short date, all in the current culture.
            if (Equals(configurationHolder.Principal.DateTimeOptions, DateTimeFormat.Time)) return reportCreationDateTime.ToShortTimeString();
            if (Equals(configurationHolder.Principal.DateTimeOptions, DateTimeFormat.DateAndTime)) return reportCreationDateTime.ToString("g");
            return reportCreationDateTime.ToShortDateString();
        }

        public override bool IsChanged()
        {
            return configurationHolder.Principal.IsChanged();
        }

        public override void Dispose()
        {
            // The configuration itself is disposed only outside design time, after its handler is
            // removed and the holder is disposed.
            configurationHolder.Principal.PropertyChanged -= OnConfigurationChanged;
            configurationHolder.Dispose();
            if (!designMode)
            {
                configurationHolder.Principal.Dispose();
            }
            propertyFactory.Dispose();
            base.Dispose();
        }
     
    }
}
