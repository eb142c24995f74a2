using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero 
{ 
  [GeneratedCode("xsd", "4.6.1055.0")]
  [Serializable]
  [DebuggerStepThrough]
  [DesignerCategory("code")]
  [XmlType(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
  public class WbCustomFreq 
  {
    private bool enabledField;
    private int minFrequencyField;
    private int maxFrequencyField;
    private WbtPeak peakField;
    
    public bool Enabled 
    {
      get 
      {
        return this.enabledField;
      }
      set 
      {
        this.enabledField = value;
      }
    }
    
    public int MinFrequency 
    {
      get 
      {
        return this.minFrequencyField;
      }
      set 
      {
        this.minFrequencyField = value;
      }
    }
    
    public int MaxFrequency 
    {
      get 
      {
        return this.maxFrequencyField;
      }
      set 
      {
        this.maxFrequencyField = value;
      }
    }
    
    public WbtPeak Peak 
    {
      get 
      {
        return this.peakField;
      }
      set 
      {
        this.peakField = value;
      }
    }
  }
}
