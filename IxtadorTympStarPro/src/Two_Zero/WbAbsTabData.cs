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
  public class WbAbsTabData 
  {
    private double pressureField;
    private WbGraphType graphTypeField;
    private bool peakField;
    private bool ambientField;
    private bool showNormField;
    private string wbNormIdField;

    public WbAbsTabData() 
    {
      this.graphTypeField = WbGraphType.None;
    }
    
    public double Pressure 
    {
      get 
      {
        return this.pressureField;
      }
      set 
      {
        this.pressureField = value;
      }
    }
    
    public WbGraphType GraphType 
    {
      get 
      {
        return this.graphTypeField;
      }
      set 
      {
        this.graphTypeField = value;
      }
    }
    
    public bool Peak 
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
    
    public bool Ambient 
    {
      get 
      {
        return this.ambientField;
      }
      set 
      {
        this.ambientField = value;
      }
    }
    
    public bool ShowNorm 
    {
      get 
      {
        return this.showNormField;
      }
      set 
      {
        this.showNormField = value;
      }
    }
    
    [XmlElement(IsNullable=true)]
    public string WbNormId 
    {
      get 
      {
        return this.wbNormIdField;
      }
      set 
      {
        this.wbNormIdField = value;
      }
    }
  }
}
