using ValbeLia.IxtadorCore.Domain.Model;

namespace TympStarClassic.Instruments.Tympanometers.Model
{
	/// <summary>
	/// Raised with the test battery that changed.
	/// </summary>
	public delegate void AudiometerTestBatteryChangeHandler(ITestBattery audiometerSession);
}
