/*
 * Holds the eleven test-information report options, each an OrderedOption stored in a Property
 * that a PropertyFactory creates and owns. Every public constructor builds a value chooser and
 * hands it to the private constructor. That chooser is either an Initializer of default or copied
 * options, or a deserializer over an object source. The private constructor creates each property
 * from the chooser, fills any null option with a default, and sets localized labels. It then picks
 * which options the Options and OrderedOptions lists expose. The reliability and otoscopy flags
 * decide both which properties take chosen values and which options appear in that list.
 */
namespace ValbeLia.IxtadorCoreReporting.Domain.Model {
   using System;
   using System.Collections.Generic;
   using System.Linq.Expressions;
   using ValbeLia.IxtadorCore.Framework;
   using ValbeLia.IxtadorCore.Framework.Property;
   using ValbeLia.IxtadorCore.Util;
   using Interfaces;

   /// <summary>
   /// Implements ITestInformationOptions through pass-through properties over the backing Property
   /// fields; the nested Initializer implements the same interface, so defaults and copies are read
   /// through the same accessors as live values.
   /// </summary>
   public class TestInformationOptions : OrderedOptionsBase, ITestInformationOptions {
      #region Constants and Fields

      private const string VersionValue = "1.0";

      public const string Moniker = "TestInformationOptions";

      /// <summary>
      /// Names come from lambda expressions, so each string follows the property it points at; each
      /// name is both the key passed to CreateProperty and the name stored in the matching
      /// OrderedOption.
      /// </summary>
      public static readonly string TestDatePropertyName = GetPropertyName(x => x.TestDate);

      public static readonly string TestTimePropertyName = GetPropertyName(x => x.TestTime);

      public static readonly string InstrumentPropertyName = GetPropertyName(x => x.Instrument);

      public static readonly string InstrumentSNPropertyName = GetPropertyName(x => x.InstrumentSN);

      public static readonly string InstrumentLastCalibrationPropertyName = GetPropertyName(x => x.InstrumentLastCalibration);

      public static readonly string LocationPropertyName = GetPropertyName(x => x.Location);

      public static readonly string ExaminerPropertyName = GetPropertyName(x => x.Examiner);

      public static readonly string ReliabilityPropertyName = GetPropertyName(x => x.Reliability);

      /// <summary>
      /// Empty gets an empty label in SetOptionLabels and sits last in every options list the
      /// constructor can build.
      /// </summary>
      public static readonly string EmptyPropertyName = GetPropertyName(x => x.Empty);

      public static readonly string PhysicianNamePropertyName = GetPropertyName(x => x.PhysicianName);

      public static readonly string AgeAtTimeOfTestPropertyName = GetPropertyName(x => x.AgeAtTimeOfTest);

      /// <summary>
      /// Creates every backing property in the private constructor and is disposed with this
      /// instance.
      /// </summary>
      private readonly PropertyFactory<OrderedOption> propertyFactory;

      /// <summary>
      /// Each backing field is assigned only through an out argument of CreateProperty, so all of
      /// them are set before CtorHelper runs.
      /// </summary>
      private readonly Property<OrderedOption> testDateProperty;

      private readonly Property<OrderedOption> testTimeProperty;

      private readonly Property<OrderedOption> instrumentProperty;

      private readonly Property<OrderedOption> instrumentSNProperty;

      private readonly Property<OrderedOption> instrumentLastCalibrationProperty;

      private readonly Property<OrderedOption> locationProperty;

      private readonly Property<OrderedOption> examinerProperty;

      private readonly Property<OrderedOption> reliabilityProperty;

      private readonly Property<OrderedOption> emptyProperty;

      private readonly Property<OrderedOption> physicianNameProperty;

      private readonly Property<OrderedOption> ageAtTimeOfTestProperty;

      #endregion Constants and Fields

      #region Constructors

      /// <summary>
      /// Passes only the chooser, so the private constructor's defaults apply: both flags true and
      /// not from otoscopy. Every option starts with its flag true and sort orders 1 to 11, with
      /// Empty last.
      /// </summary>
      public TestInformationOptions()
         : this(new DelegateValueChooser<ITestInformationOptions>(new Initializer { 
            TestDate = new OrderedOption(true, TestDatePropertyName, sortOrder: 1), 
            TestTime = new OrderedOption(true, TestTimePropertyName, sortOrder: 2),
            Instrument = new OrderedOption(true, InstrumentPropertyName, sortOrder: 3), 
            InstrumentSN = new OrderedOption(true, InstrumentSNPropertyName, sortOrder: 4),
            InstrumentLastCalibration = new OrderedOption(true, InstrumentLastCalibrationPropertyName, sortOrder: 5),
            Location = new OrderedOption(true, LocationPropertyName, sortOrder: 6), 
            Examiner = new OrderedOption(true, ExaminerPropertyName, sortOrder: 7),
            Reliability = new OrderedOption(true, ReliabilityPropertyName, sortOrder: 8),
            PhysicianName = new OrderedOption(true, PhysicianNamePropertyName, sortOrder: 9),
            AgeAtTimeOfTest = new OrderedOption(true, AgeAtTimeOfTestPropertyName, sortOrder: 10),
            Empty = new OrderedOption(true, EmptyPropertyName, sortOrder: 11)
         })) {
      }

      /// <summary>
      /// Same defaults, except reliability and calibration take their flag from the arguments. Both
      /// arguments also reach the private constructor, where they decide whether Reliability is
      /// read from the chooser and which options are listed; isFromOtoscopy stays false. A call
      /// with no arguments binds to the parameterless constructor instead, because C# prefers the
      /// overload that needs no defaulted parameters.
      /// </summary>
      public TestInformationOptions(bool defaultReliability = true, bool defaultInstrumentLastCalibration = true)
         : this(
         new DelegateValueChooser<ITestInformationOptions>(
            new Initializer {
               TestDate = new OrderedOption(true, TestDatePropertyName, sortOrder: 1),
               TestTime = new OrderedOption(true, TestTimePropertyName, sortOrder: 2),
               Instrument = new OrderedOption(true, InstrumentPropertyName, sortOrder: 3),
               InstrumentSN = new OrderedOption(true, InstrumentSNPropertyName, sortOrder: 4),
               InstrumentLastCalibration = new OrderedOption(defaultInstrumentLastCalibration, InstrumentLastCalibrationPropertyName, sortOrder: 5),
               Location = new OrderedOption(true, LocationPropertyName, sortOrder: 6),
               Examiner = new OrderedOption(true, ExaminerPropertyName, sortOrder: 7),
               Reliability = new OrderedOption(defaultReliability, ReliabilityPropertyName, sortOrder: 8),
               PhysicianName = new OrderedOption(true, PhysicianNamePropertyName, sortOrder: 9),
               AgeAtTimeOfTest = new OrderedOption(true, AgeAtTimeOfTestPropertyName, sortOrder: 10),
               Empty = new OrderedOption(true, EmptyPropertyName, sortOrder: 11)
            }),
          defaultReliability, defaultInstrumentLastCalibration) {
      }

      /// <summary>
      /// Adds the otoscopy choice; when it is true, the private constructor does not use the
      /// chooser's InstrumentSN and InstrumentLastCalibration values and leaves them out of the
      /// options list.
      /// </summary>
      public TestInformationOptions(bool defaultReliability = true, bool defaultInstrumentLastCalibration = true, bool isFromOtoscopy = false)
         : this(
         new DelegateValueChooser<ITestInformationOptions>(
            new Initializer {
               TestDate = new OrderedOption(true, TestDatePropertyName, sortOrder: 1),
               TestTime = new OrderedOption(true, TestTimePropertyName, sortOrder: 2),
               Instrument = new OrderedOption(true, InstrumentPropertyName, sortOrder: 3),
               InstrumentSN = new OrderedOption(true, InstrumentSNPropertyName, sortOrder: 4),
               InstrumentLastCalibration = new OrderedOption(defaultInstrumentLastCalibration, InstrumentLastCalibrationPropertyName, sortOrder: 5),
               Location = new OrderedOption(true, LocationPropertyName, sortOrder: 6),
               Examiner = new OrderedOption(true, ExaminerPropertyName, sortOrder: 7),
               Reliability = new OrderedOption(defaultReliability, ReliabilityPropertyName, sortOrder: 8),
               PhysicianName = new OrderedOption(true, PhysicianNamePropertyName, sortOrder: 9),
               AgeAtTimeOfTest = new OrderedOption(true, AgeAtTimeOfTestPropertyName, sortOrder: 10),
               Empty = new OrderedOption(true, EmptyPropertyName, sortOrder: 11)
            }),
          defaultReliability, defaultInstrumentLastCalibration, isFromOtoscopy) {}


      /// <summary>
      /// Copies each option of another instance, with its flags, under the given otoscopy choice.
      /// </summary>
      public TestInformationOptions(TestInformationOptions other, bool isFromOtoscopy)
         : this(
         new DelegateValueChooser<ITestInformationOptions>(
            new Initializer {
               TestDate = new OrderedOption(other.TestDate),
               TestTime = new OrderedOption(other.TestTime),
               Instrument = new OrderedOption(other.Instrument),
               InstrumentSN = new OrderedOption(other.InstrumentSN),
               InstrumentLastCalibration = new OrderedOption(other.InstrumentLastCalibration),
               Location = new OrderedOption(other.Location),
               Examiner = new OrderedOption(other.Examiner),
               Reliability = new OrderedOption(other.Reliability),
               PhysicianName = new OrderedOption(other.PhysicianName),
               AgeAtTimeOfTest = new OrderedOption(other.AgeAtTimeOfTest),
               Empty = new OrderedOption(other.Empty)
            }),
          other.DefaultReliability, other.DefaultInstrumentLastCalibration, isFromOtoscopy) {}

      /// <summary>
      /// Reads the options from a serialized source with the flags at their defaults (true, true,
      /// false). All eleven options are taken from the chooser and listed, and CheckMissingOptions
      /// later replaces any that come out null.
      /// </summary>
      public TestInformationOptions(IObjectSource objectSource)
         : this(new DeserializerValueChooser<ITestInformationOptions>(objectSource)) {}

      /// <summary>
      /// Every public constructor funnels here. The flags are stored first because the Reliability
      /// branch and CheckMissingOptions read them back through the properties.
      /// </summary>
      private TestInformationOptions(
         IValueChooser<ITestInformationOptions> initialValueChooser,
         bool defaultReliability = true,
         bool defaultInstrumentLastCalibration = true,
         bool isFromOtoscopy = false) {

         DefaultReliability = defaultReliability;
         DefaultInstrumentLastCalibration = defaultInstrumentLastCalibration;
         IsFromOtoscopy = isFromOtoscopy;


         // Each CreateProperty call assigns a backing field and seeds it with the value the
         // chooser picks for the matching accessor, passing the accessor's declared type along
         // with it.
         this.propertyFactory = new PropertyFactory<OrderedOption>();
         this.propertyFactory.CreateProperty(
            TestDatePropertyName,
            out this.testDateProperty,
            initialValueChooser.ChooseSerializable(x => x.TestDate, TypeUtil.GetType(() => TestDate)));
         this.propertyFactory.CreateProperty(
            TestTimePropertyName,
            out this.testTimeProperty,
            initialValueChooser.ChooseSerializable(x => x.TestTime, TypeUtil.GetType(() => TestTime)));
         this.propertyFactory.CreateProperty(
            InstrumentPropertyName,
            out this.instrumentProperty,
            initialValueChooser.ChooseSerializable(x => x.Instrument, TypeUtil.GetType(() => Instrument)));

         // For otoscopy the serial number and calibration properties get no chosen value, so
         // whatever the chooser or a copied instance holds for them is not used; if their value is
         // then null, CheckMissingOptions supplies a default.
         if (!isFromOtoscopy) {
            this.propertyFactory.CreateProperty(
               InstrumentSNPropertyName,
               out this.instrumentSNProperty,
               initialValueChooser.ChooseSerializable(x => x.InstrumentSN, TypeUtil.GetType(() => InstrumentSN)));

            this.propertyFactory.CreateProperty(
               InstrumentLastCalibrationPropertyName,
               out this.instrumentLastCalibrationProperty,
               initialValueChooser.ChooseSerializable(x => x.InstrumentLastCalibration, TypeUtil.GetType(() => InstrumentLastCalibration)));
         }
         else {
            this.propertyFactory.CreateProperty(
               InstrumentSNPropertyName,
               out this.instrumentSNProperty);

            this.propertyFactory.CreateProperty(
               InstrumentLastCalibrationPropertyName,
               out this.instrumentLastCalibrationProperty);
         }

         this.propertyFactory.CreateProperty(
            LocationPropertyName,
            out this.locationProperty,
            initialValueChooser.ChooseSerializable(x => x.Location, TypeUtil.GetType(() => Location)));
         this.propertyFactory.CreateProperty(
            ExaminerPropertyName,
            out this.examinerProperty,
            initialValueChooser.ChooseSerializable(x => x.Examiner, TypeUtil.GetType(() => Examiner)));

         // When DefaultReliability is false, Reliability likewise gets no chosen value; if it is
         // then null, CheckMissingOptions creates one whose flag is false.
         if (DefaultReliability) {
            this.propertyFactory.CreateProperty(
               ReliabilityPropertyName,
               out this.reliabilityProperty,
               initialValueChooser.ChooseSerializable(x => x.Reliability, TypeUtil.GetType(() => Reliability)));
         }
         else {
            this.propertyFactory.CreateProperty(
               ReliabilityPropertyName,
               out this.reliabilityProperty);
         }

         this.propertyFactory.CreateProperty(
            EmptyPropertyName,
            out this.emptyProperty,
            initialValueChooser.ChooseSerializable(x => x.Empty, TypeUtil.GetType(() => Empty)));

         this.propertyFactory.CreateProperty(
            PhysicianNamePropertyName,
            out this.physicianNameProperty,
            initialValueChooser.ChooseSerializable(x => x.PhysicianName, TypeUtil.GetType(() => PhysicianName)));

         this.propertyFactory.CreateProperty(
            AgeAtTimeOfTestPropertyName,
            out this.ageAtTimeOfTestProperty,
            initialValueChooser.ChooseSerializable(x => x.AgeAtTimeOfTest, TypeUtil.GetType(() => AgeAtTimeOfTest)));
         
         // Must run after every property exists: SetOptionLabels dereferences each Value, and only
         // the null-filling in CheckMissingOptions, which runs first, keeps that from meeting a
         // null.
         CtorHelper();
         // The three checks run in order and the last match wins, so every flag combination
         // assigns the list. With reliability true and no otoscopy, all 11 are listed. With
         // reliability false and no otoscopy, 10 are listed. Any otoscopy case ends with 8; for
         // example, false and true first set 10, then replace them with 8.
         if (defaultReliability && !isFromOtoscopy) {
            options = new List<OrderedOption> {
               TestDate, TestTime, Instrument, InstrumentSN, InstrumentLastCalibration, Location, Examiner, Reliability, PhysicianName, AgeAtTimeOfTest, Empty
            };
         }
         // Reliability is left out whenever the flag is false, though its property still exists
         // and receives a label.
         if (!defaultReliability) {
            options = new List<OrderedOption> {
               TestDate, TestTime, Instrument, InstrumentSN, InstrumentLastCalibration, Location, Examiner, PhysicianName, AgeAtTimeOfTest, Empty
            };
         }
         // Otoscopy drops the serial number, calibration and reliability options; checked last, it
         // overrides any list set above.
         if (isFromOtoscopy) {
            options = new List<OrderedOption> {
               TestDate, TestTime, Instrument, Location, Examiner, PhysicianName, AgeAtTimeOfTest, Empty
            };
         }
      }

      /// <summary>
      /// Order matters: missing options are filled before labels are written onto them.
      /// </summary>
      private void CtorHelper() {
         CheckMissingOptions();
         SetOptionLabels();
      }
      #endregion Constructors

      #region Properties

      /// <summary>
      /// Set once by the private constructor; assigning them later recreates no property and
      /// rebuilds no list, since both are decided only there.
      /// </summary>
      public  bool DefaultReliability { get; protected set; }

      public bool DefaultInstrumentLastCalibration { get; protected set; }

      public bool IsFromOtoscopy { get; protected set; }

      /// <summary>
      /// Each option property reads and writes its backing Property's Value, so these accessors and
      /// the factory-created property always agree.
      /// </summary>
      public OrderedOption TestDate {
         get { return this.testDateProperty.Value; }
         set { this.testDateProperty.Value = value; }
      }

      public OrderedOption TestTime {
         get { return this.testTimeProperty.Value; }
         set { this.testTimeProperty.Value = value; }
      }

      public OrderedOption Instrument {
         get { return this.instrumentProperty.Value; }
         set { this.instrumentProperty.Value = value; }
      }

      public OrderedOption InstrumentSN {
         get { return this.instrumentSNProperty.Value; }
         set { this.instrumentSNProperty.Value = value; }
      }

      public OrderedOption InstrumentLastCalibration {
         get { return this.instrumentLastCalibrationProperty.Value; }
         set { this.instrumentLastCalibrationProperty.Value = value; }
      }

      public OrderedOption Location {
         get { return this.locationProperty.Value; }
         set { this.locationProperty.Value = value; }
      }

      public OrderedOption Examiner {
         get { return this.examinerProperty.Value; }
         set { this.examinerProperty.Value = value; }
      }

      public OrderedOption Reliability {
         get { return this.reliabilityProperty.Value; }
         set { this.reliabilityProperty.Value = value; }
      }

      public OrderedOption Empty {
         get { return this.emptyProperty.Value; }
         set { this.emptyProperty.Value = value;
         }
      }

      public OrderedOption PhysicianName {
         get { return this.physicianNameProperty.Value; }
         set { this.physicianNameProperty.Value = value; }
      }

      public OrderedOption AgeAtTimeOfTest {
         get { return this.ageAtTimeOfTestProperty.Value; }
         set { this.ageAtTimeOfTestProperty.Value = value; }
      }

      /// <summary>
      /// Both views return the same list built at the end of the private constructor, so their
      /// contents depend on the flags; options left out stay reachable through their own
      /// properties.
      /// </summary>
      public override IEnumerable<Option> Options {
         get { return options; }
      }

      public override IEnumerable<OrderedOption> OrderedOptions {
         get { return options; }
      }

      #endregion Properties

      #region Methods

      /// <summary>
      /// Fixes the expression's source type to this class so the static fields can name properties
      /// with short lambdas such as x =&gt; x.TestDate.
      /// </summary>
      private static string GetPropertyName(Expression<Func<TestInformationOptions, object>> propertyExpression) {
         return TypeUtil.GetPropertyName(propertyExpression);
      }

      /// <summary>
      /// Writes a label from the resources onto every option, including ones not listed, replacing
      /// any label the chosen or deserialized option carried.
      /// </summary>
      protected override void SetOptionLabels() {
         this.testDateProperty.Value.Label = Properties.Resources.TestDatePhrase;
         this.testTimeProperty.Value.Label = Properties.Resources.TestTimePhrase;
         this.instrumentProperty.Value.Label = Properties.Resources.InstrumentPhrase;
         this.instrumentSNProperty.Value.Label = Properties.Resources.InstrumentSerialNumberPhrase;
         this.instrumentLastCalibrationProperty.Value.Label = Properties.Resources.InstrumentLastCalibrationPhrase;
         this.locationProperty.Value.Label = Properties.Resources.LocationPhrase;
         this.examinerProperty.Value.Label = Properties.Resources.ExaminerPhrase;
         this.reliabilityProperty.Value.Label = Properties.Resources.ReliabilityPhrase;
         this.physicianNameProperty.Value.Label = Properties.Resources.PhysicianPhrase;
         this.ageAtTimeOfTestProperty.Value.Label = Properties.Resources.AgeAtTimeOfTestPhrase;
         // Empty has no resource phrase and always gets a blank label.
         this.emptyProperty.Value.Label = string.Empty;
      }

      protected override void SetOptionTooltips() {
      }

      /// <summary>
      /// Replaces each null option with a new one named by its property. Only calibration and
      /// reliability take their flag from the stored defaults; the rest get true. Here Empty takes
      /// sort order 9, and PhysicianName and AgeAtTimeOfTest take 10 and 11.
      /// </summary>
      protected override void CheckMissingOptions() {
         if (testDateProperty.Value == null)
            testDateProperty.Value = new OrderedOption(true, TestDatePropertyName, sortOrder: 1);
         if (testTimeProperty.Value == null)
            testTimeProperty.Value = new OrderedOption(true, TestTimePropertyName, sortOrder: 2);
         if (instrumentProperty.Value == null)
            instrumentProperty.Value = new OrderedOption(true, InstrumentPropertyName, sortOrder: 3);
         if (instrumentSNProperty.Value == null)
            instrumentSNProperty.Value = new OrderedOption(true, InstrumentSNPropertyName, sortOrder: 4);
         if (instrumentLastCalibrationProperty.Value == null)
            instrumentLastCalibrationProperty.Value = new OrderedOption(DefaultInstrumentLastCalibration, InstrumentLastCalibrationPropertyName, sortOrder: 5);
         if (locationProperty.Value == null)
            locationProperty.Value = new OrderedOption(true, LocationPropertyName, sortOrder: 6);
         if (examinerProperty.Value == null)
            examinerProperty.Value = new OrderedOption(true, ExaminerPropertyName, sortOrder: 7);
         if (reliabilityProperty.Value == null)
            reliabilityProperty.Value = new OrderedOption(DefaultReliability, ReliabilityPropertyName, sortOrder: 8);
         if (emptyProperty.Value == null)
            emptyProperty.Value = new OrderedOption(true, EmptyPropertyName, sortOrder: 9);
         if (physicianNameProperty.Value == null)
            physicianNameProperty.Value = new OrderedOption(true, PhysicianNamePropertyName, sortOrder: 10);
         if (ageAtTimeOfTestProperty.Value == null)
            ageAtTimeOfTestProperty.Value = new OrderedOption(true, AgeAtTimeOfTestPropertyName, sortOrder: 11);
      }

      /// <summary>
      /// Runs the base disposal first, then disposes the factory that created the backing
      /// properties.
      /// </summary>
      public override void Dispose() {
         base.Dispose();
         this.propertyFactory.Dispose();
      }
      #endregion Methods

      /// <summary>
      /// A plain holder that carries default or copied options into DelegateValueChooser, which the
      /// private constructor reads one accessor at a time through ChooseSerializable.
      /// </summary>
      private class Initializer : ITestInformationOptions {
         public OrderedOption TestDate { get; set; }
         public OrderedOption TestTime { get; set; }
         public OrderedOption Instrument { get; set; }
         public OrderedOption InstrumentSN { get; set; }
         public OrderedOption InstrumentLastCalibration { get; set; }
         public OrderedOption Location { get; set; }
         public OrderedOption Examiner { get; set; }
         public OrderedOption Reliability { get; set; }
         public OrderedOption Empty { get; set; }
         public OrderedOption PhysicianName { get; set; }
         public OrderedOption AgeAtTimeOfTest { get; set; }
      }
   }
}
