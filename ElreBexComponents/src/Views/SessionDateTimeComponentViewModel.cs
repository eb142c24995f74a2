using System;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.ElreBex.Model.Configuration;

namespace ValbeLia.ElreBex.Views
{
    public class SessionDateTimeComponentViewModel : ReportComponentViewModel
    {
        #region Member Variables
        /// <summary>
        /// The name comes from an expression over the DateTime property, so it follows a rename of
        /// that property.
        /// </summary>
        public static readonly string DateTimePropertyName = TypeUtil.GetPropertyName<SessionDateTimeComponentViewModel>( x => x.DateTime );
        private readonly ViewModelProperty<string> dateTimeProperty;
        private readonly PrincipalHolder<SessionDateTimeConfiguration> configurationHolder;
        private DateTime sessionCreationDateTime;
        private ViewModelPropertyFactory<SessionDateTimeComponentViewModel> propertyFactory;
        #endregion Member Variables

        #region Constructor
        public SessionDateTimeComponentViewModel( IReportComponentConfiguration componentConfiguration, SessionDateTimeConfiguration configuration, IDataProvider dataProvider )
            : base( componentConfiguration )
        {
            designMode = dataProvider.IsDesignTime;
            // A CreationDate of DateTime.MinValue counts as unset, and the report generation time
            // is shown instead.
            if (Equals(dataProvider.Session.CreationDate, System.DateTime.MinValue))
            {
                sessionCreationDateTime = dataProvider.ReportDataProvider.ReportGenerationTime;
            }
            else
            {
                sessionCreationDateTime = dataProvider.Session.CreationDate;    
            }
            configurationHolder = new PrincipalHolder<SessionDateTimeConfiguration>( configuration );
            // The change state is reset so that IsChanged reports only edits made after this view
            // model took the configuration.
            configurationHolder.Principal.ResetIsChanged();
            configurationHolder.Principal.PropertyChanged += OnConfigurationChanged;

            propertyFactory = new ViewModelPropertyFactory<SessionDateTimeComponentViewModel>( OnPropertyChangedEvent );
            // FormatDate reads configurationHolder, so the holder must be set before this call.
            propertyFactory.CreateProperty( DateTimePropertyName, string.Empty, string.Empty, out dateTimeProperty, FormatDate() );
        }
        #endregion Constructor

        #region Public Properties 
        public string DateTime
        {
            get { return dateTimeProperty.Value; }
        }

        #endregion Public Properties

        #region Private Methods
        private void OnConfigurationChanged( object sender, System.ComponentModel.PropertyChangedEventArgs e )
        {
            // Other configuration properties leave the shown text as it is.
            if (e.PropertyName == SessionDateTimeConfiguration.DateTimeOptionsPropertyName)
            {
                dateTimeProperty.Value = FormatDate();
            }
        }    

        /// <summary>
        /// Time gives the short time and DateAndTime gives "g", which is the current culture's
        /// short date with short time. Any other option gives the short date.
        /// </summary>
        private string FormatDate()
        {
            if ( Equals( configurationHolder.Principal.DateTimeOptions, DateTimeFormat.Time ) )
            {
                return sessionCreationDateTime.ToShortTimeString();
            }
            if ( Equals( configurationHolder.Principal.DateTimeOptions, DateTimeFormat.DateAndTime ) )
            {
                return sessionCreationDateTime.ToString( "g" );
            }
            return sessionCreationDateTime.ToShortDateString();
        }
        #endregion Private Methods

        #region Overrides
        /// <summary>
        /// Only configuration edits count as changes. The shown date text does not.
        /// </summary>
        public override bool IsChanged()
        {
            return configurationHolder.Principal.IsChanged();
        }

        public override void Dispose()
        {
            // The handler is detached before the holder and configuration are disposed, so a late
            // change cannot reformat the date.
            configurationHolder.Principal.PropertyChanged -= OnConfigurationChanged;
            configurationHolder.Dispose();
            if ( !designMode )
            {
                configurationHolder.Principal.Dispose();
            }
            propertyFactory.Dispose();
            base.Dispose();
        }
        #endregion Overrides
    }
}
