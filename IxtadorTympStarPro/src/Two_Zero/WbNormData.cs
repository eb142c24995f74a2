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
  [XmlType(Namespace="WbNormData")]
  [XmlRoot(Namespace="WbNormData", IsNullable=false)]
  public class WbNormData 
  {
    private string titleField;
    private string descriptionField;
    private string clientAgeField;
    private object itemField;
    private string idField;
    private string versionField;

    public WbNormData() 
    {
      this.titleField = "";
    }
    
    public string Title 
    {
      get 
      {
        return this.titleField;
      }
      set 
      {
        this.titleField = value;
      }
    }
    
    public string Description 
    {
      get 
      {
        return this.descriptionField;
      }
      set 
      {
        this.descriptionField = value;
      }
    }
    
    public string ClientAge 
    {
      get 
      {
        return this.clientAgeField;
      }
      set 
      {
        this.clientAgeField = value;
      }
    }
    
    [XmlElement("DualPointList", typeof(WbNormDataDualPointList))]
    [XmlElement("MonoPointList", typeof(WbNormDataMonoPointList))]
    [XmlElement("QuadPointList", typeof(WbNormDataQuadPointList))]
    public object Item 
    {
      get 
      {
        return this.itemField;
      }
      set 
      {
        this.itemField = value;
      }
    }
    
    [XmlAttribute]
    public string Id 
    {
      get 
      {
        return this.idField;
      }
      set 
      {
        this.idField = value;
      }
    }
    
    [XmlAttribute]
    public string Version 
    {
      get 
      {
        return this.versionField;
      }
      set 
      {
        this.versionField = value;
      }
    }
  }
}
