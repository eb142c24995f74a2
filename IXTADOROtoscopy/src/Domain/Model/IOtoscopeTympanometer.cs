using System;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorOtoscopy.Domain.ModelEntities;

namespace ValbeLia.IxtadorOtoscopy.Domain.Model
{
    /// <summary>
    /// A combined otoscope and tympanometer. TOtoscopy is covariant (out), like the tympanometer's
    /// test type, so a device of a derived otoscopy test can be used where one of Otoscopy is
    /// expected.
    /// </summary>
    public interface IOtoscopeTympanometer<out TOtoscopy> : IDevice
        where TOtoscopy : Otoscopy
    {
        event Action<object, EventArgs> IoActivityEvent;
        event Action<int, EventArgs> InstrumentErrorMessage;

        ITestBattery OtoscopeTestBattery { get; }
    }
}
