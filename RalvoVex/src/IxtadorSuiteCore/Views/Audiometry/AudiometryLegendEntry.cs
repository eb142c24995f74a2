/*
 * One legend row: a display name plus symbols for the primary ear, both ears and the secondary
 * ear, each possibly null.
 */
using ValbeLia.IxtadorSuiteCore.Source.Graphing;

// ReSharper disable once CheckNamespace
namespace ValbeLia.IxtadorSuiteCore.Views.Audiometry
{
public class AudiometryLegendEntry
{
public string Name { get; set; }

public AudiometryScatterPoint PrimaryEarSymbol { get; set; }

public AudiometryScatterPoint BothEarSymbol { get; set; }

public AudiometryScatterPoint SecondaryEarSymbol { get; set; }
}
}
