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
  [XmlType(AnonymousType=true, Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab")]
  [XmlRoot(Namespace="uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab", IsNullable=false)]
  public class Client 
  {
    private string guidField;
    private string firstNameField;
    private string lastNameField;
    private string idField;
    private Gender genderField;
    private DateTime dateOfBirthField;
    private bool dateOfBirthFieldSpecified;
    private Session sessionField;
    
    public string Guid 
    {
      get 
      {
        return this.guidField;
      }
      set 
      {
        this.guidField = value;
      }
    }
    
    public string FirstName 
    {
      get 
      {
        return this.firstNameField;
      }
      set 
      {
        this.firstNameField = value;
      }
    }

    public string LastName 
    {
      get 
      {
        return this.lastNameField;
      }
      set 
      {
        this.lastNameField = value;
      }
    }
    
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
    
    public Gender Gender 
    {
      get 
      {
        return this.genderField;
      }
      set 
      {
        this.genderField = value;
      }
    }
    
    [XmlElement(DataType="date")]
    public DateTime DateOfBirth 
    {
      get 
      {
        return this.dateOfBirthField;
      }
      set 
      {
        this.dateOfBirthField = value;
      }
    }
    
    [XmlIgnore]
    public bool DateOfBirthSpecified 
    {
      get 
      {
        return this.dateOfBirthFieldSpecified;
      }
      set 
      {
        this.dateOfBirthFieldSpecified = value;
      }
    }
    
    public Session Session 
    {
      get 
      {
        return this.sessionField;
      }
      set 
      {
        this.sessionField = value;
      }
    }
  }
}
