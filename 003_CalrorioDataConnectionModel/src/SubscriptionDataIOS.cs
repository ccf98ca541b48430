/*
 * SubscriptionData extended with a transaction id and a receipt string.
 */
namespace Calrorio.DataConnection.Model
{
	public class SubscriptionDataIOS : SubscriptionData
	{
		public string transactionId;
		public string receipt;
	}
}
