/*
 * Child user record whose merge keeps child-specific data and whose Clean can keep the username. A
 * merge with a Child change goes to the typed overload, and any other change falls to User's
 * merge, which returns a plain User.
 */
using System;
using UnityEngine;

namespace Calrorio.DataConnection.Model
{
	public class Child : User
	{
		public bool? isFirstLogin;
		public string[] interestedTopics;
		public StudentData[] studentDatas;
		public string[] badges;
		public bool? weeklyReport;
		public int? age;
		public int? birthyear;
		public UserStatistic statistics;
		public DateTime? schoolSubscriptionExpirationTime;
		public bool? hasSchoolSubscription;
		public int? ability;
		public int? uncertaintity;
		public DateTime? lexileTestDate;

		public override User Copy()
		{
            return MergeValues((Child)null);
        }

        public override User MergeValues(User change)
		{
			if (change is Child child)
			{
				return MergeValues(child);
			}
			return base.MergeValues(change);
		}

		/// <summary>
		/// Profile fields, age data, topics, badges, weeklyReport and the ability values take
		/// change's non-null values. type, statistics, the school subscription fields, studentDatas
		/// and subscription always come from this object.
		/// </summary>
		public Child MergeValues(Child change)
		{
			var child = new Child
			{
				id = change?.id ?? id,
				username = change?.username ?? username,
				name = change?.name ?? name,
				avatar = change?.avatar ?? avatar,

				type = type,
				age = change?.age ?? age,
				birthyear = change?.birthyear ?? birthyear,
				isFirstLogin = change?.isFirstLogin ?? isFirstLogin,
				interestedTopics = change?.interestedTopics ?? interestedTopics,
				badges = change?.badges ?? badges,
				weeklyReport = change?.weeklyReport ?? weeklyReport,
				statistics = statistics,
				hasSchoolSubscription = hasSchoolSubscription,
				schoolSubscriptionExpirationTime = schoolSubscriptionExpirationTime,
				studentDatas = studentDatas,
				subscription = subscription,
				ability = change?.ability ?? ability,
				uncertaintity = change?.uncertaintity ?? uncertaintity,
				lexileTestDate = change?.lexileTestDate ?? lexileTestDate
			};
			return child;
		}

		/// <summary>
		/// Clears username unless usernameChanged is true: Clean() sets it to null, Clean(true)
		/// leaves it, and no other field is touched.
		/// </summary>
		public override void Clean(bool usernameChanged = false)
		{
			if (!usernameChanged)
			{
				username = null;
			}
		}
	}
}
