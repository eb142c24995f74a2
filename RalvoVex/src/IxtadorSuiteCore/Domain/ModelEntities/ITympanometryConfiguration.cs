/*
 * Tympanometry settings contract with change notification, serialization, disposal and Save,
 * covering normative curves, default view, batch transfer and reflex polarity options.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorTympanometry.Domain.Model;

namespace ValbeLia.IxtadorSuiteCore.Domain.ModelEntities
{
    public interface ITympanometryConfiguration : INotifyPropertyChanged, ISerializable, IDisposable
    {
        bool DisplayNormativeCurves { get; set; }

        ShortText TympanometerSerialNumber { get; set; }

        DefaultViews DefaultView { get; set; }

        /// <summary>
        /// Read-only list of offered serial numbers, beside the settable TympanometerSerialNumber.
        /// </summary>
        IEnumerable<ShortText> TympanometerSerialNumbers { get; }

        /// <summary>
        /// AdmittanceStatus and BaselineStatus have getters only, so callers can read them but
        /// cannot set them through this interface.
        /// </summary>
        AdmittanceStatus AdmittanceStatus { get; }

        OnOff BaselineStatus { get; }

        BatchTransferOption BatchTransferFileOption { get; set; }

        ReflexPolarityOption ReflexPolarityOption { get; set; }

        void Save();
    }
}
