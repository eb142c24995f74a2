using System.Collections.Generic;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Repositories;
using System;
using System.ComponentModel;

namespace ValbeLia.IxtadorSuiteCore.Domain.ModelEntities
{
	/// <summary>
	/// All the audionetics stuff that is encompassed in the configuration object.
	/// </summary>
	public interface IAudiometryConfiguration : IAudiometryConfigurationBase, INotifyPropertyChanged, ISerializable, IDisposable
	{
		/// <summary>
		/// Gets or sets the bone conductor that is connected to the computer.
		/// </summary>
		BoneVibrator BoneConductor { get; set; }

		/// <summary>
		/// Property that contains the connected audiometer's serial number
		/// </summary>
		ShortText AudiometerSerialNumber { get; set; }

		/// <summary>
		/// Property that holds the default audiometry view.
		/// </summary>
		DefaultViews DefaultView { get; set; }

		/// <summary>
		/// Property that determines whether or not the masked display is being shown (i.e. graying out masked thresholds)
		/// </summary>
		MaskedDisplayOptions MaskedDisplay { get; set; }

		/// <summary>
		/// Property that contains the "List" of audiometer serial numbers
		/// </summary>
		IEnumerable<ShortText> AudiometerSerialNumbers { get; }

		/// <summary>
		/// Property that represents whether or not to show the Speech Banana overlay
		/// </summary>
		bool ShowSpeechBananaOverlay { get; set; }

		/// <summary>
		/// Property that represents whether or not to show the Hearing Loss overlay
		/// </summary>
		bool ShowHearingLossOverlay { get; set; }

		/// <summary>
		/// Property that represents whether or not to show the Phonemes overlay
		/// </summary>
		bool ShowPhonemesOverlay { get; set; }

		/// <summary>
		/// Property that represents whether or not to show the Images overlay
		/// </summary>
		bool ShowImagesOverlay { get; set; }

		/// <summary>
		/// Property that contains a collection of Air Conduction Pure Tone Average frequencies
		/// </summary>
		IEnumerable<Hertz> AirConductionPureToneAverageFrequencies { get; set; }

		/// <summary>
		/// Property that contains a collection of Bone Conduction Pure Tone Average frequencies
		/// </summary>
		IEnumerable<Hertz> BoneConductionPureToneAverageFrequencies { get; set; }

		/// <summary>
		/// Method that saves the audiometry configuration
		/// </summary>
		void Save();
	}
}
