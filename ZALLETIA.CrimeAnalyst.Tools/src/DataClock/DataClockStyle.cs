/*
 * Data clock layout styles; ClassicClock and Circle alias Hour24 and HourRect.
 */
namespace ZALLETIA.CrimeAnalyst.Tools.DataClock
{
	public enum DataClockStyle
	{
		Hour24 = 0,
		HourRect = 1,
		Year = 2,
		ClassicClock = Hour24, Circle = HourRect
	}
}
