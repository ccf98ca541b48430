/*
 * Holds a current time value kept as a string, not a DateTime.
 */
namespace Calrorio.DataConnection.Model
{
	public class TimeData
	{
		public string currentTime;
	}
}
