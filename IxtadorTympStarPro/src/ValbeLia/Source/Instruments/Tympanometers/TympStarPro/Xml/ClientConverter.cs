/*
 * Copies a tympanometry client record from one XML schema class set to another, building a fresh
 * target object graph on each call: One_Zero to One_One, One_One to One_Two_One, and One_One or
 * One_Two_One to Two_Zero. Because these signatures line up, one record can be chained through
 * several of them. Each public method copies the personal fields and session fields, maps enums
 * member by member, and sets a fixed module name. It hands test settings, test data and screener
 * data to the Convert… helpers, which pick an overload from the argument's type. All methods are
 * static and share no state, so callers need no set-up or call order.
 */
using System;
using One_Zero = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Zero;
using One_One = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One;
using One_Two_One = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One;
using Two_Zero = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero;

namespace ValbeLia.Source.Instruments.Tympanometers.TympStarPro.Xml
{
    public partial class ClientConverter
    {
        /// <summary>
        /// Builds the whole One_One client in one object initializer, so every nested source object
        /// it reads must be non-null. That means Session, Session.Module and Session.DeviceInfo; a
        /// null one throws NullReferenceException before anything is returned. TestDataSettings may
        /// be null, because its converter returns null in that case.
        /// </summary>
        public static One_One.Client ConvertToOneOne(One_Zero.Client clientOneZero)
        {
            // Gender maps by value through object.Equals, unlike the later converters, which
            // switch and throw. Female maps to Female and Male to Male. Any other source value,
            // such as an out-of-range cast integer, becomes Unknown instead of failing. The Report
            // is trimmed if present, so "  Normal \n" becomes "Normal" and null stays null.
            // ModuleName is always set to TympStarPro whatever the source module says.
            return new One_One.Client
            {
                DateOfBirth = clientOneZero.DateOfBirth,
                FirstName = clientOneZero.FirstName,
                LastName = clientOneZero.LastName,
                Gender = object.Equals(clientOneZero.Gender, One_Zero.Gender.Female)
                    ? One_One.Gender.Female
                    : object.Equals(clientOneZero.Gender, One_Zero.Gender.Male)
                        ? One_One.Gender.Male
                        : One_One.Gender.Unknown,
                Guid = clientOneZero.Guid,
                Id = clientOneZero.Id,
                Session = new One_One.Session
                {
                    Created = clientOneZero.Session.Created,
                    Examiner = clientOneZero.Session.Examiner,
                    Guid = clientOneZero.Session.Guid,
                    ProbeSerialNumber = clientOneZero.Session.ProbeSerialNumber,
                    Reliability = clientOneZero.Session.Reliability,
                    Report = clientOneZero.Session.Report?.Trim(),
                    Module = new One_One.Module
                    {
                        ModuleName = One_One.ModuleModuleName.TympStarPro,
                        ModuleVersion = clientOneZero.Session.Module.ModuleVersion
                    },
                    DeviceInfo = new One_One.DeviceInfo
                    {
                        DeviceName = clientOneZero.Session.DeviceInfo.DeviceName,
                        LastCalDate = clientOneZero.Session.DeviceInfo.LastCalDate,
                        LicenseNumber = clientOneZero.Session.DeviceInfo.LicenseNumber,
                        Serial = clientOneZero.Session.DeviceInfo.Serial
                    },
                    TestDataSettings = ConvertTestDataSettings(clientOneZero.Session.TestDataSettings),
                    TestDataSet = ConvertTestDataSet(clientOneZero.Session.TestDataSet),
                    ScreenerTestDataSet =
                        ConvertScreenerData(clientOneZero.Session.ScreenerTestDataSet)

                }
            };
        }

        /// <summary>
        /// Converts a One_One client to One_Two_One in steps. It copies the plain fields, switches
        /// over each enum, builds the reflex settings, and then assigns the converted settings,
        /// test data and screener data. The source must have non-null Session, DeviceInfo,
        /// TestDataSettings, TympanometryDataSettings and ReflexDataSettings, because each one is
        /// dereferenced directly.
        /// </summary>
        public static One_Two_One.Client ConvertToOneTwoOne(One_One.Client clientOneOne)
        {
            // Copies only the identity and personal fields here; Gender and Session are filled in
            // below.
            var clientOneTwoOne = new One_Two_One.Client
            {
                DateOfBirth = clientOneOne.DateOfBirth,
                FirstName = clientOneOne.FirstName,
                LastName = clientOneOne.LastName,
                Guid = clientOneOne.Guid,
                Id = clientOneOne.Id
            };

            // Maps each named gender one to one. An undefined value, for example
            // (One_One.Gender)5, reaches the default case and throws ArgumentOutOfRangeException,
            // so bad input fails instead of becoming Unknown.
            switch (clientOneOne.Gender)
            {
                case One_One.Gender.Male:
                    clientOneTwoOne.Gender = One_Two_One.Gender.Male;
                    break;
                case One_One.Gender.Female:
                    clientOneTwoOne.Gender = One_Two_One.Gender.Female;
                    break;
                case One_One.Gender.Unknown:
                    clientOneTwoOne.Gender = One_Two_One.Gender.Unknown;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // The Report is trimmed with a null guard. Module is read through ?. here, so a
            // missing source Module gives a null ModuleVersion rather than an exception.
            // TestDataSettings starts with an empty TympanometryDataSettings so that the gradient
            // switch below has an object to write into.
            clientOneTwoOne.Session = new One_Two_One.Session
            {
                Created = clientOneOne.Session.Created,
                Examiner = clientOneOne.Session.Examiner,
                Guid = clientOneOne.Session.Guid,
                ProbeSerialNumber = clientOneOne.Session.ProbeSerialNumber,
                Reliability = clientOneOne.Session.Reliability,
                Report = clientOneOne.Session.Report?.Trim(),
                Module = new One_Two_One.Module
                {
                    ModuleName = One_Two_One.ModuleModuleName.TympStarPro,
                    ModuleVersion = clientOneOne.Session.Module?.ModuleVersion
                },
                DeviceInfo = new One_Two_One.DeviceInfo
                {
                    DeviceName = clientOneOne.Session.DeviceInfo.DeviceName,
                    LastCalDate = clientOneOne.Session.DeviceInfo.LastCalDate,
                    LicenseNumber = clientOneOne.Session.DeviceInfo.LicenseNumber,
                    Serial = clientOneOne.Session.DeviceInfo.Serial
                },
                TestDataSettings = new One_Two_One.TestDataSettings
                {
                    TympanometryDataSettings = new One_Two_One.TympanometryDataSettings()
                }
            };

            // Reads the source gradient, which throws NullReferenceException if the source
            // TestDataSettings or its TympanometryDataSettings is null. Off, Ratio and TympWidth
            // map by name; any other value throws ArgumentOutOfRangeException.
            switch (clientOneOne.Session.TestDataSettings.TympanometryDataSettings.Gradient)
            {
                case One_One.Gradient.Off:
                    clientOneTwoOne.Session.TestDataSettings.TympanometryDataSettings.Gradient = One_Two_One.Gradient.Off;
                    break;
                case One_One.Gradient.Ratio:
                    clientOneTwoOne.Session.TestDataSettings.TympanometryDataSettings.Gradient = One_Two_One.Gradient.Ratio;
                    break;
                case One_One.Gradient.TympWidth:
                    clientOneTwoOne.Session.TestDataSettings.TympanometryDataSettings.Gradient = One_Two_One.Gradient.TympWidth;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Creates ReflexDataSettings and copies ClickRate unchanged; the switch below sets
            // Admittance.
            clientOneTwoOne.Session.TestDataSettings.ReflexDataSettings = new One_Two_One.ReflexDataSettings
            {
                ClickRate = clientOneOne.Session.TestDataSettings.ReflexDataSettings.ClickRate
            };

            // The four admittance values Y, B, G and BG map by name. Any other value throws
            // ArgumentOutOfRangeException, so an unexpected source value stops the conversion
            // before the helper calls below run.
            switch (clientOneOne.Session.TestDataSettings.ReflexDataSettings.Admittance)
            {
                case One_One.Admittance.Y:
                    clientOneTwoOne.Session.TestDataSettings.ReflexDataSettings.Admittance = One_Two_One.Admittance.Y;
                    break;
                case One_One.Admittance.B:
                    clientOneTwoOne.Session.TestDataSettings.ReflexDataSettings.Admittance = One_Two_One.Admittance.B;
                    break;
                case One_One.Admittance.G:
                    clientOneTwoOne.Session.TestDataSettings.ReflexDataSettings.Admittance = One_Two_One.Admittance.G;
                    break;
                case One_One.Admittance.BG:
                    clientOneTwoOne.Session.TestDataSettings.ReflexDataSettings.Admittance = One_Two_One.Admittance.BG;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // The scaling collections go through the One_One-to-One_Two_One overloads of
            // ConvertAdmittanceScalings and ConvertTimeScalings, chosen by the source argument's
            // type.
            clientOneTwoOne.Session.TestDataSettings.ReflexDataSettings.AdmittanceScalings = ConvertAdmittanceScalings(clientOneOne.Session.TestDataSettings.ReflexDataSettings.AdmittanceScalings);
            clientOneTwoOne.Session.TestDataSettings.ReflexDataSettings.TimeScalings = ConvertTimeScalings(clientOneOne.Session.TestDataSettings.ReflexDataSettings.TimeScalings);

            // Sets TestDataSettings to the result of the ConvertTestDataSettings overload for
            // One_One input. That overload returns null for null input; otherwise it builds
            // tympanometry, reflex and reflex-decay settings from the source.
            clientOneTwoOne.Session.TestDataSettings = ConvertTestDataSettings(clientOneOne.Session.TestDataSettings);
            // Test data and screener data are handed to the overloads that match their One_One
            // source types. The method then returns the finished object graph.
            clientOneTwoOne.Session.TestDataSet = ConvertTestDataSet(clientOneOne.Session.TestDataSet);
            clientOneTwoOne.Session.ScreenerTestDataSet =
                ConvertScreenerData(clientOneOne.Session.ScreenerTestDataSet);

            return clientOneTwoOne;
        }

        /// <summary>
        /// Converts a One_One client to Two_Zero with the same step order as the
        /// One_One-to-One_Two_One method, but with the TwoZero-suffixed helpers. Unlike that
        /// method, it reads Session.Module without a null guard, so a null Module throws
        /// NullReferenceException.
        /// </summary>
        public static Two_Zero.Client ConvertToTwoZero(One_One.Client clientOneOne)
        {
            var clientTwoZero = new Two_Zero.Client
            {
                DateOfBirth = clientOneOne.DateOfBirth,
                FirstName = clientOneOne.FirstName,
                LastName = clientOneOne.LastName,
                Guid = clientOneOne.Guid,
                Id = clientOneOne.Id
            };

            // Maps Male, Female and Unknown by name. Any undefined gender value throws
            // ArgumentOutOfRangeException.
            switch (clientOneOne.Gender)
            {
                case One_One.Gender.Male:
                    clientTwoZero.Gender = Two_Zero.Gender.Male;
                    break;
                case One_One.Gender.Female:
                    clientTwoZero.Gender = Two_Zero.Gender.Female;
                    break;
                case One_One.Gender.Unknown:
                    clientTwoZero.Gender = Two_Zero.Gender.Unknown;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Builds the Session with a trimmed Report and ModuleName fixed to TympStarPro. It
            // also pre-creates an empty TympanometryDataSettings, which the gradient switch writes
            // into.
            clientTwoZero.Session = new Two_Zero.Session
            {
                Created = clientOneOne.Session.Created,
                Examiner = clientOneOne.Session.Examiner,
                Guid = clientOneOne.Session.Guid,
                ProbeSerialNumber = clientOneOne.Session.ProbeSerialNumber,
                Reliability = clientOneOne.Session.Reliability,
                Report = clientOneOne.Session.Report?.Trim(),
                Module = new Two_Zero.Module
                {
                    ModuleName = Two_Zero.ModuleModuleName.TympStarPro,
                    ModuleVersion = clientOneOne.Session.Module.ModuleVersion
                },
                DeviceInfo = new Two_Zero.DeviceInfo
                {
                    DeviceName = clientOneOne.Session.DeviceInfo.DeviceName,
                    LastCalDate = clientOneOne.Session.DeviceInfo.LastCalDate,
                    LicenseNumber = clientOneOne.Session.DeviceInfo.LicenseNumber,
                    Serial = clientOneOne.Session.DeviceInfo.Serial
                },
                TestDataSettings = new Two_Zero.TestDataSettings
                {
                    TympanometryDataSettings = new Two_Zero.TympanometryDataSettings()
                }
            };

            // Needs non-null source TestDataSettings and TympanometryDataSettings. Each known
            // gradient maps by name; any other value throws ArgumentOutOfRangeException.
            switch (clientOneOne.Session.TestDataSettings.TympanometryDataSettings.Gradient)
            {
                case One_One.Gradient.Off:
                    clientTwoZero.Session.TestDataSettings.TympanometryDataSettings.Gradient = Two_Zero.Gradient.Off;
                    break;
                case One_One.Gradient.Ratio:
                    clientTwoZero.Session.TestDataSettings.TympanometryDataSettings.Gradient = Two_Zero.Gradient.Ratio;
                    break;
                case One_One.Gradient.TympWidth:
                    clientTwoZero.Session.TestDataSettings.TympanometryDataSettings.Gradient = Two_Zero.Gradient.TympWidth;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // ClickRate is copied as is; Admittance comes from the switch that follows.
            clientTwoZero.Session.TestDataSettings.ReflexDataSettings = new Two_Zero.ReflexDataSettings
            {
                ClickRate = clientOneOne.Session.TestDataSettings.ReflexDataSettings.ClickRate
            };

            // Y, B, G and BG map one to one; any other admittance value throws
            // ArgumentOutOfRangeException.
            switch (clientOneOne.Session.TestDataSettings.ReflexDataSettings.Admittance)
            {
                case One_One.Admittance.Y:
                    clientTwoZero.Session.TestDataSettings.ReflexDataSettings.Admittance = Two_Zero.Admittance.Y;
                    break;
                case One_One.Admittance.B:
                    clientTwoZero.Session.TestDataSettings.ReflexDataSettings.Admittance = Two_Zero.Admittance.B;
                    break;
                case One_One.Admittance.G:
                    clientTwoZero.Session.TestDataSettings.ReflexDataSettings.Admittance = Two_Zero.Admittance.G;
                    break;
                case One_One.Admittance.BG:
                    clientTwoZero.Session.TestDataSettings.ReflexDataSettings.Admittance = Two_Zero.Admittance.BG;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Uses the TwoZero-suffixed scaling converters, which produce Two_Zero types.
            clientTwoZero.Session.TestDataSettings.ReflexDataSettings.AdmittanceScalings = ConvertAdmittanceScalingsTwoZero(clientOneOne.Session.TestDataSettings.ReflexDataSettings.AdmittanceScalings);
            clientTwoZero.Session.TestDataSettings.ReflexDataSettings.TimeScalings = ConvertTimeScalingsTwoZero(clientOneOne.Session.TestDataSettings.ReflexDataSettings.TimeScalings);

            // Sets TestDataSettings from ConvertTestDataSettingsTwoZero. For One_One input that
            // helper returns null when the source is null and otherwise builds all three settings
            // groups with the TwoZero-suffixed converters.
            clientTwoZero.Session.TestDataSettings = ConvertTestDataSettingsTwoZero(clientOneOne.Session.TestDataSettings);
            // Test data and screener data go through the TwoZero-suffixed converters before the
            // client is returned.
            clientTwoZero.Session.TestDataSet = ConvertTestDataSetTwoZero(clientOneOne.Session.TestDataSet);
            clientTwoZero.Session.ScreenerTestDataSet =
                ConvertScreenerDataTwoZero(clientOneOne.Session.ScreenerTestDataSet);

            return clientTwoZero;
        }

        /// <summary>
        /// This overload is picked when the argument is a One_One_Two_One… rather, a One_Two_One
        /// client; it follows the same step order as the One_One-to-Two_Zero overload, but switches
        /// over One_Two_One enums. Session, Module, DeviceInfo, TestDataSettings,
        /// TympanometryDataSettings and ReflexDataSettings must all be non-null, because each is
        /// dereferenced directly.
        /// </summary>
        public static Two_Zero.Client ConvertToTwoZero(One_Two_One.Client clientOneTwoOne)
        {
            var clientTwoZero = new Two_Zero.Client
            {
                DateOfBirth = clientOneTwoOne.DateOfBirth,
                FirstName = clientOneTwoOne.FirstName,
                LastName = clientOneTwoOne.LastName,
                Guid = clientOneTwoOne.Guid,
                Id = clientOneTwoOne.Id
            };

            // Named genders map one to one; an undefined One_Two_One gender throws
            // ArgumentOutOfRangeException.
            switch (clientOneTwoOne.Gender)
            {
                case One_Two_One.Gender.Male:
                    clientTwoZero.Gender = Two_Zero.Gender.Male;
                    break;
                case One_Two_One.Gender.Female:
                    clientTwoZero.Gender = Two_Zero.Gender.Female;
                    break;
                case One_Two_One.Gender.Unknown:
                    clientTwoZero.Gender = Two_Zero.Gender.Unknown;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Copies the session fields and trims the Report if present. ModuleVersion is read
            // without a null guard, and ModuleName is always TympStarPro.
            clientTwoZero.Session = new Two_Zero.Session
            {
                Created =  clientOneTwoOne.Session.Created,
                Examiner = clientOneTwoOne.Session.Examiner,
                Guid = clientOneTwoOne.Session.Guid,
                ProbeSerialNumber = clientOneTwoOne.Session.ProbeSerialNumber,
                Reliability = clientOneTwoOne.Session.Reliability,
                Report = clientOneTwoOne.Session.Report?.Trim(),
                Module = new Two_Zero.Module
                {
                    ModuleName = Two_Zero.ModuleModuleName.TympStarPro,
                    ModuleVersion = clientOneTwoOne.Session.Module.ModuleVersion
                },
                DeviceInfo = new Two_Zero.DeviceInfo
                {
                    DeviceName = clientOneTwoOne.Session.DeviceInfo.DeviceName,
                    LastCalDate = clientOneTwoOne.Session.DeviceInfo.LastCalDate,
                    LicenseNumber = clientOneTwoOne.Session.DeviceInfo.LicenseNumber,
                    Serial = clientOneTwoOne.Session.DeviceInfo.Serial
                },
                TestDataSettings = new Two_Zero.TestDataSettings
                {
                    TympanometryDataSettings = new Two_Zero.TympanometryDataSettings()
                }
            };

            // Off, Ratio and TympWidth map by name; anything else throws
            // ArgumentOutOfRangeException.
            switch (clientOneTwoOne.Session.TestDataSettings.TympanometryDataSettings.Gradient)
            {
                case One_Two_One.Gradient.Off:
                    clientTwoZero.Session.TestDataSettings.TympanometryDataSettings.Gradient = Two_Zero.Gradient.Off;
                    break;
                case One_Two_One.Gradient.Ratio:
                    clientTwoZero.Session.TestDataSettings.TympanometryDataSettings.Gradient = Two_Zero.Gradient.Ratio;
                    break;
                case One_Two_One.Gradient.TympWidth:
                    clientTwoZero.Session.TestDataSettings.TympanometryDataSettings.Gradient = Two_Zero.Gradient.TympWidth;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            clientTwoZero.Session.TestDataSettings.ReflexDataSettings = new Two_Zero.ReflexDataSettings
            {
                ClickRate = clientOneTwoOne.Session.TestDataSettings.ReflexDataSettings.ClickRate
            };

            // The four admittance members map by name; an unknown value throws
            // ArgumentOutOfRangeException before any helper runs.
            switch (clientOneTwoOne.Session.TestDataSettings.ReflexDataSettings.Admittance)
            {
                case One_Two_One.Admittance.Y:
                    clientTwoZero.Session.TestDataSettings.ReflexDataSettings.Admittance = Two_Zero.Admittance.Y;
                    break;
                case One_Two_One.Admittance.B:
                    clientTwoZero.Session.TestDataSettings.ReflexDataSettings.Admittance = Two_Zero.Admittance.B;
                    break;
                case One_Two_One.Admittance.G:
                    clientTwoZero.Session.TestDataSettings.ReflexDataSettings.Admittance = Two_Zero.Admittance.G;
                    break;
                case One_Two_One.Admittance.BG:
                    clientTwoZero.Session.TestDataSettings.ReflexDataSettings.Admittance = Two_Zero.Admittance.BG;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Passes the One_Two_One scaling collections to the TwoZero-suffixed converters, which
            // pick an overload from the argument's type.
            clientTwoZero.Session.TestDataSettings.ReflexDataSettings.AdmittanceScalings = ConvertAdmittanceScalingsTwoZero(clientOneTwoOne.Session.TestDataSettings.ReflexDataSettings.AdmittanceScalings);
            clientTwoZero.Session.TestDataSettings.ReflexDataSettings.TimeScalings = ConvertTimeScalingsTwoZero(clientOneTwoOne.Session.TestDataSettings.ReflexDataSettings.TimeScalings);

            // Passes the One_Two_One settings, test data and screener data to the TwoZero-suffixed
            // converters, which pick an overload from the argument's type, and then the method
            // returns the client.
            clientTwoZero.Session.TestDataSettings = ConvertTestDataSettingsTwoZero(clientOneTwoOne.Session.TestDataSettings);
            clientTwoZero.Session.TestDataSet = ConvertTestDataSetTwoZero(clientOneTwoOne.Session.TestDataSet);
            clientTwoZero.Session.ScreenerTestDataSet =
                ConvertScreenerDataTwoZero(clientOneTwoOne.Session.ScreenerTestDataSet);

            return clientTwoZero;
        }

        /// <summary>
        /// Converts One_Zero settings to One_One in a single initializer. Tympanometry, reflex and
        /// reflex-decay settings are each rebuilt, with enums and scalings going through the
        /// matching One_Zero overloads.
        /// </summary>
        private static One_One.TestDataSettings ConvertTestDataSettings(One_Zero.TestDataSettings testDataSettingsOneZero)
        {
            // A missing settings block gives null rather than an empty object, which lets
            // ConvertToOneOne pass Session.TestDataSettings without checking it.
            if (testDataSettingsOneZero == null)
                return null;

            // Past the null check, TympanometryDataSettings, ReflexDataSettings and
            // ReflexDecayDataSettings must each be non-null, or NullReferenceException is thrown.
            // ClickRate is copied for both reflex groups. Admittance, Gradient and the two scaling
            // collections are converted per group, so reflex and reflex-decay keep separate
            // values.
            return new One_One.TestDataSettings
            {
                TympanometryDataSettings = new One_One.TympanometryDataSettings
                {
                    Gradient = ConvertGradient(testDataSettingsOneZero.TympanometryDataSettings.Gradient)
                },
                ReflexDataSettings = new One_One.ReflexDataSettings
                {
                    ClickRate = testDataSettingsOneZero.ReflexDataSettings.ClickRate,
                    Admittance = ConvertAdmittance(testDataSettingsOneZero.ReflexDataSettings.Admittance),
                    AdmittanceScalings = ConvertAdmittanceScalings(testDataSettingsOneZero.ReflexDataSettings.AdmittanceScalings),
                    TimeScalings = ConvertTimeScalings(testDataSettingsOneZero.ReflexDataSettings.TimeScalings)
                },
                ReflexDecayDataSettings = new One_One.ReflexDecayDataSettings
                {
                    Admittance = ConvertAdmittance(testDataSettingsOneZero.ReflexDecayDataSettings.Admittance),
                    AdmittanceScalings = ConvertAdmittanceScalings(testDataSettingsOneZero.ReflexDecayDataSettings.AdmittanceScalings),
                    ClickRate = testDataSettingsOneZero.ReflexDecayDataSettings.ClickRate,
                    TimeScalings = ConvertTimeScalings(testDataSettingsOneZero.ReflexDecayDataSettings.TimeScalings)
                }
            };
        }

        /// <summary>
        /// Converts One_One settings to One_Two_One with the same shape as the One_Zero overload;
        /// the compiler picks it for One_One.TestDataSettings arguments.
        /// </summary>
        private static One_Two_One.TestDataSettings ConvertTestDataSettings(One_One.TestDataSettings testDataSettingsOneOne)
        {
            // Returns null for a null source, so a caller passing an absent settings block gets an
            // absent one back.
            if (testDataSettingsOneOne == null)
                return null;

            // Each nested source group must be non-null. Gradient and Admittance go through the
            // One_One enum overloads, and the scaling lists through the One_One scaling overloads.
            return new One_Two_One.TestDataSettings
            {
                TympanometryDataSettings = new One_Two_One.TympanometryDataSettings
                {
                    Gradient = ConvertGradient(testDataSettingsOneOne.TympanometryDataSettings.Gradient)
                },
                ReflexDataSettings = new One_Two_One.ReflexDataSettings
                {
                    ClickRate = testDataSettingsOneOne.ReflexDataSettings.ClickRate,
                    Admittance = ConvertAdmittance(testDataSettingsOneOne.ReflexDataSettings.Admittance),
                    AdmittanceScalings = ConvertAdmittanceScalings(testDataSettingsOneOne.ReflexDataSettings.AdmittanceScalings),
                    TimeScalings = ConvertTimeScalings(testDataSettingsOneOne.ReflexDataSettings.TimeScalings)
                },
                ReflexDecayDataSettings = new One_Two_One.ReflexDecayDataSettings
                {
                    Admittance = ConvertAdmittance(testDataSettingsOneOne.ReflexDecayDataSettings.Admittance),
                    AdmittanceScalings = ConvertAdmittanceScalings(testDataSettingsOneOne.ReflexDecayDataSettings.AdmittanceScalings),
                    ClickRate = testDataSettingsOneOne.ReflexDecayDataSettings.ClickRate,
                    TimeScalings = ConvertTimeScalings(testDataSettingsOneOne.ReflexDecayDataSettings.TimeScalings)
                }
            };
        }

        /// <summary>
        /// Converts One_One settings to Two_Zero. It is named with a TwoZero suffix rather than
        /// overloading ConvertTestDataSettings, because an overload differing only in return type
        /// is not allowed alongside the One_One-to-One_Two_One version.
        /// </summary>
        private static Two_Zero.TestDataSettings ConvertTestDataSettingsTwoZero(One_One.TestDataSettings testDataSettingsOneOne)
        {
            // A null source yields null, matching the other settings converters.
            if (testDataSettingsOneOne == null)
                return null;

            // Builds the tympanometry, reflex and reflex-decay groups, each of which must be
            // non-null in the source. Enums and scalings go through the TwoZero-suffixed helpers,
            // and ClickRate is copied unchanged for both reflex groups.
            return new Two_Zero.TestDataSettings
            {
                TympanometryDataSettings = new Two_Zero.TympanometryDataSettings
                {
                    Gradient = ConvertGradientTwoZero(testDataSettingsOneOne.TympanometryDataSettings.Gradient)
                },
                ReflexDataSettings = new Two_Zero.ReflexDataSettings
                {
                    ClickRate = testDataSettingsOneOne.ReflexDataSettings.ClickRate,
                    Admittance = ConvertAdmittanceTwoZero(testDataSettingsOneOne.ReflexDataSettings.Admittance),
                    AdmittanceScalings = ConvertAdmittanceScalingsTwoZero(testDataSettingsOneOne.ReflexDataSettings.AdmittanceScalings),
                    TimeScalings = ConvertTimeScalingsTwoZero(testDataSettingsOneOne.ReflexDataSettings.TimeScalings)
                },
                ReflexDecayDataSettings = new Two_Zero.ReflexDecayDataSettings
                {
                    Admittance = ConvertAdmittanceTwoZero(testDataSettingsOneOne.ReflexDecayDataSettings.Admittance),
                    AdmittanceScalings = ConvertAdmittanceScalingsTwoZero(testDataSettingsOneOne.ReflexDecayDataSettings.AdmittanceScalings),
                    ClickRate = testDataSettingsOneOne.ReflexDecayDataSettings.ClickRate,
                    TimeScalings = ConvertTimeScalingsTwoZero(testDataSettingsOneOne.ReflexDecayDataSettings.TimeScalings)
                }
            };
        }
    }
}
