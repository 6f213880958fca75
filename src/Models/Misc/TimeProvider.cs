/*
 * Exposes the machine's local current time through an implementable clock interface.
 */
namespace Velretra.NorvoVo.Model.Misc 
{
	public class TimeProvider : ITimeProvider
	{
		public System.DateTime Now()
		{
			// Local time, not UTC; affected by time-zone and daylight-saving changes.
			return System.DateTime.Now;
		}
	}

	public interface ITimeProvider
	{
		System.DateTime Now();
	}
}
