/*
 * Turns the build and revision numbers of a version into a date and time, counting build days plus
 * revision two-second steps from a fixed base.
 */
using System;
using System.Reflection;

namespace ValbeLia.IxtadorCore.Util
{
    public static class BuildDate
    {
        public static DateTime GetAssemblyBuildDate()
        {
            var version = Assembly.GetEntryAssembly().GetName().Version;
            // 864000000000 ticks is one day and 20000000 ticks is two seconds, so build 1 and
            // revision 30 give one day and one minute after the base.
            return new DateTime(2000, 1, 1).Add(new TimeSpan(864000000000L*version.Build + 20000000L*version.Revision));
        }

        public static DateTime GetDateFromVersion(Version version)
        {
            return new DateTime(2000, 1, 1).Add(new TimeSpan(864000000000L * version.Build + 10000000L * version.Revision * 2));
        }
    }
}
