/*
 * Tests how a package decides whether a device may install it. Each CanInstallTypeVersionReq names
 * an InstallType and a list of comparisons against a version string, or, for Install, against the
 * device's install history. The fake devices report fixed version strings, and ImpDevice adds an
 * impedance DSP version. EvaluateRequirementsAllTrue needs every comparison of every requirement
 * to hold, while EvaluateRequirementsAnyTrue needs one comparison per requirement. Update settings
 * offer the oldest package whose requirements the device meets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PackageInstall;
using Xunit;

namespace DraveLor.Tests
{
    public class RequirementsTests
    {
        private class Device : IIxtadorUpdaterDevice
        {
            public string OsVersion { get; set; } = "5";
            public string McuVersion { get; set; } = "3";
            public string EbootVersion { get; set; } = "2";
            public string DspAudVersion { get; set; } = "1.4";
            public string SoftwareVersion { get; set; } = "2.1.0";
            /// <summary>
            /// ImpDevice inherits this false value too; its impedance DSP version is reached only
            /// through IIxtadorUpdaterImpDevice.
            /// </summary>
            public bool IsImpDevice => false;
        }

        private class ImpDevice : Device, IIxtadorUpdaterImpDevice
        {
            public string DspImpVersion { get; set; } = "1.2";
        }

        /// <summary>
        /// Builds one requirement whose comparisons keep the order of the tuples given.
        /// </summary>
        private static CanInstallTypeVersionReq Req(InstallType type, params (ComparisonType, string)[] compares)
        {
            return new CanInstallTypeVersionReq
            {
                Type = type,
                Compare = compares.Select(c => new CompareType { Type = c.Item1, Value = c.Item2 }).ToList()
            };
        }

        private static IxtadorPkgInstalls Installs(params IxtadorPkgInstallsInstall[] installs)
        {
            return new IxtadorPkgInstalls { Install = installs.ToList() };
        }

        /// <summary>
        /// All requirements go into a single InstallPackageType, and the timestamp is what orders
        /// packages in TheOldestPackageThatTheDeviceNeedsIsOffered.
        /// </summary>
        private static PackageInstall.DraveLor Package(string id, DateTime timeStamp, params CanInstallTypeVersionReq[] reqs)
        {
            var package = new PackageInstall.DraveLor { Id = id, TimeStamp = timeStamp };
            package.Packages.Add(new InstallPackageType { CanInstall = reqs.ToList() });
            return package;
        }

        [Fact]
        public void AllTrueNeedsEveryComparisonOfEveryRequirement()
        {
            var package = new PackageInstall.DraveLor();
            var device = new ImpDevice();

            // Traced: OS "5" is ≥5 and <7; Firmware reads the software version "2.1.0", which is
            // >2.0.9 and ≠2.2; ImpDsp "1.2" equals "1.2".
            Assert.True(package.EvaluateRequirementsAllTrue(device, new List<CanInstallTypeVersionReq>
            {
                Req(InstallType.Os, (ComparisonType.GreaterThanEqual, "5"), (ComparisonType.LessThan, "7")),
                Req(InstallType.Firmware, (ComparisonType.GreaterThan, "2.0.9"), (ComparisonType.NotEqual, "2.2")),
                Req(InstallType.ImpDsp, (ComparisonType.Equal, "1.2"))
            }, null));
            // The OS requirement holds, but Mcu "3" is not greater than "3", so the whole check
            // fails.
            Assert.False(package.EvaluateRequirementsAllTrue(device, new List<CanInstallTypeVersionReq>
            {
                Req(InstallType.Os, (ComparisonType.GreaterThanEqual, "5")),
                Req(InstallType.Mcu, (ComparisonType.GreaterThan, "3"))
            }, null));
            // A device without an impedance DSP never meets an impedance DSP requirement.
            Assert.False(package.EvaluateRequirementsAllTrue(new Device(), new List<CanInstallTypeVersionReq>
            {
                Req(InstallType.ImpDsp, (ComparisonType.GreaterThanEqual, "0.1"))
            }, null));
            // A version that is no number fails the check rather than throwing.
            Assert.False(package.EvaluateRequirementsAllTrue(new Device { EbootVersion = "beta" }, new List<CanInstallTypeVersionReq>
            {
                Req(InstallType.Eboot, (ComparisonType.NotEqual, "1"))
            }, null));
        }

        [Fact]
        public void AnyTrueNeedsOneMatchingComparisonPerRequirement()
        {
            var package = new PackageInstall.DraveLor();
            var device = new Device();

            // OS "5" matches only its second comparison and AudDsp "1.4" only its ≥1.4 comparison,
            // and one match per requirement is enough.
            Assert.True(package.EvaluateRequirementsAnyTrue(device, new List<CanInstallTypeVersionReq>
            {
                Req(InstallType.Os, (ComparisonType.Equal, "4"), (ComparisonType.Equal, "5")),
                Req(InstallType.AudDsp, (ComparisonType.LessThan, "1.0"), (ComparisonType.GreaterThanEqual, "1.4"))
            }));
            // Firmware "2.1.0" is neither equal to 1.0 nor above 2.1.0, so one requirement with no
            // match fails the whole check even though OS matches.
            Assert.False(package.EvaluateRequirementsAnyTrue(device, new List<CanInstallTypeVersionReq>
            {
                Req(InstallType.Os, (ComparisonType.Equal, "5")),
                Req(InstallType.Firmware, (ComparisonType.Equal, "1.0"), (ComparisonType.GreaterThan, "2.1.0"))
            }));
        }

        [Fact]
        public void InstallRequirementsLookAtTheDevicesPackageHistory()
        {
            var package = new PackageInstall.DraveLor();
            var device = new Device();
            var done = new IxtadorPkgInstallsInstall { Value = "LANGPACK", InstallDate = new DateTime(2020, 1, 2) };
            var failed = new IxtadorPkgInstallsInstall { Value = "Fonts", Retry = 2 };
            var has = new List<CanInstallTypeVersionReq> { Req(InstallType.Install, (ComparisonType.Has, "langpack")) };
            var hasNot = new List<CanInstallTypeVersionReq> { Req(InstallType.Install, (ComparisonType.HasNot, "fonts")) };

            // Has matches regardless of case: "langpack" finds the installed "LANGPACK".
            Assert.True(package.EvaluateRequirementsAllTrue(device, has, Installs(done)));
            // With no history, Has has nothing to find.
            Assert.False(package.EvaluateRequirementsAllTrue(device, has, null));
            // An install that failed and is to be retried counts as not installed.
            Assert.True(package.EvaluateRequirementsAllTrue(device, hasNot, Installs(done, failed)));
            // An entry with an install date counts as installed, again regardless of case, so
            // HasNot fails.
            Assert.False(package.EvaluateRequirementsAllTrue(device, hasNot, Installs(new IxtadorPkgInstallsInstall { Value = "FONTS", InstallDate = DateTime.Today })));
            // Every condition of one requirement must hold, not just one of them.
            var hasAndHasNot = new List<CanInstallTypeVersionReq> { Req(InstallType.Install, (ComparisonType.Has, "langpack"), (ComparisonType.HasNot, "fonts")) };
            Assert.False(package.EvaluateRequirementsAllTrue(device, hasAndHasNot, Installs(done, new IxtadorPkgInstallsInstall { Value = "Fonts", InstallDate = DateTime.Today })));
        }

        [Fact]
        public void TheOldestPackageThatTheDeviceNeedsIsOffered()
        {
            var settings = new IxtadorUpdateSettings();
            // The list is not in date order: "newer" comes first.
            settings.IxtadorUpdates.Add(Package("newer", new DateTime(2021, 5, 1), Req(InstallType.Firmware, (ComparisonType.LessThan, "2.2"))));
            settings.IxtadorUpdates.Add(Package("older", new DateTime(2020, 5, 1), Req(InstallType.Firmware, (ComparisonType.LessThan, "2.2"))));
            // Software version "2.1.0" is not below 2.1, so the oldest package is not needed.
            settings.IxtadorUpdates.Add(Package("oldest", new DateTime(2019, 5, 1), Req(InstallType.Firmware, (ComparisonType.LessThan, "2.1"))));

            Assert.True(settings.IxtadorUpdates[0].HasPackageToInstall(new Device(), null));
            // Both remaining packages need "2.1.0" below 2.2, and the one with the earlier
            // timestamp, "older", wins despite being listed second.
            Assert.Equal("older", settings.AvailableInstallPackage(new Device(), null).Id);
            // At "2.2" no package's requirement holds, so nothing is offered.
            Assert.Null(settings.AvailableInstallPackage(new Device { SoftwareVersion = "2.2" }, null));
        }
    }
}
