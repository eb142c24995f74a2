/*
 * Holds eight ordered options for a speech table, each stored in a managed property that a
 * PropertyFactory creates. The three public constructors all hand one private constructor an
 * IValueChooser that supplies the starting values: fixed defaults, copies of another instance's
 * options, or values read from an IObjectSource. The private constructor creates the properties,
 * replaces any null option with its default, assigns localized labels, and then fixes the options
 * list that both Options and OrderedOptions return. Dispose releases the base, the factory and
 * every listed option, then empties the list.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Properties;

namespace ValbeLia.IxtadorSuiteCore.Configuration {
   public class SpeechTableOptions : OrderedOptionsBase, ISpeechOptions {
      public const string Moniker = "SpeechTableOptions";
      public const string EarMoniker = "Ear";
      public const string TestTypeMoniker = "TestType";
      public const string SignalTypeMoniker = "SignalType";
      public const string WordListMoniker = "WordList";
      public const string AssistMoniker = "Assist";
      public const string ScoreMoniker = "Score";
      public const string IntensityLevelMoniker = "IntensityLevel";
      public const string IntensityMaskingLevelMoniker = "IntensityMaskingLevel";
      private const string VersionValue = "1.0";

      // Public names of properties
      public static readonly string EarPropertyName = GetPropertyName(p => p.Ear);
      public static readonly string TestTypePropertyName = GetPropertyName(p => p.TestType);
      /// <summary>
      /// MicPropertyName holds the name of the SignalType property, and the private constructor
      /// registers signalTypeProperty under this name.
      /// </summary>
      public static readonly string MicPropertyName = GetPropertyName(p => p.SignalType);
      public static readonly string WordListPropertyName = GetPropertyName(p => p.WordList);
      public static readonly string AssistPropertyName = GetPropertyName(p => p.Assist);
      public static readonly string ScorePropertyName = GetPropertyName(p => p.Score);
      public static readonly string IntensityLevelPropertyName = GetPropertyName(p => p.IntensityLevel);
      public static readonly string IntensityMaskingLevelPropertyName = GetPropertyName(p => p.IntensityMaskingLevel);

      // Internal factory for constructing managed properties.
      private readonly PropertyFactory<OrderedOption> propertyFactory;

      // Managed properties backing public properties.
      private readonly Property<OrderedOption> earProperty;
      private readonly Property<OrderedOption> testTypeProperty;
      private readonly Property<OrderedOption> signalTypeProperty;
      private readonly Property<OrderedOption> wordListProperty;
      private readonly Property<OrderedOption> assistProperty;
      private readonly Property<OrderedOption> scoreProperty;
      private readonly Property<OrderedOption> intensityLevelProperty;
      private readonly Property<OrderedOption> intensityMaskingLevelProperty;

      /// <summary>
      /// Gives each option its moniker and an order number, from 0 for Ear to 7 for
      /// IntensityMaskingLevel. These numbers match the sequence used to build the options list and
      /// the defaults that CheckMissingOptions restores.
      /// </summary>
      public SpeechTableOptions() : this(
         new DelegateValueChooser<ISpeechOptions>(
            new Initializer {
               Ear = new OrderedOption(true, EarMoniker, 0),
               TestType = new OrderedOption(true, TestTypeMoniker, 1),
               SignalType = new OrderedOption(true, SignalTypeMoniker, 2),
               WordList = new OrderedOption(true, WordListMoniker, 3),
               Assist = new OrderedOption(true, AssistMoniker, 4),
               Score = new OrderedOption(true, ScoreMoniker, 5),
               IntensityLevel = new OrderedOption(true, IntensityLevelMoniker, 6),
               IntensityMaskingLevel = new OrderedOption(true, IntensityMaskingLevelMoniker, 7)
            }
         )
      ) { }

      /// <summary>
      /// Wraps each of other's options in a new OrderedOption, so this instance holds distinct
      /// objects rather than sharing other's. That matters because Dispose disposes every option in
      /// the list. other must not be null.
      /// </summary>
      public SpeechTableOptions(SpeechTableOptions other) : this(
         new DelegateValueChooser<ISpeechOptions>(
            new Initializer {
               Ear = new OrderedOption(other.Ear),
               TestType = new OrderedOption(other.TestType),
               SignalType = new OrderedOption(other.SignalType),
               WordList = new OrderedOption(other.WordList),
               Assist = new OrderedOption(other.Assist),
               Score = new OrderedOption(other.Score),
               IntensityLevel = new OrderedOption(other.IntensityLevel),
               IntensityMaskingLevel = new OrderedOption(other.IntensityMaskingLevel)
            }
         )
      ) { }

      /// <summary>
      /// Initial values come through a DeserializerValueChooser over objectSource; any option that
      /// arrives null is later filled with its default by CheckMissingOptions.
      /// </summary>
      public SpeechTableOptions(IObjectSource objectSource) :
         this(new DeserializerValueChooser<ISpeechOptions>(objectSource))
      { }

      /// <summary>
      /// Each CreateProperty call takes the public property name, the out field to assign and an
      /// initial value. ChooseSerializable picks that value from the chooser using a selector on
      /// ISpeechOptions and the property's declared type. All eight fields must be assigned here
      /// before CtorHelper runs, because it reads each one's Value.
      /// </summary>
      private SpeechTableOptions(IValueChooser<ISpeechOptions> initialValueChooser) {
         propertyFactory = new PropertyFactory<OrderedOption>();
         
         propertyFactory.CreateProperty(
            EarPropertyName, out earProperty,
            initialValueChooser.ChooseSerializable(p => p.Ear, TypeUtil.GetType(() => Ear))
            );
         propertyFactory.CreateProperty(
            TestTypePropertyName, out testTypeProperty,
            initialValueChooser.ChooseSerializable(p => p.TestType, TypeUtil.GetType(() => TestType))
            );
         propertyFactory.CreateProperty(
            MicPropertyName, out signalTypeProperty,
            initialValueChooser.ChooseSerializable(p => p.SignalType, TypeUtil.GetType(() => SignalType))
            );
         propertyFactory.CreateProperty(
            WordListPropertyName, out wordListProperty,
            initialValueChooser.ChooseSerializable(p => p.WordList, TypeUtil.GetType(() => WordList))
            );
         propertyFactory.CreateProperty(
            AssistPropertyName, out assistProperty,
            initialValueChooser.ChooseSerializable(p => p.Assist, TypeUtil.GetType(() => Assist))
            );
         propertyFactory.CreateProperty(
            ScorePropertyName, out scoreProperty,
            initialValueChooser.ChooseSerializable(p => p.Score, TypeUtil.GetType(() => Score))
            );
         propertyFactory.CreateProperty(
            IntensityLevelPropertyName, out intensityLevelProperty,
            initialValueChooser.ChooseSerializable(p => p.IntensityLevel, TypeUtil.GetType(() => IntensityLevel))
            );
         propertyFactory.CreateProperty(
            IntensityMaskingLevelPropertyName, out intensityMaskingLevelProperty,
            initialValueChooser.ChooseSerializable(p => p.IntensityMaskingLevel, TypeUtil.GetType(() => IntensityMaskingLevel))
            );
         
         // This must come after every property exists and before the options list is built, so the
         // list receives the substituted defaults rather than nulls.
         CtorHelper();

         // This order fixes the enumeration order of Options and OrderedOptions. The list keeps
         // the objects present at this moment; a later assignment through a property setter
         // replaces the property's value but not the list entry.
         options = new List<OrderedOption>() {
            Ear,
            TestType,
            SignalType,
            WordList,
            Assist,
            Score,
            IntensityLevel,
            IntensityMaskingLevel
         };
      }

      /// <summary>
      /// Missing options are filled before labels are set because SetOptionLabels dereferences each
      /// property's Value and would throw on a null.
      /// </summary>
      private void CtorHelper() {
         //Any necessary options missing are given with their default values
         CheckMissingOptions();

         //Set labels for every option.
         SetOptionLabels();
      }

      /// <summary>
      /// Each option property reads and writes its managed property's Value directly, with no null
      /// check on assignment.
      /// </summary>
      public OrderedOption Ear {
         get => earProperty.Value;
         set => earProperty.Value = value;
      }

      public OrderedOption TestType {
         get => testTypeProperty.Value;
         set => testTypeProperty.Value = value;
      }

      public OrderedOption SignalType {
         get => signalTypeProperty.Value;
         set => signalTypeProperty.Value = value;
      }

      public OrderedOption WordList {
         get => wordListProperty.Value;
         set => wordListProperty.Value = value;
      }

      public OrderedOption Assist {
         get => assistProperty.Value;
         set => assistProperty.Value = value;
      }

      public OrderedOption Score {
         get => scoreProperty.Value;
         set => scoreProperty.Value = value;
      }

      public OrderedOption IntensityLevel {
         get => intensityLevelProperty.Value;
         set => intensityLevelProperty.Value = value;
      }

      public OrderedOption IntensityMaskingLevel {
         get => intensityMaskingLevelProperty.Value;
         set => intensityMaskingLevelProperty.Value = value;
      }

      /// <summary>
      /// Options and OrderedOptions both return the same list instance, so after Dispose clears it
      /// both yield nothing.
      /// </summary>
      public override IEnumerable<Option> Options {
         get {
            return options; //options is a base class List<OrderedOption>
         }
      }

      public override IEnumerable<OrderedOption> OrderedOptions{
         get {
            return options;
         }
      }
      /// <summary>
      /// Turns a selector such as p =&gt; p.Ear into a property name through TypeUtil, so the
      /// static name fields are derived from the properties themselves rather than typed as
      /// literals.
      /// </summary>
      private static string GetPropertyName(
         Expression<Func<SpeechTableOptions, object>> propertyExpression) {
         return TypeUtil.GetPropertyName(propertyExpression);
      }

      /// <summary>
      /// Labels are written onto the current option objects using text from Resources; note that
      /// WordList takes WordListNamePhrase.
      /// </summary>
      protected override void SetOptionLabels() {
         earProperty.Value.Label = Resources.EarPhrase;
         testTypeProperty.Value.Label = Resources.TestTypePhrase;
         signalTypeProperty.Value.Label = Resources.SignalTypePhrase;
         wordListProperty.Value.Label = Resources.WordListNamePhrase;
         assistProperty.Value.Label = Resources.AssistPhrase;
         scoreProperty.Value.Label = Resources.ScorePhrase;
         intensityLevelProperty.Value.Label = Resources.IntensityLevelPhrase;
         intensityMaskingLevelProperty.Value.Label = Resources.IntensityMaskingLevelPhrase;
      }

      /// <summary>
      /// Left empty, so this class sets no tooltips on its options.
      /// </summary>
      protected override void SetOptionTooltips() {
      }

      /// <summary>
      ///  This check is for options that may not be present in older saved settings.
      ///  If any is missing, we use the default value.
      /// </summary>
      protected override void CheckMissingOptions() {
         // Each null option is restored with the same moniker and order number as in the default
         // constructor, while options that are present keep whatever order they were loaded with.
         // For example, saved data lacking Score gets a new Score with order 5 regardless of the
         // other options' values.
         if (earProperty.Value == null) {
            earProperty.Value = new OrderedOption(true, EarMoniker, 0);
         }
         if (testTypeProperty.Value == null)  {
            testTypeProperty.Value = new OrderedOption(true, TestTypeMoniker, 1);
         }
         if (signalTypeProperty.Value == null) {
            signalTypeProperty.Value = new OrderedOption(true, SignalTypeMoniker, 2);
         }
         if (wordListProperty.Value == null)  {
            wordListProperty.Value = new OrderedOption(true, WordListMoniker, 3);
         }
         if (assistProperty.Value == null) {
            assistProperty.Value = new OrderedOption(true, AssistMoniker, 4);
         }
         if (scoreProperty.Value == null) {
            scoreProperty.Value = new OrderedOption(true, ScoreMoniker, 5);
         }
         if (intensityLevelProperty.Value == null) {
            intensityLevelProperty.Value = new OrderedOption(true, IntensityLevelMoniker, 6);
         }
         if (intensityMaskingLevelProperty.Value == null) {
            intensityMaskingLevelProperty.Value = new OrderedOption(true, IntensityMaskingLevelMoniker, 7);
         }
      }

      /// <summary>
      /// Releases in sequence the base, the property factory and each option in the list, then
      /// clears the list so later enumeration is empty.
      /// </summary>
      public override void Dispose() {
         base.Dispose();
         propertyFactory.Dispose();
         options.ForEach(o => o.Dispose());
         options.Clear();
      }

      /// <summary>
      /// Plain ISpeechOptions carrier that hands starting values to DelegateValueChooser; any
      /// member left unset stays null.
      /// </summary>
      private class Initializer : ISpeechOptions {
         public OrderedOption Ear { get; set; }
         public OrderedOption TestType { get; set; }
         public OrderedOption SignalType { get; set; }
         public OrderedOption WordList { get; set; }
         public OrderedOption Assist { get; set; }
         public OrderedOption Score { get; set; }
         public OrderedOption IntensityLevel { get; set; }
         public OrderedOption IntensityMaskingLevel { get; set; }
      }
   }
}
