using System;
using System.IO;

namespace TestSupport
{
    /// <summary>
    /// Test helper shared by the test projects (linked into each that needs it): the Spirit I writer
    /// converts times to "Mountain Standard Time", a Windows time-zone id; where the host knows only
    /// tz database names, the zone is given under that id from America/Denver.
    /// </summary>
    public static class MountainTimeZone
    {
        public static void Provide()
        {
            try
            {
                TimeZoneInfo.FindSystemTimeZoneById("Mountain Standard Time");
            }
            catch (TimeZoneNotFoundException)
            {
                var zones = Path.Combine(Path.GetTempPath(), "evnovik-tests-zoneinfo");
                Directory.CreateDirectory(zones);
                File.Copy("/usr/share/zoneinfo/America/Denver", Path.Combine(zones, "Mountain Standard Time"), true);
                Environment.SetEnvironmentVariable("TZDIR", zones);
            }
        }
    }
}
