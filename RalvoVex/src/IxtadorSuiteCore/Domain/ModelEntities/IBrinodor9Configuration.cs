using System;
using System.Collections.Generic;
using System.ComponentModel;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorSuiteCore.Domain.ModelEntities
{
    /// <summary>
    /// Settings for the Norrinix link: the selected serial number, the serial numbers on offer and the
    /// port name.
    /// </summary>
    public interface IBrinodor9Configuration : INotifyPropertyChanged, ISerializable, IDisposable
    {
        ShortText SerialNumber { get; set; }

        IEnumerable<ShortText> SerialNumbers { get; }

        string Brinodor9PortName { get; set; }

        void Save();
    }
}
