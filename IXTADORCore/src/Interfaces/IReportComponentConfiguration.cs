/*
 * Header and body text settings for a report component, with change notification. Each text
 * setting is paired with a flag that chooses whether defaults are used, and other flags control
 * whether the header and the labels are shown.
 */
using System;
using System.ComponentModel;

using ValbeLia.IxtadorCore.Configurations;

namespace ValbeLia.IxtadorCore.Interfaces
{
    public interface IReportComponentConfiguration : INotifyPropertyChanged, IDisposable
    {
        TextSettings HeaderTextSettings { get; set; }
        TextSettings TextSettings { get; set; }
        bool DisplayHeader { get; set; }
        String Header { get; set; }

        /// <summary>
        /// Two separate flags, one for the header text settings and one for the body text settings,
        /// so each can fall back to defaults independently.
        /// </summary>
        bool UseHeaderTextDefaults { get; set; }
        bool UseTextDefaults { get; set; }
        bool ShowLabels { get; set; }
    }
}
