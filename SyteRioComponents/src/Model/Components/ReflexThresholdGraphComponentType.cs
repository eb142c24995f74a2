/*
 * Declares ReflexThresholdGraphComponentType with no members and no base type; unlike the
 * component types beside it, it carries no Export attribute.
 */
using System.ComponentModel.Composition;
using System.Windows;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorSuiteCore.Configuration.Reflex;
using ValbeLia.IxtadorSuiteCore.Domain;
using ValbeLia.IxtadorSuiteCore.Domain.Model;
using ValbeLia.IxtadorCoreReporting.Domain;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.SyteRio.Views;

namespace ValbeLia.SyteRio.Model.Components
{
    public class ReflexThresholdGraphComponentType
    {
    }
}
