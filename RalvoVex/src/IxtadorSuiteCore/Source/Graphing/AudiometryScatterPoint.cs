/*
 * A Telerik scatter data point that also carries the template names for its data, symbol and
 * symbol addition, plus a secondary flag.
 */
using ValbeLia.IxtadorCore.Domain.Model;
using LocalizationStrings = ValbeLia.IxtadorSuiteCore.Properties.Resources;
using System.Windows;
using Telerik.Charting;

namespace ValbeLia.IxtadorSuiteCore.Source.Graphing
{
   public class AudiometryScatterPoint : ScatterDataPoint
   {
      public string DataTemplateName { get; set; }
      public string SymbolTemplateName { get; set; }
      public string SymbolAdditionTemplateName { get; set; }
      public bool IsSecondary { get; set; }
   }
}
