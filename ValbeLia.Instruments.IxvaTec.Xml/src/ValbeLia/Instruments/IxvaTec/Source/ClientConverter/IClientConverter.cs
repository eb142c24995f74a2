using System.Xml.Linq;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.ModelEntities;

namespace ValbeLia.Instruments.IxvaTec.Source.ClientConverter
{
    /// <summary>
    /// Turns a device's exported client XML into the suite's audiometry test battery.
    /// </summary>
    public interface IClientConverter
    {
        TestBattery<Audiometry> Convert(XElement xmlClient);
    }
}
