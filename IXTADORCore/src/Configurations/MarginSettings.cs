/*
 * Holds four page margins as change-tracked properties. They can be built from defaults, from an
 * Initializer, by copying another instance, or from a deserialized object source, and they are
 * written back out through ISerializer. Every constructor funnels into CtorHelper with an
 * IValueChooser that picks each margin's starting value. CtorHelper creates a PropertyFactory,
 * hands it the OnPropertyChangedEvent callback, and creates one Property<double> per margin. The
 * public margin properties only forward to those Property objects, and IsChanged, ResetIsChanged,
 * Serialize and Dispose delegate to the factory that created them.
 */
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorCore.Configurations
{
  public class MarginSettings : NotifyPropertyChanged, ICustomSerializable
  {
    public const string Moniker = @"MarginSettings";

    public const string VersionValue = "1.0";

    /// <summary>
    /// These names are taken from the property lambdas, so the names handed to the factory follow
    /// any rename of the properties.
    /// </summary>
    public static readonly string LeftMarginPropertyName = TypeUtil.GetPropertyName<MarginSettings>( x => x.LeftMargin );

    public static readonly string TopMarginPropertyName = TypeUtil.GetPropertyName<MarginSettings>( x => x.TopMargin );
    public static readonly string RightMarginPropertyName = TypeUtil.GetPropertyName<MarginSettings>( x => x.RightMargin );
    public static readonly string BottomMarginPropertyName = TypeUtil.GetPropertyName<MarginSettings>( x => x.BottomMargin );

    private PropertyFactory<MarginSettings> propertyFactory;

    private Property<double> leftMarginProperty;

    private Property<double> topMarginProperty;
    private Property<double> rightMarginProperty;
    private Property<double> bottomMarginProperty;

    /// <summary>
    /// With no arguments, each of the four margins starts at 0.25.
    /// </summary>
    public MarginSettings()
    {
      var initializer = new Initializer
      {
        LeftMargin = 0.25,
        TopMargin = 0.25,
        RightMargin = 0.25,
        BottomMargin = 0.25,
      };

      CtorHelper(new DelegateValueChooser<IMarginSettings>(initializer));
    }

    public MarginSettings( Initializer initializer )
    {
      CtorHelper(new DelegateValueChooser<IMarginSettings>(initializer));
    }

    /// <summary>
    /// Only the four numbers are copied, not the other instance's Property objects, so the copy
    /// gets its own factory and its own change tracking. A null other throws
    /// NullReferenceException.
    /// </summary>
    public MarginSettings( MarginSettings other )
    {
      var initializer = new Initializer
      {
        LeftMargin = other.LeftMargin,
        TopMargin = other.TopMargin,
        RightMargin = other.RightMargin,
        BottomMargin = other.BottomMargin
      };

      CtorHelper(new DelegateValueChooser<IMarginSettings>(initializer));
    }

    /// <summary>
    /// Starting values come from the object source through a DeserializerValueChooser; the argument
    /// is passed through ArgumentUtil first.
    /// </summary>
    public MarginSettings( IObjectSource objectSource )
    {
      CtorHelper(CreateValueChooser(ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource")));
    }

    private void CtorHelper( IValueChooser<IMarginSettings> initialValueChooser )
    {
      // The factory must exist before any CreateProperty call below. Every margin accessor reads a
      // field that is assigned here through an out parameter.
      propertyFactory = new PropertyFactory<MarginSettings>( OnPropertyChangedEvent );

      propertyFactory.CreateProperty( LeftMarginPropertyName, out leftMarginProperty,
                                     initialValueChooser.Choose( x => x.LeftMargin ) );
      propertyFactory.CreateProperty( TopMarginPropertyName, out topMarginProperty,
                                     initialValueChooser.Choose( x => x.TopMargin ) );
      propertyFactory.CreateProperty(RightMarginPropertyName, out rightMarginProperty,
        initialValueChooser.Choose(x => x.RightMargin));
      propertyFactory.CreateProperty(BottomMarginPropertyName, out bottomMarginProperty,
        initialValueChooser.Choose(x => x.BottomMargin));
    }
    
    public double LeftMargin
    {
      get { return leftMarginProperty.Value; }
      set { leftMarginProperty.Value = value; }
    }


    public double TopMargin
    {
      get { return topMarginProperty.Value; }
      set { topMarginProperty.Value = value; }
    }
    public double RightMargin
    {
      get { return rightMarginProperty.Value; }
      set { rightMarginProperty.Value = value; }
    }
    public double BottomMargin
    {
      get { return bottomMarginProperty.Value; }
      set { bottomMarginProperty.Value = value; }
    }

    /// <summary>
    /// Sets the element name, then writes the version, then lets the factory write the margin
    /// properties, in that order.
    /// </summary>
    public void Serialize( ISerializer serializer )
    {
      serializer.Name = Moniker;

      SerializableUtil.WriteVersion( serializer, VersionValue );

      this.propertyFactory.Serialize( serializer );
    }

    public bool IsChanged()
    {
      return this.propertyFactory.IsChanged();
    }

    public void ResetIsChanged()
    {
      this.propertyFactory.ResetIsChanged();
    }

    private static DeserializerValueChooser<IMarginSettings> CreateValueChooser(IObjectSource objectSource)
    {
      return new DeserializerValueChooser<IMarginSettings>(objectSource);
    }

    /// <summary>
    /// Plain IMarginSettings value holder; the constructors wrap it in a DelegateValueChooser to
    /// supply starting values.
    /// </summary>
    public class Initializer : IMarginSettings
    {
      public double LeftMargin { get; set; }
      public double TopMargin { get; set; }
      public double RightMargin { get; set; }
      public double BottomMargin { get; set; }
    }

    public void Dispose()
    {
      this.propertyFactory.Dispose();
    }
  }
}
