/*
 * SubscriptionData extended with a purchase token and an order id.
 */
namespace Calrorio.DataConnection.Model
{
	public class SubscriptionDataAndroid : SubscriptionData
	{
		public string purchaseToken;
		public string orderId;
	}
}
