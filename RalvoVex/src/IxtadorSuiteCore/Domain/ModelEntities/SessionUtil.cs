namespace ValbeLia.IxtadorSuiteCore.Domain.ModelEntities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Ixtador.Audiogram.Helpers;
    using Ixtador.Audiogram.Models;
    using GaldaLin.Domain;
    using GaldaLin.Domain.Model;
    using GaldaLin.Domain.ModelEntities;
    using IxtadorCore.Domain.Model;
    using IxtadorCore.Domain.ModelEntities;
    using IxtadorSuiteCore.Domain.Audiometry;
    using IxtadorTympanometry.Domain.ModelEntities;
    using NLog;
    using ShelbyConfigData;
    using EvnoVik;
    using EvnoVik.Queries;
    using Audiometry = GaldaLin.Domain.ModelEntities.Audiometry;

    public static class SessionUtil
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        // ReSharper disable once MemberCanBePrivate.Global
        // ReSharper disable once UnusedMember.Global
        public static List<MaskingTableValue> GetMaskingData(this ISession<Test> session, Ear ear, AudiogramFormat audiogramFormat)
        {
            // Create the lists that will be used to create the UI masking tables based on the format
            var sortedFrequencies = FrequencyUtil.SortedLowFrequencies.ToList();
            // Any format other than HighFrequency or FullFrequency uses the low-frequency list.
            if (Equals(audiogramFormat, AudiogramFormat.HighFrequency))
            {
                sortedFrequencies = FrequencyUtil.SortedHighFrequencies.ToList();
            }
            else if (Equals(audiogramFormat, AudiogramFormat.FullFrequency))
            {
                sortedFrequencies = FrequencyUtil.SortedFullFrequencies.ToList();
            }

            // Create the base collection of MaskingTableValue objects
            var maskingTableValueList = new List<MaskingTableValue>();
            // One row per frequency of the chosen format is always produced, with empty masking
            // values. Early returns below therefore still give a complete, empty table.
            foreach (var freq in sortedFrequencies)
            {
                var freqInt = (int)freq;
                var displayFreqInt = freqInt;
                if (Equals(audiogramFormat, AudiogramFormat.FullFrequency))
                {
                    // The row keeps the logical frequency but shows the mapped gridline value.
                    // Every full-frequency value must be a key in this lookup, or the indexer
                    // throws.
                    displayFreqInt = AudiogramFullChartXValues.LogicalToDisplayGridLines[freqInt];
                }
                
                maskingTableValueList.Add(
                    new MaskingTableValue(freqInt, 
                                          displayFreqInt, 
                                          null, 
                                          null));
            }

            // If there is no current session, just return at this point, nothing more we can do
            var puretoneTest = (session?.SpiritIIAudData?.DeviceAudSession
                                        ?.AudData
                                        ?.PureToneData?.PureToneTest)
                               ?.FirstOrDefault(x => x.TestType == AudTestType.HL);
            // No pure-tone test in the device data means there is nothing to fill.
            if (puretoneTest == null)
            {
                return maskingTableValueList;
            }

            // If there is no audiogramData, nothing we can do, so just return the list that we already populated
            if (session?.FindTest<SoundAudiometry>() == null)
            {
                // A pure-tone test alone is not enough; the session must also hold a
                // SoundAudiometry test.
                return maskingTableValueList;
            }

            // Create a list of AudTonePointRecords that we need based on the ear
            List<AudTonePointRecord> maskingPoints = puretoneTest.GetDisplayedMaskedPoints(sortedFrequencies.First(), sortedFrequencies.Last())
                                                                 .GetPointsForSide(ear.ToShelbyEarSide());

            // Create a list that will be used for masking output table
            var outputMaskingPoints = new List<AudTonePointRecord>();
            // The points come only from the given ear and lie between the first and last frequency
            // of the format. AC masking points are added before BC points.
            if (maskingPoints != null && maskingPoints.Any())
            {
                outputMaskingPoints.AddRange(maskingPoints.GetOneSideMaskedPointsForACMaskingTable());
                outputMaskingPoints.AddRange(maskingPoints.GetOneSideMaskedPointsForBCMaskingTable());
            }

            // Clean up any null points, probably not necessary, but just in case
            outputMaskingPoints = outputMaskingPoints?.Where(i => i != null).ToList();

            // Calls a method which will determine what should be displayed in the output masking table based on format, ear, trans and bone
            MaskingTableHelper.PopulateData(maskingTableValueList, outputMaskingPoints, null);

            return maskingTableValueList;
        }

        /// <summary>
        /// Every session gets the four info objects. Only a IXTADOR-61 audiometer adds the speech,
        /// Stenger and QuickSIN audiometries. Each is stamped with that device's serial number,
        /// description and type.
        /// </summary>
        public static SuiteSession CreateSession(IAudiometer audiometer)
        {
            // One timestamp is shared by the session and its audiometries, so their creation dates
            // match exactly.
            var creationDate = DateTime.Now;
            var session = new SuiteSession
            {
                CreationDate = creationDate
            };

            session.Add(new TympanometrySessionInfo());
            session.Add(new AudiometrySessionInfo());
            session.Add(new GeneralSessionInfo());
            session.Add(new ClinicalSessionInfo());

            if (audiometer != null && Equals(audiometer.AudiometerType, AudiometerType.Beldevia))
            {
                var audiometryList =
                    new List<Audiometry>
                    {
                        AudiometryUtil.Initialize(audiometer, new Speech()),
                        AudiometryUtil.Initialize(audiometer, new StengerTest()),
                        AudiometryUtil.Initialize(audiometer, new QuickSinTest())
                    };

                var deviceSerialNo = audiometer.SerialNumber;
                var description = audiometer.Description;
                var audiometerType = audiometer.AudiometerType;
                foreach (var audiometry in audiometryList)
                {
                    audiometry.InstrumentSerialNumber = deviceSerialNo;
                    audiometry.InstrumentDescription = description; 
                    audiometry.CreationDate = creationDate;
                    audiometry.OriginatingAudiometer = audiometerType;
                }
                session.Add(audiometryList);
            }

            Logger.Info("New Session created");
            // Must come after all additions, so a new session does not start out flagged as
            // changed.
            session.ResetIsChanged();
            return session;
        }
    }
}
