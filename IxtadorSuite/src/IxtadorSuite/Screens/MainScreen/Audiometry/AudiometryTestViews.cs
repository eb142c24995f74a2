/*
 * Defines a closed set of audiometry views. Each view pairs a moniker and localized display text
 * from the resources with the SpeechAudiometry test type it belongs to. All nine instances are
 * built in the static constructor, which then makes LowFrequency the default. Several views share
 * one test type; for example, SpeechTables and SpeechAudiogram both map to Speech. So a test type
 * alone does not pick out a single view.
 */
namespace ValbeLia.IxtadorSuite.Screens.MainScreen.Audiometry {
  using ValbeLia.GaldaLin.Domain.Model;
  using ValbeLia.IxtadorCore.Framework;

  using SpeechAudiometry = ValbeLia.GaldaLin.Domain.Model.TestType;

  public class AudiometryTestViews : Enumeration<AudiometryTestViews> {
    public static readonly AudiometryTestViews LowFrequency;
    public static readonly AudiometryTestViews HighFrequency;
    public static readonly AudiometryTestViews FullFrequency;
    public static readonly AudiometryTestViews SpeechTables;
    public static readonly AudiometryTestViews SpeechAudiogram;
    public static readonly AudiometryTestViews FineResolution;
    public static readonly AudiometryTestViews Audiogram;
    public static readonly AudiometryTestViews AudiometryScreening;
    public static readonly AudiometryTestViews Ambient;

    /// <summary>
    /// Every instance is created before DefaultValue is assigned, so the default points at an
    /// already built LowFrequency.
    /// </summary>
    static AudiometryTestViews() {
      LowFrequency = new AudiometryTestViews(
      "LowFrequency",
        Properties.Resources.LowFrequency,
        SpeechAudiometry.PureToneLowFrequency);
      HighFrequency = new AudiometryTestViews(
        "HighFrequency",
        Properties.Resources.HighFrequency,
        SpeechAudiometry.PureToneHighFrequency);
      // FullFrequency maps to PureToneHighFrequency, the same test type as HighFrequency.
      FullFrequency = new AudiometryTestViews(
        "FullFrequency",
        Properties.Resources.FullFrequency,
        SpeechAudiometry.PureToneHighFrequency);
      SpeechTables = new AudiometryTestViews(
        "SpeechTables",
        Properties.Resources.SpeechTables,
        SpeechAudiometry.Speech);
      SpeechAudiogram = new AudiometryTestViews(
        "SpeechAudiogram",
        Properties.Resources.SpeechAudiogram,
        SpeechAudiometry.Speech);
      FineResolution = new AudiometryTestViews(
        "FineResolution",
        Properties.Resources.FineResolutionPhrase,
        SpeechAudiometry.PureToneLowFrequency);
      Audiogram = new AudiometryTestViews(
        "Audiogram",
        Properties.Resources.AudiogramPhrase,
        SpeechAudiometry.PureToneLowFrequency);
      // The moniker here is "Screening", which differs from the field name AudiometryScreening.
      AudiometryScreening = new AudiometryTestViews(
        "Screening",
        Properties.Resources.Screening,
        SpeechAudiometry.AutomatedAudiometry);
      Ambient = new AudiometryTestViews(
        "Ambient",
        Properties.Resources.NoiseMonitoringPhrase,
        SpeechAudiometry.AutomatedAudiometry);

      DefaultValue = LowFrequency;
    }

    /// <summary>
    /// The constructor is private, so the static fields above are the only instances. The moniker
    /// and display text go to the Enumeration base, and only the test type is kept in this class.
    /// </summary>
    private AudiometryTestViews(string moniker, string linguaFranca, SpeechAudiometry typeOfTest)
      : base(moniker, linguaFranca) {
      this.TestType = typeOfTest;
    }

    /// <summary>
    /// This is set once in the constructor and never changes. It maps a chosen view back to its
    /// test type; for example, Ambient gives AutomatedAudiometry.
    /// </summary>
    public SpeechAudiometry TestType { get; }
  }
}
