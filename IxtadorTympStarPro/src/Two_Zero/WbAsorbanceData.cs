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
  public class WbAsorbanceData 
  {
    private double pressureField;
    private double adultAvgField;
    private bool adultAvgFieldSpecified;
    private double childAvgField;
    private bool childAvgFieldSpecified;
    private double customAvgField;
    private bool customAvgFieldSpecified;
    private string valueField;
    
    [XmlAttribute]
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
    
    [XmlAttribute]
    public double AdultAvg 
    {
      get 
      {
        return this.adultAvgField;
      }
      set 
      {
        this.adultAvgField = value;
      }
    }
    
    [XmlIgnore]
    public bool AdultAvgSpecified 
    {
      get 
      {
        return this.adultAvgFieldSpecified;
      }
      set 
      {
        this.adultAvgFieldSpecified = value;
      }
    }
    
    [XmlAttribute]
    public double ChildAvg 
    {
      get 
      {
        return this.childAvgField;
      }
      set 
      {
        this.childAvgField = value;
      }
    }
    
    [XmlIgnore]
    public bool ChildAvgSpecified 
    {
      get 
      {
        return this.childAvgFieldSpecified;
      }
      set 
      {
        this.childAvgFieldSpecified = value;
      }
    }
    
    [XmlAttribute]
    public double CustomAvg 
    {
      get 
      {
        return this.customAvgField;
      }
      set 
      {
        this.customAvgField = value;
      }
    }
    
    [XmlIgnore]
    public bool CustomAvgSpecified 
    {
      get 
      {
        return this.customAvgFieldSpecified;
      }
      set 
      {
        this.customAvgFieldSpecified = value;
      }
    }
    
    [XmlText]
    public string Value 
    {
      get 
      {
        return this.valueField;
      }
      set 
      {
        this.valueField = value;
      }
    }
  }
}
