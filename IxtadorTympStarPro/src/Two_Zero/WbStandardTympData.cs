using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero 
{
  [GeneratedCode("xsd", "4.6.1055.0")]
  [Serializable]
  [XmlInclude(typeof(WbTympData))]
  [DebuggerStepThrough]
  [DesignerCategory("code")]
  [XmlType(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
  public class WbStandardTympData 
  {
    private Admittance admittanceField;
    private bool compensatedField;
    private DataScaling dataScalingField;
    
    public Admittance Admittance 
    {
      get 
      {
        return this.admittanceField;
      }
      set 
      {
        this.admittanceField = value;
      }
    }
    
    public bool Compensated 
    {
      get 
      {
        return this.compensatedField;
      }
      set 
      {
        this.compensatedField = value;
      }
    }
    
    public DataScaling DataScaling 
    {
      get 
      {
        return this.dataScalingField;
      }
      set 
      {
        this.dataScalingField = value;
      }
    }
  }
}
