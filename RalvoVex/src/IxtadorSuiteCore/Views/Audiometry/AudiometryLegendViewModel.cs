/*
 * Builds the data for an audiogram legend. For each selected option in the configuration, it
 * creates one entry whose symbols come from three static lookup tables: one for the left ear, one
 * for the right ear and one for both ears, all keyed by the legend option's property name. The
 * constructor resolves the side of the primary ear and of its other ear, then calls GetSymbol
 * three times per option. GetSymbol picks a table by side and returns null when that table lacks
 * the option. The ear labels exposed alongside the entries are the display strings for those same
 * ears.
 */
using System.Collections.Generic;
using Ixtador.Audiogram.Converters;
using Ixtador.Audiogram.Helpers;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Source.Graphing;
using ValbeLia.IxtadorSuiteCore.Views.Audiometry.Configuration;
using ValbeLia.IxtadorSuiteCore.Views.Audiometry.Model;
using EvnoVik;

namespace ValbeLia.IxtadorSuiteCore.Views.Audiometry
{
public class AudiometryLegendViewModel : ViewModel
{
/// <summary>
/// Left-ear symbol template names keyed by legend option name, used by GetSymbol for EarSide.Left.
/// Options absent here, such as BcForeheadPropertyName or WeberNoResponsePropertyName, get a null
/// left symbol.
/// </summary>
private static readonly Dictionary<string, string> LeftSymbolTemplates = new Dictionary<string, string>
{
{AudiometryLegendOptions.AcUnmaskedPropertyName, "LeftAir"},
{AudiometryLegendOptions.AcNoResponsePropertyName, "LeftAirNoResponse"},
{AudiometryLegendOptions.AcVibrotactilePropertyName, "LeftAirVt"},
{AudiometryLegendOptions.AcMaskedPropertyName, "LeftAirMasked"},
{AudiometryLegendOptions.AcMaskedNoResponsePropertyName, "LeftAirMaskedNoResponse"},
{AudiometryLegendOptions.AcMaskedVibrotactilePropertyName, "LeftAirMaskedVt"},
{AudiometryLegendOptions.BcUnmaskedPropertyName, "LeftBone"},
{AudiometryLegendOptions.BcNoResponsePropertyName, "LeftBoneNoResponse"},
{AudiometryLegendOptions.BcVibrotactilePropertyName, "LeftBoneVt"},
{AudiometryLegendOptions.BcMaskedPropertyName, "LeftBoneMasked"},
{AudiometryLegendOptions.BcMaskedNoResponsePropertyName, "LeftBoneMaskedNoResponse"},
{AudiometryLegendOptions.BcMaskedVibrotactilePropertyName, "LeftBoneMaskedVt"},
{AudiometryLegendOptions.BcForeheadMaskedPropertyName, "LeftForeheadMasked"},
{AudiometryLegendOptions.BcForeheadMaskedNoResponsePropertyName, "LeftForeheadMaskedNoResponse"},
{AudiometryLegendOptions.BcForeheadMaskedVibrotactilePropertyName, "LeftForeheadMaskedVt"},
{AudiometryLegendOptions.SoundFieldPropertyName, "LeftSoundFieldUnaidedColored"},
{AudiometryLegendOptions.SoundFieldMaskedPropertyName, "LeftSoundFieldUnaidedMasked"},
{AudiometryLegendOptions.SoundFieldMaskedNoResponsePropertyName, "LeftSoundFieldUnaidedMaskedNoResponse"},
{AudiometryLegendOptions.SoundFieldNoResponsePropertyName, "LeftSoundFieldUnaidedNoResponseColored"},
{AudiometryLegendOptions.SoundFieldHearingAidPropertyName, "LeftSoundFieldHearingAidColored"},
{AudiometryLegendOptions.SoundFieldHearingAidNoResponsePropertyName, "LeftSoundFieldHearingAidNoResponseColored"},
{AudiometryLegendOptions.SoundFieldCochlearPropertyName, "LeftSoundFieldCochlearImplantColored"},
{AudiometryLegendOptions.SoundFieldCochlearNoResponsePropertyName, "LeftSoundFieldCochlearImplantNoResponseColored"},
{AudiometryLegendOptions.MCLPropertyName, "LeftMostComfortableLevel"},
{AudiometryLegendOptions.MCLNoResponsePropertyName, "LeftMostComfortableLevelNoResponse"},
{AudiometryLegendOptions.UCLPropertyName, "LeftUncomfortableLevel"},
{AudiometryLegendOptions.UCLNoResponsePropertyName, "LeftUncomfortableLevelNoResponse"},
{AudiometryLegendOptions.TENPropertyName, "LeftTen"},
{AudiometryLegendOptions.TENNoResponsePropertyName, "LeftTenNoResponse"},
{AudiometryLegendOptions.TinnitusPropertyName, "LeftTinnitus"},
{AudiometryLegendOptions.TinnitusNoResponsePropertyName, "LeftTinnitusNoResponse"},
{AudiometryLegendOptions.GenericNoResponsePropertyName, "LeftGenericNoResponse"},
{AudiometryLegendOptions.GenericVibrotactilePropertyName, "LeftGenericVibrotactile"},
{AudiometryLegendOptions.WeberPropertyName, "WeberLeftIcon"},
};

/// <summary>
/// Right-ear counterpart of LeftSymbolTemplates with the same keys, used for EarSide.Right. A key
/// present in only one of the two per-ear tables would give a symbol for one ear and null for the
/// other.
/// </summary>
private static readonly Dictionary<string, string> RightSymbolTemplates = new Dictionary<string, string>
{
{AudiometryLegendOptions.AcUnmaskedPropertyName, "RightAir"},
{AudiometryLegendOptions.AcNoResponsePropertyName, "RightAirNoResponse"},
{AudiometryLegendOptions.AcVibrotactilePropertyName, "RightAirVt"},
{AudiometryLegendOptions.AcMaskedPropertyName, "RightAirMasked"},
{AudiometryLegendOptions.AcMaskedNoResponsePropertyName, "RightAirMaskedNoResponse"},
{AudiometryLegendOptions.AcMaskedVibrotactilePropertyName, "RightAirMaskedVt"},
{AudiometryLegendOptions.BcUnmaskedPropertyName, "RightBone"},
{AudiometryLegendOptions.BcNoResponsePropertyName, "RightBoneNoResponse"},
{AudiometryLegendOptions.BcVibrotactilePropertyName, "RightBoneVt"},
{AudiometryLegendOptions.BcMaskedPropertyName, "RightBoneMasked"},
{AudiometryLegendOptions.BcMaskedNoResponsePropertyName, "RightBoneMaskedNoResponse"},
{AudiometryLegendOptions.BcMaskedVibrotactilePropertyName, "RightBoneMaskedVt"},
{AudiometryLegendOptions.BcForeheadMaskedPropertyName, "RightForeheadMasked"},
{AudiometryLegendOptions.BcForeheadMaskedNoResponsePropertyName, "RightForeheadMaskedNoResponse"},
{AudiometryLegendOptions.BcForeheadMaskedVibrotactilePropertyName, "RightForeheadMaskedVt"},
{AudiometryLegendOptions.SoundFieldPropertyName, "RightSoundFieldUnaidedColored"},
{AudiometryLegendOptions.SoundFieldMaskedPropertyName, "RightSoundFieldUnaidedMasked"},
{AudiometryLegendOptions.SoundFieldMaskedNoResponsePropertyName, "RightSoundFieldUnaidedMaskedNoResponse"},
{AudiometryLegendOptions.SoundFieldNoResponsePropertyName, "RightSoundFieldUnaidedNoResponseColored"},
{AudiometryLegendOptions.SoundFieldHearingAidPropertyName, "RightSoundFieldHearingAidColored"},
{AudiometryLegendOptions.SoundFieldHearingAidNoResponsePropertyName, "RightSoundFieldHearingAidNoResponseColored"},
{AudiometryLegendOptions.SoundFieldCochlearPropertyName, "RightSoundFieldCochlearImplantColored"},
{AudiometryLegendOptions.SoundFieldCochlearNoResponsePropertyName, "RightSoundFieldCochlearImplantNoResponseColored"},
{AudiometryLegendOptions.MCLPropertyName, "RightMostComfortableLevel"},
{AudiometryLegendOptions.MCLNoResponsePropertyName, "RightMostComfortableLevelNoResponse"},
{AudiometryLegendOptions.UCLPropertyName, "RightUncomfortableLevel"},
{AudiometryLegendOptions.UCLNoResponsePropertyName, "RightUncomfortableLevelNoResponse"},
{AudiometryLegendOptions.TENPropertyName, "RightTen"},
{AudiometryLegendOptions.TENNoResponsePropertyName, "RightTenNoResponse"},
{AudiometryLegendOptions.TinnitusPropertyName, "RightTinnitus"},
{AudiometryLegendOptions.TinnitusNoResponsePropertyName, "RightTinnitusNoResponse"},
{AudiometryLegendOptions.GenericNoResponsePropertyName, "RightGenericNoResponse"},
{AudiometryLegendOptions.GenericVibrotactilePropertyName, "RightGenericVibrotactile"},
{AudiometryLegendOptions.WeberPropertyName, "WeberRightIcon"},
};

/// <summary>
/// Templates for the both-ears column, used for EarSide.Both and any side other than Left or Right.
/// Its key set differs from the per-ear tables. It adds unmasked forehead, unspecified bone and
/// Weber no-response. It lacks air conduction, masked bone, masked forehead, TEN and masked
/// sound-field keys, so those options get a null BothEarSymbol.
/// </summary>
private static readonly Dictionary<string, string> BothSymbolTemplates = new Dictionary<string, string>
{
{AudiometryLegendOptions.BcForeheadPropertyName, "BothForehead"},
{AudiometryLegendOptions.BcForeheadNoResponsePropertyName, "BothForeheadNoResponse"},
{AudiometryLegendOptions.BcForeheadVibrotactilePropertyName, "BothForeheadVt"},
{AudiometryLegendOptions.BcUnspecifiedPropertyName, "BothBone"},
{AudiometryLegendOptions.BcUnspecifiedNoResponsePropertyName, "BothBoneNoResponse"},
{AudiometryLegendOptions.BcUnspecifiedVibrotactilePropertyName, "BothBoneVt"},
{AudiometryLegendOptions.SoundFieldPropertyName, "BothSoundFieldUnaided"},
{AudiometryLegendOptions.SoundFieldNoResponsePropertyName, "BothSoundFieldUnaidedNoResponse"},
{AudiometryLegendOptions.SoundFieldHearingAidPropertyName, "BothSoundFieldHearingAid"},
{AudiometryLegendOptions.SoundFieldHearingAidNoResponsePropertyName, "BothSoundFieldHearingAidNoResponse"},
{AudiometryLegendOptions.SoundFieldCochlearPropertyName, "BothSoundFieldCochlearImplant"},
{AudiometryLegendOptions.SoundFieldCochlearNoResponsePropertyName, "BothSoundFieldCochlearImplantNoResponse"},
{AudiometryLegendOptions.MCLPropertyName, "BothMostComfortableLevel"},
{AudiometryLegendOptions.MCLNoResponsePropertyName, "BothMostComfortableLevelNoResponse"},
{AudiometryLegendOptions.UCLPropertyName, "BothUncomfortableLevel"},
{AudiometryLegendOptions.UCLNoResponsePropertyName, "BothUncomfortableLevelNoResponse"},
{AudiometryLegendOptions.TinnitusPropertyName, "BothTinnitus"},
{AudiometryLegendOptions.TinnitusNoResponsePropertyName, "BothTinnitusNoResponse"},
{AudiometryLegendOptions.GenericNoResponsePropertyName, "BothGenericNoResponse"},
{AudiometryLegendOptions.GenericVibrotactilePropertyName, "BothGenericVibrotactile"},
{AudiometryLegendOptions.WeberPropertyName, "WeberBothIcon"},
{AudiometryLegendOptions.WeberNoResponsePropertyName, "WeberNrIcon"},
};

/// <summary>
/// Builds LegendEntries from the configuration's selected options, keeping their order, and pairs
/// each one with symbols for the primary ear, the other ear and both ears.
/// </summary>
public AudiometryLegendViewModel(IAudiometryLegendConfiguration configuration, SymbolSets symbolSet)
{
var primaryEar = configuration.PrimaryEar;
// Converted to EarSide so GetSymbol can choose the left or right table; the secondary side is
// whichever ear EarUtil.GetOtherEar returns for the primary one.
var primaryEarSide = primaryEar.ToShelbyEarSide();
var secondaryEarSide = EarUtil.GetOtherEar(primaryEar).ToShelbyEarSide();
var audiometryLegendOptions = configuration.AudiometryLegendOptions;
var symbolSetHelper = new SymbolSet();
symbolSetHelper.UpdateSymbolSet(symbolSet.ToShelbySymbolSetType());
var entries = new List<AudiometryLegendEntry>();
foreach (var option in audiometryLegendOptions)
{
// Unselected options produce no entry, so an empty or all-unselected option list leaves
// LegendEntries as an empty list rather than null.
if (option.IsSelected)
{
// Example: with the primary ear left and option AcUnmaskedPropertyName, PrimaryEarSymbol uses
// LeftAir and SecondaryEarSymbol uses RightAir. BothEarSymbol is null because the both-ears table
// has no air conduction key. With the primary ear right, the first two swap.
entries.Add(
new AudiometryLegendEntry
{
Name = option.Label,
PrimaryEarSymbol = GetSymbol(option.Name, primaryEarSide),
SecondaryEarSymbol = GetSymbol(option.Name, secondaryEarSide),
BothEarSymbol = GetSymbol(option.Name, EarSide.Both),
});
}
}

// Header strings come from the same primary ear and its other ear used for the symbols above, so
// each header matches its symbol column.
PrimaryEar = primaryEar.LinguaFranca;
SecondaryEar = EarUtil.GetOtherEar(primaryEar).LinguaFranca;
LegendEntries = entries;
}

/// <summary>
/// Fixed header for the both-ears column, independent of the configuration.
/// </summary>
public string BothEars { get; } = ValbeLia.IxtadorCore.Domain.Model.Ear.Both.LinguaFranca;

public string PrimaryEar { get; set; }

public string SecondaryEar { get; set; }

public List<AudiometryLegendEntry> LegendEntries { get; set; }

/// <summary>
/// Runs base disposal first, then empties LegendEntries in place, so any other holder of the same
/// list reference also sees it empty.
/// </summary>
public override void Dispose()
{
base.Dispose();
LegendEntries.Clear();
}

/// <summary>
/// Maps one legend option and ear side to a scatter point, or to null when the table for that side
/// has no entry for the option. The constructor stores that null as is, so any entry symbol may be
/// null.
/// </summary>
private static AudiometryScatterPoint GetSymbol(string optionName, EarSide earSide)
{
string symbolName = null;
switch (earSide)
{
case EarSide.Left:
if (LeftSymbolTemplates.ContainsKey(optionName))
{
symbolName = LeftSymbolTemplates[optionName];
}
break;
case EarSide.Right:
if (RightSymbolTemplates.ContainsKey(optionName))
{
symbolName = RightSymbolTemplates[optionName];
}
break;
// EarSide.Both and any value other than Left or Right use the both-ears table.
default:
if (BothSymbolTemplates.ContainsKey(optionName))
{
symbolName = BothSymbolTemplates[optionName];
}
break;
}

// symbolName stays null only when the chosen table lacks optionName.
if (symbolName != null)
{
return new AudiometryScatterPoint
{
SymbolTemplateName = symbolName,
SymbolAdditionTemplateName = AudiogramSymbolHelper.GetAudiogramSymbolAdditionTag(symbolName, earSide),
DataTemplateName = AudiogramPointTemplateSelectorHelper.GetDataTemplateName(symbolName),
};
}

return null;
}
}
}
