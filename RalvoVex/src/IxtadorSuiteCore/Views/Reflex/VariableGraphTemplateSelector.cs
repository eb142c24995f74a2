/*
 * Chooses the graph template for a reflex data item by its runtime type, mapping decay, growth and
 * ARLT view models each to its own template property.
 */
using System.Windows;
using System.Windows.Controls;
using ValbeLia.IxtadorSuiteCore.Views.Reflex.ARLT;
using ValbeLia.IxtadorSuiteCore.Views.Reflex.Decay;
using ValbeLia.IxtadorSuiteCore.Views.Reflex.Growth;

namespace ValbeLia.IxtadorSuiteCore.Views.Reflex
{
    public class VariableGraphTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// These properties stay null unless they are assigned, and a matching item then gets null
        /// back.
        /// </summary>
        public DataTemplate DecayGraphTemplate { get; set; }
        public DataTemplate GrowthGraphTemplate { get; set; }
        public DataTemplate ArltGraphTemplate { get; set; }

        /// <summary>
        /// The checks run in the order shown and the first match wins. Any other item, including
        /// null, fails every "is" test and gets null.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is DecayDataViewModel)
            {
                return DecayGraphTemplate;
            }
            if (item is GrowthDataViewModel)
            {
                return GrowthGraphTemplate;
            }
            if (item is ArltDataViewModel)
            {
                return ArltGraphTemplate;
            }
            else { return null; }
        }
    }
}
