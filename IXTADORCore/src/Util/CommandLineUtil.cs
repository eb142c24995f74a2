/*
 * Looks for a dash-prefixed option among the process's command-line arguments or a given list. The
 * match is a case-insensitive prefix, and one overload also extracts an '='-separated value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValbeLia.IxtadorCore.Util
{
    public class CommandLineUtil
    {
        private static readonly char[] OptionValueSeparators = {'='};

        public static bool FindOption(string optionMoniker, out string optionValue)
        {
            optionValue = null;
            if (string.IsNullOrEmpty(optionMoniker)) return false;

            List<string> cla = new List<string>(Environment.GetCommandLineArgs());
            // Because this is a prefix match, moniker "v" also matches "-verbose". Only the first
            // matching argument is used.
            string option = cla.Find(x => x.StartsWith("-" + optionMoniker, true, null));
            if (string.IsNullOrEmpty(option)) return false;

            // For "-out=a.txt" the value is "a.txt". For "-x" or "-x=a=b" the split does not give
            // two parts, so the value stays null but the option still counts as found.
            string[] array = option.Split(OptionValueSeparators);
            if (array.Length == 2)
                optionValue = array[1];

            return true;
        }

        public static bool FindOption(string optionMoniker)
        {
            List<string> cla = Environment.GetCommandLineArgs().ToList();
            return !string.IsNullOrEmpty(optionMoniker) && cla.Any(x => x.StartsWith("-" + optionMoniker, true, null));
        }

        public static bool FindOption(string optionMoniker, List<string> commandLineArgs)
        {
            return !string.IsNullOrEmpty(optionMoniker) && commandLineArgs.Any(x => x.StartsWith("-" + optionMoniker, true, null));
        }
    }
}
