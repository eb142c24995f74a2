/*
 * Declares a callback signature that takes one ITestBattery argument and returns nothing.
 */
using ValbeLia.IxtadorCore.Domain.Model;

namespace ValbeLia.Instruments.Audiometers.Model
{
	public delegate void AudiometerTestBatteryChangeHandler(ITestBattery audiometerSession);
}
