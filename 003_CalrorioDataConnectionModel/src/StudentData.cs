/*
 * Database item holding a school name and a class name.
 */
namespace Calrorio.DataConnection.Model
{

	public class StudentData : DatabaseItem
	{
		public string school;
		public string className;
	}
}
