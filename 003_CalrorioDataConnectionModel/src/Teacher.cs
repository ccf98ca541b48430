/*
 * Teacher user built on Adult, adding school fields, whose copy and merge return a Teacher when
 * the change is a Teacher.
 */
using System;

namespace Calrorio.DataConnection.Model
{
	public class Teacher : Adult
	{
		public string schoolName;
		public DateTime? schoolSubscriptionExpirationTime;
		public bool? trialStarted;
		public bool? hasSchoolSubscription;

		public override User Copy()
		{
            return MergeValues((Teacher)null);
        }

        /// <summary>
        /// A change that is an Adult but not a Teacher falls through to Adult's merge and yields a
        /// plain Adult, not a Teacher.
        /// </summary>
        public override User MergeValues(User change)
		{
			if (change is Teacher teacher)
			{
				return MergeValues(teacher);
			}
			return base.MergeValues(change);
		}


		/// <summary>
		/// Only id, username, name and avatar take change's non-null values; all Adult and school
		/// fields come from this object.
		/// </summary>
		public Teacher MergeValues(Teacher change)
		{
			var teacher = new Teacher
			{
				id = change?.id ?? id,
				username = change?.username ?? username,
				name = change?.name ?? name,
				avatar = change?.avatar ?? avatar,
				// Adult specific
				type = type,
				hasSchoolSubscription = hasSchoolSubscription,
				privacyPolicyAccepted = privacyPolicyAccepted,
				newsLetter = newsLetter,
				subscription = subscription,

				//Teacher specific
				schoolSubscriptionExpirationTime = schoolSubscriptionExpirationTime,
				schoolName = schoolName,
				trialStarted = trialStarted
			};

			return teacher;
		}
	}
}
