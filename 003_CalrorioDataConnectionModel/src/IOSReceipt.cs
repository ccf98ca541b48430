/*
 * Single-field type that carries a receipt Payload as a string.
 */
namespace Calrorio.DataConnection.Model
{
	public class IOSReceipt
	{
		public string Payload;
	}
}
