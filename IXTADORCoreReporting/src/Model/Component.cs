using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using System.Runtime.CompilerServices;
using System.Windows;

namespace ValbeLia.IxtadorCoreReporting.Model
{
  /// <summary>
  /// Represents a print component
  /// </summary>
  public abstract class Component : NotifyPropertyChanged, IReportComponent
  {
    #region Declarations

    /// <summary>
    /// Print component type
    /// </summary>
    protected IReportComponentType componentType;

    /// <summary>
    /// Represents the report component configuration 
    /// </summary>
    protected IReportComponentConfiguration componentConfiguration;
    #endregion

    #region Physical Properties

    /// <summary>
    /// Gets/sets the print component type
    /// </summary>
    public IReportComponentType ReportComponentType
    {
      // Header and Name read through this type, so a component built with the parameterless
      // constructor throws on them until this is set.
      get { return this.componentType; }
      set
      {
        this.componentType = value;
      }
    }

    /// <summary>
    /// Sets the report component configuration
    /// </summary>
    public IReportComponentConfiguration ComponentConfiguration
    {
      // Write-only; the configuration is read only by subclasses through the protected field.
      set { this.componentConfiguration = value; }
    }

    public string Header
    {
      get
      {
        return this.componentType.Label;
      }
    }

    public bool DisplayHeader
    {
      // Always true regardless of configuration.
      get { return true; }
    }


    public string Name
    {
      get
      {
        return this.componentType.Name;
      }
    }

    #endregion

    #region Constructors
    
    /// <summary>
    /// Creates a print component of the given type.
    /// <PARAM name="reportComponentType">The type of print component</PARAM>
    /// </summary>
    protected Component(IReportComponentType reportComponentType)
    {
      this.ReportComponentType = reportComponentType;
    }

    /// <summary>
    /// Overloaded constructor as serialization interface requires a public default constructor.  
    /// </summary>
    protected Component()
    {
    }
    #endregion

    #region Methods

    public virtual void Serialize(ISerializer serializer)
    {
    }

    public abstract IReportComponentViewModel CreateReportComponentViewModel(bool designMode, IDataProvider dataProvider,  Size? size = null);
    public abstract IReportComponentConfigurationViewModel CreateReportComponentConfigurationViewModel();

    /// <summary>
    /// Inherited from IChanged interface. Implemented via subclasses
    /// </summary>
    public virtual bool IsChanged()
    {
      // Defaults report no changes, so save tracking depends on subclasses overriding both
      // members.
      return false;
    }

    /// <summary>
    /// Inherited from IChanged interface.  Implemented via subclasses
    /// </summary>
    public virtual void ResetIsChanged()
    {
    }

    public virtual void Save()
    {
    }

    public virtual void Delete()
    {
    }

    public virtual void Dispose()
    {
    }
    #endregion


    /// <summary>
    /// NaN means no default size; subclasses set real values.
    /// </summary>
    protected double defaultHeight = double.NaN;
    protected double defaultWidth = double.NaN;
  }
}
