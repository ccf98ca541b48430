/*
 * Base record tying a user id to a product id.
 */
namespace Calrorio.DataConnection.Model
{
	public class SubscriptionData : DatabaseItem
	{
		public string userId;
		public string productId;
	}
}
