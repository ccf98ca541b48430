/*
 * Adult user record whose copy and merge always build a new Adult. A merge with an Adult change
 * goes to the typed overload, and any other change falls back to User's merge, which returns a
 * plain User.
 */
namespace Calrorio.DataConnection.Model
{
	public class Adult : User
	{
		public bool? privacyPolicyAccepted;
		public bool? newsLetter;

		public override User Copy()
		{
            return MergeValues((Adult)null);
        }

        public override User MergeValues(User change)
		{
			if (change is Adult adult)
			{
				return MergeValues(adult);
			}
			return base.MergeValues(change);
		}

		/// <summary>
		/// Only id, username, name and avatar take change's non-null values; type, subscription and
		/// both flags always come from this object.
		/// </summary>
		public Adult MergeValues(Adult change)
		{
			var adult = new Adult
			{
				id = change?.id ?? id,
				username = change?.username ?? username,
				name = change?.name ?? name,
				avatar = change?.avatar ?? avatar,
				// Adult specific
				type = type,
				subscription = subscription,
				newsLetter = newsLetter,
				privacyPolicyAccepted = privacyPolicyAccepted
			};

			return adult;
		}
	}
}
