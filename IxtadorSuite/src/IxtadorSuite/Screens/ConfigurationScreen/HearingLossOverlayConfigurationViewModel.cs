/*
 * View model behind a dialog that edits the upper decibel bound of each hearing-loss degree, from
 * Normal to Profound, and writes the result back to the audiometry configuration. The constructor
 * reads the current boundaries into one property per degree, and each property carries an
 * UpperBoundConstraint. That constraint rebuilds the whole boundary set with the candidate value
 * swapped in and checks it as a set. The string ...Value properties are the text view of those
 * holders: "Maximum" and empty text map to Decibel.MaximumValue and null. Routed commands set
 * single bounds, load the defaults, or finish the dialog through CompletionStatus, and OK alone
 * writes the edited boundaries back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Constraints;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuite.Properties;
using ValbeLia.IxtadorSuite.Screens.MainScreen.Audiometry;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorSuiteCore.Domain.Audiometry.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using Suite = ValbeLia.IxtadorSuiteCore.Configuration.Suite;

namespace ValbeLia.IxtadorSuite.Screens.ConfigurationScreen
{
    public class HearingLossOverlayConfigurationViewModel : ViewModel
    {
        /// <summary>
        /// Property names used for change notification, taken from lambda expressions in the static
        /// constructor so they follow any renamed property.
        /// </summary>
        public static readonly string CompletionStatusPropertyName;
        public static readonly string NormalUpperBoundPropertyName;
        public static readonly string NormalUpperBoundValuePropertyName;
        public static readonly string SlightUpperBoundPropertyName;
        public static readonly string SlightUpperBoundValuePropertyName;
        public static readonly string MildUpperBoundPropertyName;
        public static readonly string MildUpperBoundValuePropertyName;
        public static readonly string ModerateUpperBoundPropertyName;
        public static readonly string ModerateUpperBoundValuePropertyName;
        public static readonly string ModeratelySevereUpperBoundPropertyName;
        public static readonly string ModeratelySevereUpperBoundValuePropertyName;
        public static readonly string SevereUpperBoundPropertyName;
        public static readonly string SevereUpperBoundValuePropertyName;
        public static readonly string ProfoundUpperBoundPropertyName;
        public static readonly string ProfoundUpperBoundValuePropertyName;

        /// <summary>
        /// Localized captions exposed for the view to bind to, read from resources once when the
        /// type is first used.
        /// </summary>
        public static readonly string ClearPhrase = Resources.ClearPhrase;
        public static readonly string MaximumPhrase = Resources.Maximum;
        public static readonly string OverlayOptionsPhrase = Resources.HearingLossOverlayOptionsPhrase;
        public static readonly string SelectOverlayPhrase = Resources.SelectOverlayInstructionsPhrase;
        public static readonly string DefaultPhrase = Resources.DefaultPhrase;
        public static readonly string OkPhrase = Resources.Ok;
        public static readonly string CancelPhrase = Resources.CancelPhrase;

        /// <summary>
        /// Routed commands owned by this type; the constructor binds each one to its handler.
        /// </summary>
        public static readonly RoutedUICommand CancelCommand;
        public static readonly RoutedUICommand ClearCommand;
        public static readonly RoutedUICommand MaximumCommand;
        public static readonly RoutedUICommand OkCommand;
        public static readonly RoutedUICommand DefaultCommand;

        /// <summary>
        /// Owner type for the routed commands and class bindings; it must be assigned before any
        /// command is created.
        /// </summary>
        private static readonly Type ClassType;

        /// <summary>
        /// One holder per degree with its current upper bound; null means the degree has no bound
        /// and is left out of every boundary list built from them.
        /// </summary>
        private readonly ViewModelProperty<Decibel> normalUpperBoundProperty;
        private readonly ViewModelProperty<Decibel> mildUpperBoundProperty;
        private readonly ViewModelProperty<Decibel> slightUpperBoundProperty;
        private readonly ViewModelProperty<Decibel> moderateUpperBoundProperty;
        private readonly ViewModelProperty<Decibel> moderatelySevereUpperBoundProperty;
        private readonly ViewModelProperty<Decibel> severeUpperBoundProperty;
        private readonly ViewModelProperty<Decibel> profoundUpperBoundProperty;
        private readonly IAudiometryConfiguration audiometryConfiguration;

        /// <summary>
        /// Dialog result: set to true by OK and to false by Cancel.
        /// </summary>
        private readonly Property<bool?> completionStatusProperty;
        /// <summary>
        /// The degree holders in ascending severity order, Normal first and Profound last;
        /// MaximumCommandCanExecute depends on this order to find the degrees above a given one.
        /// </summary>
        private readonly List<Tuple<HearingLossDegree, ViewModelProperty<Decibel>>> orderedBoundaries;

        private ViewModelPropertyFactory<CounselConfigurationViewModel> propertyFactory;

        static HearingLossOverlayConfigurationViewModel()
        {
            CompletionStatusPropertyName = GetPropertyName(x => x.CompletionStatus);

            NormalUpperBoundPropertyName = GetPropertyName(x => x.NormalUpperBound);
            NormalUpperBoundValuePropertyName = GetPropertyName(x => x.NormalUpperBoundValue);
            SlightUpperBoundPropertyName = GetPropertyName(x => x.SlightUpperBound);
            SlightUpperBoundValuePropertyName = GetPropertyName(x => x.SlightUpperBoundValue);
            MildUpperBoundPropertyName = GetPropertyName(x => x.MildUpperBound);
            MildUpperBoundValuePropertyName = GetPropertyName(x => x.MildUpperBoundValue);
            ModerateUpperBoundPropertyName = GetPropertyName(x => x.ModerateUpperBound);
            ModerateUpperBoundValuePropertyName = GetPropertyName(x => x.ModerateUpperBoundValue);
            ModeratelySevereUpperBoundPropertyName = GetPropertyName(x => x.ModeratelySevereUpperBound);
            ModeratelySevereUpperBoundValuePropertyName = GetPropertyName(x => x.ModeratelySevereUpperBoundValue);
            SevereUpperBoundPropertyName = GetPropertyName(x => x.SevereUpperBound);
            SevereUpperBoundValuePropertyName = GetPropertyName(x => x.SevereUpperBoundValue);
            ProfoundUpperBoundPropertyName = GetPropertyName(x => x.ProfoundUpperBound);
            ProfoundUpperBoundValuePropertyName = GetPropertyName(x => x.ProfoundUpperBoundValue);

            // ClassType is assigned here, ahead of the command creation below, because each
            // command is created with it as owner.
            ClassType = typeof(HearingLossOverlayConfigurationViewModel);
            CancelCommand = GuiUtil.CreateRoutedUICommand(ClassType, "Cancel");
            OkCommand = GuiUtil.CreateRoutedUICommand(ClassType, "Ok");
            ClearCommand = GuiUtil.CreateRoutedUICommand(ClassType, "Clear");
            MaximumCommand = GuiUtil.CreateRoutedUICommand(ClassType, "Maximum");
            DefaultCommand = GuiUtil.CreateRoutedUICommand(ClassType, "Default");
        }

        /// <summary>
        /// Loads each degree's existing upper bound from the configuration and creates validated
        /// holders for them. The configuration is kept so that OK can write the edited boundaries
        /// back.
        /// </summary>
        public HearingLossOverlayConfigurationViewModel(IAudiometryConfiguration configuration)
        {
            audiometryConfiguration = ArgumentUtil.VerifyMandatoryArgument(configuration, "configuration");

            RegisterClassCommandBinding(ClassType, CancelCommand, CancelExecuted);
            RegisterClassCommandBinding(ClassType, ClearCommand, ClearExecuted);
            RegisterClassCommandBinding(ClassType, OkCommand, OkExecuted);
            RegisterClassCommandBinding(ClassType, DefaultCommand, DefaultExecuted);
            RegisterClassCommandBinding(ClassType, MaximumCommand, MaximumCommandExecuted, MaximumCommandCanExecute);

            // For each category the first matching boundary, or null when none exists, is passed
            // to ObjectUtil.GetValue to read its Maximum, which becomes the holder's initial
            // value.
            var boundaries = configuration.HearingLossBoundaries;
            var normalUpperBound = ObjectUtil.GetValue(boundaries.FirstOrDefault(x => x.Category == HearingLossDegree.Normal), x => x.Maximum);
            var slightUpperBound = ObjectUtil.GetValue(boundaries.FirstOrDefault(x => x.Category == HearingLossDegree.Slight), x => x.Maximum);
            var mildUpperBound = ObjectUtil.GetValue(boundaries.FirstOrDefault(x => x.Category == HearingLossDegree.Mild), x => x.Maximum);
            var moderateUpperBound = ObjectUtil.GetValue(boundaries.FirstOrDefault(x => x.Category == HearingLossDegree.Moderate), x => x.Maximum);
            var moderatelySevereUpperBound = ObjectUtil.GetValue(boundaries.FirstOrDefault(x => x.Category == HearingLossDegree.ModeratelySevere), x => x.Maximum);
            var severeUpperBound = ObjectUtil.GetValue(boundaries.FirstOrDefault(x => x.Category == HearingLossDegree.Severe), x => x.Maximum);
            var profoundUpperBound = ObjectUtil.GetValue(boundaries.FirstOrDefault(x => x.Category == HearingLossDegree.Profound), x => x.Maximum);

            // Change events from every created property are routed through OnPropertyChangedEvent.
            propertyFactory = new ViewModelPropertyFactory<CounselConfigurationViewModel>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(CompletionStatusPropertyName, out completionStatusProperty);
            // Each UpperBoundConstraint gets CreateHearingLossBoundaryList and its own degree, so
            // a new value is checked against the other holders' current values.
            propertyFactory.CreateProperty(
                NormalUpperBoundPropertyName, Resources.NormalUpperBoundPhrase, Resources.NormalUpperBoundToolTipPhrase, out normalUpperBoundProperty,
                new UpperBoundConstraint(CreateHearingLossBoundaryList, HearingLossDegree.Normal), normalUpperBound);
            propertyFactory.CreateProperty(
                SlightUpperBoundPropertyName, Resources.SlightUpperBoundPhrase, Resources.SlightUpperBoundToolTipPhrase, out slightUpperBoundProperty,
                new UpperBoundConstraint(CreateHearingLossBoundaryList, HearingLossDegree.Slight), slightUpperBound);
            propertyFactory.CreateProperty(
                MildUpperBoundPropertyName, Resources.MildUpperBoundPhrase, Resources.MildUpperBoundToolTipPhrase, out mildUpperBoundProperty,
                new UpperBoundConstraint(CreateHearingLossBoundaryList, HearingLossDegree.Mild), mildUpperBound);
            propertyFactory.CreateProperty(
                ModerateUpperBoundPropertyName, Resources.ModerateUpperBoundPhrase, Resources.ModerateUpperBoundToolTipPhrase, out moderateUpperBoundProperty,
                new UpperBoundConstraint(CreateHearingLossBoundaryList, HearingLossDegree.Moderate), moderateUpperBound);
            propertyFactory.CreateProperty(
                ModeratelySevereUpperBoundPropertyName, Resources.ModeratelySevereUpperBoundPhrase, Resources.ModeratelySevereUpperBoundToolTipPhrase, out moderatelySevereUpperBoundProperty,
                new UpperBoundConstraint(CreateHearingLossBoundaryList, HearingLossDegree.ModeratelySevere), moderatelySevereUpperBound);
            propertyFactory.CreateProperty(
                SevereUpperBoundPropertyName, Resources.SevereUpperBoundPhrase, Resources.SevereUpperBoundToolTipPhrase, out severeUpperBoundProperty,
                new UpperBoundConstraint(CreateHearingLossBoundaryList, HearingLossDegree.Severe), severeUpperBound);
            propertyFactory.CreateProperty(
                ProfoundUpperBoundPropertyName, Resources.ProfoundUpperBoundPhrase, Resources.ProfoundUpperBoundToolTipPhrase, out profoundUpperBoundProperty,
                new UpperBoundConstraint(CreateHearingLossBoundaryList, HearingLossDegree.Profound), profoundUpperBound);

            // Built after all holders exist, because the tuples capture the holder fields, which
            // are null until CreatePropertyed above.
            orderedBoundaries = new List<Tuple<HearingLossDegree, ViewModelProperty<Decibel>>>
                {
                    new Tuple<HearingLossDegree, ViewModelProperty<Decibel>>(HearingLossDegree.Normal, normalUpperBoundProperty),
                    new Tuple<HearingLossDegree, ViewModelProperty<Decibel>>(HearingLossDegree.Slight, slightUpperBoundProperty),
                    new Tuple<HearingLossDegree, ViewModelProperty<Decibel>>(HearingLossDegree.Mild, mildUpperBoundProperty),
                    new Tuple<HearingLossDegree, ViewModelProperty<Decibel>>(HearingLossDegree.Moderate, moderateUpperBoundProperty),
                    new Tuple<HearingLossDegree, ViewModelProperty<Decibel>>(HearingLossDegree.ModeratelySevere, moderatelySevereUpperBoundProperty),
                    new Tuple<HearingLossDegree, ViewModelProperty<Decibel>>(HearingLossDegree.Severe, severeUpperBoundProperty),
                    new Tuple<HearingLossDegree, ViewModelProperty<Decibel>>(HearingLossDegree.Profound, profoundUpperBoundProperty)
                };
        }

        public bool? CompletionStatus => completionStatusProperty.Value;

        public IViewModelProperty<Decibel> NormalUpperBound => normalUpperBoundProperty;

        /// <summary>
        /// Text view of the Normal bound: the getter shows the maximum as the Maximum phrase, and
        /// the setter maps empty text to null. The same pattern repeats for every degree below.
        /// </summary>
        public string NormalUpperBoundValue
        {
            get
            {
                return Convert(normalUpperBoundProperty.Value);
            }
            set
            {
                normalUpperBoundProperty.Value = Convert(value);
            }
        }

        public IViewModelProperty<Decibel> SlightUpperBound => slightUpperBoundProperty;

        public string SlightUpperBoundValue
        {
            get
            {
                return Convert(slightUpperBoundProperty.Value);
            }
            set
            {
                slightUpperBoundProperty.Value = Convert(value);
            }
        }

        public IViewModelProperty<Decibel> MildUpperBound => mildUpperBoundProperty;

        public string MildUpperBoundValue
        {
            get
            {
                return Convert(mildUpperBoundProperty.Value);
            }
            set
            {
                mildUpperBoundProperty.Value = Convert(value);
            }
        }

        public IViewModelProperty<Decibel> ModerateUpperBound => moderateUpperBoundProperty;

        public string ModerateUpperBoundValue
        {
            get
            {
                return Convert(moderateUpperBoundProperty.Value);
            }
            set
            {
                moderateUpperBoundProperty.Value = Convert(value);
            }
        }

        public IViewModelProperty<Decibel> ModeratelySevereUpperBound => moderatelySevereUpperBoundProperty;

        public string ModeratelySevereUpperBoundValue
        {
            get
            {
                return Convert(moderatelySevereUpperBoundProperty.Value);
            }
            set
            {
                moderatelySevereUpperBoundProperty.Value = Convert(value);
            }
        }

        public IViewModelProperty<Decibel> SevereUpperBound => severeUpperBoundProperty;

        public string SevereUpperBoundValue
        {
            get
            {
                return Convert(severeUpperBoundProperty.Value);
            }
            set
            {
                severeUpperBoundProperty.Value = Convert(value);
            }
        }

        public IViewModelProperty<Decibel> ProfoundUpperBound => profoundUpperBoundProperty;

        public string ProfoundUpperBoundValue
        {
            get
            {
                return Convert(profoundUpperBoundProperty.Value);
            }
            set
            {
                profoundUpperBoundProperty.Value = Convert(value);
            }
        }

        /// <summary>
        /// Turns a member-access lambda into the member's name through TypeUtil, so notification
        /// names stay checked at compile time.
        /// </summary>
        private static string GetPropertyName(Expression<Func<HearingLossOverlayConfigurationViewModel, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// Formats a bound for display: null stays null so the box is empty, Decibel.MaximumValue
        /// becomes the Maximum phrase, and any other value is formatted by Decibel.FormatUnadorned.
        /// </summary>
        private static string Convert(Decibel value)
        {
            if (value == null)
            {
                return null;
            }
            if (!Decibel.MaximumValue.Equals(value))
            {
                return Decibel.FormatUnadorned(value);
            }
            return MaximumPhrase;
        }

        /// <summary>
        /// Parses box text back into a bound. Empty text clears it, Maximum shortcuts give
        /// Decibel.MaximumValue, and anything else is passed to Decibel.Convert.
        /// </summary>
        private static Decibel Convert(string value)
        {
            ////
            // Allow for null/empty TextBox contents.
            ////
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }
            // && binds tighter than ||, so this matches either one character equal to the phrase's
            // first character ignoring case, or the full phrase matched exactly and
            // case-sensitively. A one-character entry that doesn't match falls through to
            // Decibel.Convert.
            if (value.Length == 1 && char.ToUpper(value[0]) == char.ToUpper(MaximumPhrase[0]) || MaximumPhrase.Equals(value))
            {
                return Decibel.MaximumValue;
            }
            return Decibel.Convert(value);
        }

        /// <summary>
        /// Builds a boundary for each degree whose holder has a value, in Normal-to-Profound order.
        /// When a substitute is given, it replaces any entry of the same category, so a constraint
        /// can test a candidate before it is stored. OK calls this with no substitute to build the
        /// set it saves.
        /// </summary>
        private List<IHearingLossBoundary> CreateHearingLossBoundaryList(IHearingLossBoundary substituteHearingLossBoundary = null)
        {
            var boundaries = new List<IHearingLossBoundary>();
            CollectionUtil.AddIfNotNull(boundaries, CreateBoundary(HearingLossDegree.Normal, normalUpperBoundProperty));
            CollectionUtil.AddIfNotNull(boundaries, CreateBoundary(HearingLossDegree.Slight, slightUpperBoundProperty));
            CollectionUtil.AddIfNotNull(boundaries, CreateBoundary(HearingLossDegree.Mild, mildUpperBoundProperty));
            CollectionUtil.AddIfNotNull(boundaries, CreateBoundary(HearingLossDegree.Moderate, moderateUpperBoundProperty));
            CollectionUtil.AddIfNotNull(boundaries, CreateBoundary(HearingLossDegree.ModeratelySevere, moderatelySevereUpperBoundProperty));
            CollectionUtil.AddIfNotNull(boundaries, CreateBoundary(HearingLossDegree.Severe, severeUpperBoundProperty));
            CollectionUtil.AddIfNotNull(boundaries, CreateBoundary(HearingLossDegree.Profound, profoundUpperBoundProperty));

            if (substituteHearingLossBoundary != null)
            {
                // The substitute is removed by category and then appended, so it ends up last
                // rather than in its degree's position. It is also added when its degree had no
                // value yet.
                boundaries.RemoveAll(x => x.Category == substituteHearingLossBoundary.Category);
                boundaries.Add(substituteHearingLossBoundary);
            }
            return boundaries;

            // Returns null for a missing holder or an empty value, so AddIfNotNull drops that
            // degree from the list.
            IHearingLossBoundary CreateBoundary(HearingLossDegree hearingLossDegree, IValueHolder<Decibel> valueHolder)
            {
                if (valueHolder == null)
                {
                    return null;
                }
                var decibel = valueHolder.Value;
                if (decibel != null)
                {
                    return new HearingLossBoundary(hearingLossDegree, decibel);
                }
                return null;
            }
        }

        private void CancelExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Only records the outcome; the configuration is not touched, so edits made in the
            // dialog are discarded.
            completionStatusProperty.Value = false;
        }

        private void OkExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The status is set first, then the current non-empty bounds replace the
            // configuration's boundaries as a whole; degrees left empty are absent from the saved
            // list.
            completionStatusProperty.Value = true;
            audiometryConfiguration.HearingLossBoundaries = CreateHearingLossBoundaryList();
        }

        /// <summary>
        /// Copies each default boundary into its degree's holder, from the highest Maximum down to
        /// the lowest. Each holder's constraint checks against the values the others hold at that
        /// moment, so this order decides which mixed states those checks see. Degrees with no
        /// default keep their current value.
        /// </summary>
        private void DefaultExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            foreach (var boundary in audiometryConfiguration.DefaultHearingLossBoundaries.OrderByDescending(x => x.Maximum))
            {
                SetValue(boundary.Category, boundary.Maximum);
            }
        }

        private void ClearExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // A parameter that is not a HearingLossDegree becomes null, and SetValue matches no
            // degree, so nothing changes.
            SetValue(e.Parameter as HearingLossDegree, null);
        }

        /// <summary>
        /// Sets the degree named by the command parameter to Decibel.MaximumValue; non-degree
        /// parameters change nothing.
        /// </summary>
        private void MaximumCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            SetValue(e.Parameter as HearingLossDegree, Decibel.MaximumValue);
        }

        /// <summary>
        /// Enables Maximum for a degree only when every more severe degree is empty or already at
        /// maximum. The command stays enabled for a missing or unknown parameter and for Profound,
        /// which has nothing above it.
        /// </summary>
        private void MaximumCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // ContinueRouting is set to false so the query is answered here and does not route on
            // to other elements.
            e.ContinueRouting = false;
            e.CanExecute = true;

            var hearingLossDegree = e.Parameter as HearingLossDegree;
            if (hearingLossDegree == null)
            {
                return;
            }
            // Example: for Moderate the index is 3, so the loop below checks ModeratelySevere,
            // Severe and Profound (indexes 4 to 6 of 7). If Severe holds 90 dB, CanExecute turns
            // false.
            var index = orderedBoundaries.FindIndex(x => x.Item1 == hearingLossDegree);
            if (index < 0)
            {
                return;
            }
            var count = orderedBoundaries.Count;
            if (index == count - 1)
            {
                return;
            }
            index++;
            // GetRange(index, count - index) takes every entry after the given degree up to the
            // end of the list.
            var decibels = orderedBoundaries.GetRange(index, count - index);
            foreach (var decibel in decibels)
            {
                var value = decibel.Item2.Value;
                if (value != null && !value.Equals(Decibel.MaximumValue))
                {
                    e.CanExecute = false;
                    break;
                }
            }
        }

        /// <summary>
        /// Writes a bound into the matching degree's holder and then raises change for that
        /// degree's string ...Value property, so bindings to the text view show the new value. A
        /// null or unmatched degree is ignored.
        /// </summary>
        private void SetValue(HearingLossDegree hearingLossDegree, Decibel value)
        {
            if (hearingLossDegree == HearingLossDegree.Normal)
            {
                normalUpperBoundProperty.Value = value;
                RaisePropertyChangedEvent(NormalUpperBoundValuePropertyName);
                return;
            }
            if (hearingLossDegree == HearingLossDegree.Slight)
            {
                slightUpperBoundProperty.Value = value;
                RaisePropertyChangedEvent(SlightUpperBoundValuePropertyName);
                return;
            }
            if (hearingLossDegree == HearingLossDegree.Mild)
            {
                mildUpperBoundProperty.Value = value;
                RaisePropertyChangedEvent(MildUpperBoundValuePropertyName);
                return;
            }
            if (hearingLossDegree == HearingLossDegree.Moderate)
            {
                moderateUpperBoundProperty.Value = value;
                RaisePropertyChangedEvent(ModerateUpperBoundValuePropertyName);
                return;
            }
            if (hearingLossDegree == HearingLossDegree.ModeratelySevere)
            {
                moderatelySevereUpperBoundProperty.Value = value;
                RaisePropertyChangedEvent(ModeratelySevereUpperBoundValuePropertyName);
                return;
            }
            if (hearingLossDegree == HearingLossDegree.Severe)
            {
                severeUpperBoundProperty.Value = value;
                RaisePropertyChangedEvent(SevereUpperBoundValuePropertyName);
                return;
            }
            if (hearingLossDegree == HearingLossDegree.Profound)
            {
                profoundUpperBoundProperty.Value = value;
                RaisePropertyChangedEvent(ProfoundUpperBoundValuePropertyName);
            }
        }

        /// <summary>
        /// Disposes the base class and the property factory, then empties the ordered list so it no
        /// longer references the holders.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            propertyFactory.Dispose();
            orderedBoundaries.Clear();
        }

        /// <summary>
        /// Checks a candidate bound for one degree by checking the whole boundary set as it would
        /// be once the candidate is stored.
        /// </summary>
        private class UpperBoundConstraint : IConstraint<Decibel>
        {
            private readonly HearingLossDegree hearingLossDegree;
            /// <summary>
            /// Holds the list builder passed to the constructor; the builder accepts an
            /// IHearingLossBoundary and returns a List, which fits this Func type through delegate
            /// variance.
            /// </summary>
            private readonly Func<HearingLossBoundary, IEnumerable<IHearingLossBoundary>> hearingLossBoundaryListCreator;

            public UpperBoundConstraint(Func<IHearingLossBoundary, List<IHearingLossBoundary>> hearingLossBoundaryListCreator, HearingLossDegree hearingLossDegree)
            {
                this.hearingLossBoundaryListCreator = hearingLossBoundaryListCreator;
                this.hearingLossDegree = hearingLossDegree;
            }

            /// <summary>
            /// Returns no violations for an empty value, so a cleared box is not checked. Otherwise
            /// the candidate takes this degree's place in a fresh list, and
            /// Suite.AudiometryConfiguration.VerifyHearingLossBoundaries judges it. For example, if
            /// Mild holds 40 and 45 is entered, the list checked holds Mild 45 instead of 40.
            /// </summary>
            public IEnumerable<Violation> Verify(Decibel value)
            {
                if (hearingLossDegree == null || value == null)
                {
                    return null;
                }
                return Suite.AudiometryConfiguration.VerifyHearingLossBoundaries(hearingLossBoundaryListCreator(new HearingLossBoundary(hearingLossDegree, value)));
            }
        }
    }
}
