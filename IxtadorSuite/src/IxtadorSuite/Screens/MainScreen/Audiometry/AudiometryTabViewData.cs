/*
 * Holds the state of one audiometry tab. The tab has a fixed audiometry test type given at
 * construction and a SpeechAudiometry value. That value starts from the constructor argument and
 * is replaced whenever Set receives a SoundAudiometry test.
 */
namespace ValbeLia.IxtadorSuite.Screens.MainScreen.Audiometry {
  using System.Linq.Expressions;

  using ValbeLia.GaldaLin.Domain.ModelEntities;
  using ValbeLia.IxtadorCore.Domain.ModelEntities;
  using ValbeLia.IxtadorCore.Framework.Property;
  using ValbeLia.IxtadorCore.Util;

  using SpeechAudiometry = ValbeLia.GaldaLin.Domain.Model.TestType;

  public class AudiometryTabViewData : TabViewData {
    /// <summary>
    /// The property names are computed once from lambda expressions, so they follow the declared
    /// properties, and are then passed to CreateProperty as the names of the backing properties.
    /// </summary>
    public static readonly string TestTypePropertyName = GetPropertyName(x => x.TestType);
    public static readonly string MyTypePropertyName = GetPropertyName(x => x.MyType);

    private readonly Property<AudiometryTestTypes> testTypeProperty;
    private readonly Property<SpeechAudiometry> myTypeProperty;

    public AudiometryTabViewData(
      AudiometryTestTypes type,
      int index,
      Test test = null,
      SpeechAudiometry myType = null)
      : base(index, test) {
      // Both backing properties are created through one factory that is given
      // OnPropertyChangedEvent.
      var property = new PropertyFactory<AudiometryTabViewData>(OnPropertyChangedEvent);
      property.CreateProperty(TestTypePropertyName, out this.testTypeProperty, type);
      property.CreateProperty(MyTypePropertyName, out this.myTypeProperty, myType);
    }

    public SpeechAudiometry MyType => this.myTypeProperty.Value;

    public AudiometryTestTypes TestType => this.testTypeProperty.Value;

    public override void Set(Test test) {
      base.Set(test);
      // Only a SoundAudiometry test updates MyType. Any other test, or null, fails the pattern and
      // leaves the earlier value in place.
      if (test is SoundAudiometry pt) {
        this.myTypeProperty.Value = pt.TestType;
      }
      // The tab at index 0 is enabled on every call to Set; other indices are not touched here.
      if (this.TabIndex == 0) {
        this.SetIsEnabled(true);
      }
    }

    private static string GetPropertyName(Expression<System.Func<AudiometryTabViewData, object>> propertyExpression) {
      return TypeUtil.GetPropertyName(propertyExpression);
    }
  }
}
