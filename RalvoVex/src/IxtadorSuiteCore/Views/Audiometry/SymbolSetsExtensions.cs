/*
 * Translates a domain SymbolSets value into the ShelbyConfigData SymbolSetType by testing five
 * named sets in turn with Equals. The first match wins.
 */
using ValbeLia.IxtadorCore.Domain.Model;
using ShelbyConfigData;

namespace ValbeLia.IxtadorSuiteCore.Views.Audiometry
{
public static class SymbolSetsExtensions
{
public static SymbolSetType ToShelbySymbolSetType(this SymbolSets symbolSets)
{
if (Equals(symbolSets, ValbeLia.IxtadorCore.Domain.Model.SymbolSets.Australia))
{
return SymbolSetType.Australia;
}

if (Equals(symbolSets, ValbeLia.IxtadorCore.Domain.Model.SymbolSets.China))
{
return SymbolSetType.China;
}

if (Equals(symbolSets, ValbeLia.IxtadorCore.Domain.Model.SymbolSets.HongKong))
{
return SymbolSetType.HongKong;
}

if (Equals(symbolSets, ValbeLia.IxtadorCore.Domain.Model.SymbolSets.UK))
{
return SymbolSetType.UK;
}

if (Equals(symbolSets, ValbeLia.IxtadorCore.Domain.Model.SymbolSets.Israel))
{
return SymbolSetType.Israel;
}

// Any value matching none of the five sets above maps to USA.
return SymbolSetType.USA;
}
}
}
