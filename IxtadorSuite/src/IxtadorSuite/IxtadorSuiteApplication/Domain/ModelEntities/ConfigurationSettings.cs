/*
 * Holds four integer values, last top, left, height and width, behind IConfigurationSettings, with
 * no logic of its own.
 */
using System.Windows;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;

namespace ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities
{
    public class ConfigurationSettings: IConfigurationSettings
    {
        public int LastTop { get; set; }

        public int LastLeft { get; set; }

        public int LastHeight { get; set; }

        public int LastWidth { get; set; }
    }
}
