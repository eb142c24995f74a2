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
  public class WbDiffTabData 
  {
    private WbGraphType graphTypeField;
    private double pressureField;
    private double savedPressureField;
    private string operandLeftField;
    private string operandRightField;
    private string wbNormIdField;
    private string curveDataField;

    public WbDiffTabData() 
    {
      this.graphTypeField = WbGraphType.None;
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
    
    public double SavedPressure 
    {
      get 
      {
        return this.savedPressureField;
      }
      set 
      {
        this.savedPressureField = value;
      }
    }
    
    public string OperandLeft 
    {
      get 
      {
        return this.operandLeftField;
      }
      set 
      {
        this.operandLeftField = value;
      }
    }
    
    public string OperandRight 
    {
      get 
      {
        return this.operandRightField;
      }
      set 
      {
        this.operandRightField = value;
      }
    }
    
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
    
    public string CurveData 
    {
      get 
      {
        return this.curveDataField;
      }
      set 
      {
        this.curveDataField = value;
      }
    }
  }
}
