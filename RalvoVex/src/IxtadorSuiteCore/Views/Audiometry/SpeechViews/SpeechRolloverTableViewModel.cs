/*
 * Builds the rows of a speech rollover results table from a session's device audiometry data.
 * SpeechRolloverTableViewModel loads that data into a SpeechAudiogramDataPointManager and turns
 * each rollover curve item it yields into a SpeechRolloverTableEntryViewModel. Each row captures
 * display strings for measurement, ear, intensity range, rollover index, word list and assist
 * once, at construction. The whole list is rebuilt and reassigned whenever the held session raises
 * a property change. SpeechTestTypeExtensions maps test types to the measurement shown in each
 * row.
 */
namespace ValbeLia.IxtadorSuiteCore.Views.Audiometry.SpeechViews;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.IxtadorSuiteCore.Properties;
using ValbeLia.IxtadorSuiteCore.Views.Audiometry.FineResolution;
using EvnoVik;
using EvnoVik.TestData.Speech;

/// <summary>
/// Immutable row: every property is set once in the constructor, so a changed session is reflected
/// only by building new rows.
/// </summary>
public class SpeechRolloverTableEntryViewModel : ViewModel
{
    /// <summary>
    /// Initializes a new instance of the <see cref="SpeechRolloverTableEntryViewModel" /> class.
    /// </summary>
    /// <param name="curveItem">The <see cref="BasicSpeechAudiogramCurveItem" /> whose data to obtain.</param>
    public SpeechRolloverTableEntryViewModel(BasicSpeechAudiogramCurveItem curveItem)
    {
        ArgumentUtil.VerifyMandatoryArgument(curveItem, nameof(curveItem));

        // Takes the measurement from the first data item, so the curve item must have at least
        // one, since First throws on an empty sequence.
        this.SpeechMeasurement = curveItem.DataItems.First().SpeechTestType.ToSpeechMeasurement();
        // Any sound-field data item makes the row's ear Both regardless of the curve's own ear
        // side; EarText follows the same rule and uses the localized both phrase.
        this.Ear = curveItem.DataItems.Any(x => x.IsBlackSF) ? Ear.Both : curveItem.EarSide.FromShelbyEarSide();
        this.EarText = curveItem.DataItems.Any(x => x.IsBlackSF) ? Properties.Resources.BothPhrase : this.Ear.ToString();
        // Invariant culture keeps the decimal separator fixed, so 12.5 shows as "12.5" under every
        // UI culture.
        this.MinimumIntensityLevel = curveItem.PbMin.ToString(CultureInfo.InvariantCulture);
        this.MaximumIntensityLevel = curveItem.PbMax.ToString(CultureInfo.InvariantCulture);
        this.RolloverIndex = curveItem.RiIndex.ToString(CultureInfo.InvariantCulture);
        this.WordListName = curveItem.WordlistName;
        // With no data items the assist falls back to the unaided hearing condition.
        var assist = curveItem.DataItems.Any()
            ? curveItem.DataItems.First().SpeechMeasConditionsRecord.HearingCondition.ToAssist()
            : HearingConditionDevice.Unaided.ToAssist();
        // Unaided or a null assist gives an empty string, so the column only shows an actual
        // assist.
        this.Assist = Equals(assist, ValbeLia.GaldaLin.Domain.Model.Assist.Unaided) || assist == null ? string.Empty : assist.LinguaFranca;
    }

    public SpeechMeasurement SpeechMeasurement { get; }
    public Ear Ear { get; }
    public string EarText { get; }
    public string MinimumIntensityLevel { get; }
    public string MaximumIntensityLevel { get; }
    public string RolloverIndex { get; }
    public string WordListName { get; }
    public string Assist { get; }
}

public static class SpeechTestTypeExtensions
{
    /// <summary>
    /// Maps the six listed test types; any other value returns null, which the row then stores as
    /// its measurement.
    /// </summary>
    public static SpeechMeasurement ToSpeechMeasurement(this SpeechTestType testType)
    {
        switch (testType)
        {
            case SpeechTestType.SRT:
                return SpeechMeasurement.SpeechReceptionThreshold;
            case SpeechTestType.SDT:
                return SpeechMeasurement.SpeechDetectionThreshold;
            case SpeechTestType.WRS:
                return SpeechMeasurement.WordRecognitionScore;
            case SpeechTestType.SRS:
                return SpeechMeasurement.SentenceRecognitionScore;
            case SpeechTestType.MCL:
                return SpeechMeasurement.MostComfortableListening;
            case SpeechTestType.UCL:
                return SpeechMeasurement.UncomfortableListening;
        }

        return null;
    }
}

/// <summary>
/// View Model for a Speech Rollover Table.
/// </summary>
public class SpeechRolloverTableViewModel : ViewModel
{
    /// <summary>
    /// Initializes a new instance of the <see cref="SpeechRolloverTableViewModel" /> class.
    /// </summary>
    /// <param name="session">The <see cref="Session" /> whose data to obtain.</param>
    public SpeechRolloverTableViewModel(Session session)
    {
        this.Name = Properties.Resources.SpeechRolloverResultsPhrase;
        // Property changes on the holder rebuild the table through UpdateData.
        this.SessionHolder = new PrincipalHolder<Session>(session);
        this.SessionHolder.PropertyChanged += this.SessionHolderOnPropertyChanged;

        // The initial rows come from the session argument itself rather than from the holder.
        this.TableEntryViewModels = GetEntries(session);
    }

    public List<SpeechRolloverTableEntryViewModel> TableEntryViewModels
    {
        get =>this.tableEntryViewModels;
        set =>this.SetProperty(ref this.tableEntryViewModels, value);
    }

    public PrincipalHolder<Session> SessionHolder { get; }

    /// <summary>
    /// Rebuilds every row from the holder's current session and replaces the list, so the setter's
    /// notification refreshes the binding; a missing session gives a null list.
    /// </summary>
    public void UpdateData()
    {
        Session session = this.SessionHolder.Principal;
        this.TableEntryViewModels = GetEntries(session);
    }

    /// <summary>
    /// Fires when the property of the Session principal changes.
    /// </summary>
    /// <param name="sender">Object doing the sending.</param>
    /// <param name="propertyChangedEventArgs">Arguments for the property that changed.</param>
    private void SessionHolderOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
    {
        this.UpdateData();
    }

    /// <summary>
    /// Backing field for TableEntryViewModels.
    /// </summary>
    private List<SpeechRolloverTableEntryViewModel> tableEntryViewModels;

    /// <summary>
    /// Returns null rather than an empty list when the session has no device audiometry data or no
    /// Speech test. The Speech test only gates the build, because the rows come from the audiometry
    /// data.
    /// </summary>
    public static List<SpeechRolloverTableEntryViewModel> GetEntries(Session session)
    {
        var audSession = session?.SpiritIIAudData?.DeviceAudSession;
        var data = audSession?.AudData;
        if (data == null)
        {
            return null;
        }

        Speech speech = session.FindTest<Speech>();
        if (speech == null)
        {
            return null;
        }

        // A new manager is created on each call, so no curve state carries over between rebuilds.
        SpeechAudiogramDataPointManager dataPointManager = new SpeechAudiogramDataPointManager();
        dataPointManager.LoadSpeechAudiogramData(data);

        // One row per rollover curve item, in the order the manager returns them.
        return dataPointManager.CurveManager.RolloverTableData
            .Select(x => new SpeechRolloverTableEntryViewModel(x)).ToList();
    }

    /// <summary>
    /// Dispose this instance tidying up the <see cref="PrincipalHolder" /> event subscriptions.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();

        this.SessionHolder.Dispose();
        this.SessionHolder.PropertyChanged -= this.SessionHolderOnPropertyChanged;
        // Each row is disposed and the list cleared, so the rows built last are disposed together
        // with this view model.
        this.TableEntryViewModels?.ForEach(vm => vm.Dispose());
        this.TableEntryViewModels?.Clear();
    }
}
