/*
 * Shows the masking values for one ear's audiogram and keeps them current while the session or the
 * configuration changes. The constructor chooses a fixed grid width from the audiogram format,
 * subscribes to change events on the masking table option and on the session holder, sets the
 * visibility and then loads the data. Loading always rebuilds the whole MaskingValues sequence
 * through SessionUtil.GetMaskingData, whether a session change or an UpdateData call starts it.
 * Dispose removes every handler the constructor added.
 */
using System.Collections.Generic;
using System.Windows;
using Ixtador.Audiogram.Helpers;
using Ixtador.Audiogram.Models;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Source.Domain.Audiometry.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Source.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Views.Audiometry.Configuration;

namespace ValbeLia.IxtadorSuiteCore.Views.Audiometry
{
    public class MaskingGridViewModel: ViewModel
    {
        /// <summary>
        /// Outside design mode the masking data is always visible; only in design mode does the
        /// masking table's IsSelected flag decide.
        /// </summary>
        private readonly bool designMode;
        private IEnumerable<MaskingTableValue> maskingValues;
        private GridLength maskingGridWidth;
        private Visibility maskingDataVisibility;
        /// <summary>
        /// Column widths for the two audiogram formats: 643 for FullFrequency, 306 for any other
        /// format.
        /// </summary>
        private const int StandardMaskingGridWidth = 306;
        private const int FullMaskingGridWidth = 643;

        public MaskingGridViewModel(Ear ear, AudiogramConfiguration configuration, PrincipalHolder<Session> sessionHolder, DoubleRange xAxisRange, bool designMode)
        {
            Ear = ear;
            this.designMode = designMode;
            XAxisRange = xAxisRange;
            // The zero width is replaced in both branches below, and it is written to the field so
            // no change notification is raised.
            maskingGridWidth = new GridLength(0.0);
            if(Equals(configuration.AudiogramFormat, AudiogramFormat.FullFrequency))
            {
                maskingGridWidth = new GridLength(FullMaskingGridWidth);
            }
            else 
            {
                maskingGridWidth = new GridLength(StandardMaskingGridWidth);
            }

            // The configuration is wrapped in a holder that this view model owns and disposes. The
            // session holder is passed in and is only unsubscribed.
            ConfigurationHolder = new PrincipalHolder<AudiogramConfiguration>(configuration);
            ConfigurationHolder.Principal.AudiogramOptions.MaskingTable.PropertyChanged += OnMaskingTablePropertyChanged;
            SessionHolder = sessionHolder;
            // A change to the session's Tests and any PropertyChanged on the holder both go to the
            // same handler. Each one reloads the full masking data.
            SessionHolder.Add(x => x.Tests, OnSessionTestsChangedEvent);
            SessionHolder.PropertyChanged += OnSessionTestsChangedEvent;
            MaskingDataVisibility = !designMode || configuration.AudiogramOptions.MaskingTable.IsSelected ? Visibility.Visible : Visibility.Collapsed;
            // This must run last, because LoadData reads SessionHolder, Ear and
            // ConfigurationHolder.
            LoadData();
        }

        public PrincipalHolder<Session> SessionHolder { get; set; }

        public PrincipalHolder<AudiogramConfiguration> ConfigurationHolder { get; set; }

        public Ear Ear { get; set; }
        
        public DoubleRange XAxisRange { get; }

        public Visibility MaskingDataVisibility
        {
            get
            {
                return maskingDataVisibility;
            }

            set
            {
                SetProperty(ref maskingDataVisibility, value, nameof(MaskingDataVisibility));
            }
        }

        public IEnumerable<MaskingTableValue> MaskingValues
        {
            get
            {
                return maskingValues;
            }

            set
            {
                SetProperty(ref maskingValues, value, nameof(MaskingValues));
            }
        }

        public GridLength MaskingGridWidth
        {
            get
            {
                return maskingGridWidth;
            }

            set
            {
                SetProperty(ref maskingGridWidth, value, nameof(MaskingGridWidth));
            }
        }

        private void OnMaskingTablePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Repeats the constructor's rule, so any property change on the masking table
            // re-evaluates visibility against the current IsSelected value.
            MaskingDataVisibility = !designMode || ConfigurationHolder.Principal.AudiogramOptions.MaskingTable.IsSelected ? Visibility.Visible : Visibility.Collapsed;
        }

        private void OnSessionTestsChangedEvent(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            LoadData();
        }

        /// <summary>
        /// Public entry point that forces a reload without a session change event.
        /// </summary>
        public void UpdateData()
        {
            LoadData();
        }

        private void LoadData()
        {
            // Assigns a new sequence through SetProperty, so bindings refresh when the result is a
            // different instance.
            MaskingValues = SessionUtil.GetMaskingData(SessionHolder.Principal, Ear, ConfigurationHolder.Principal.AudiogramFormat);
        }

        public override void Dispose()
        {
            base.Dispose();
            // Unsubscribes while the holder still exists, before disposing it, because the handler
            // was attached to an object reached through ConfigurationHolder.Principal.
            ConfigurationHolder.Principal.AudiogramOptions.MaskingTable.PropertyChanged -= OnMaskingTablePropertyChanged;
            ConfigurationHolder.Dispose();
            SessionHolder.PropertyChanged -= OnSessionTestsChangedEvent;
            SessionHolder.Remove(x => x.Tests, OnSessionTestsChangedEvent);
        }
    }
}
