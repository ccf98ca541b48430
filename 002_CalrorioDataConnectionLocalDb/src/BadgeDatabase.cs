/*
 * Serves badges from the local table, hiding badges linked to no books from both GetAll overloads
 * and offering streak badges sorted by streak.
 */
using System.Collections.Generic;
using Calrorio.DataConnection.API;
using Calrorio.DataConnection.Model;
using Endpoint = Calrorio.DataConnection.API;
using System.Linq;

namespace Calrorio.DataConnection.LocalDb
{
    public class BadgeDatabase : DatabaseTable<Badge>, IBadgeProvider, IStreakBadgeProvider
    {
        public BadgeDatabase(Endpoint::Endpoint<Badge> endpoint, string name = "Table") :
            base(endpoint, name)
        {

        }

        /// <summary>
        /// Keeps only badges whose bookIds array is non-null and has at least one entry.
        /// </summary>
        public override Badge[] GetAll(Translations.Lang language)
        {
            // filter out badges without book ids
            return base.GetAll(language)
                .Where(badge =>
                {
                    return badge.bookIds != null && badge.bookIds.Length != 0;
                })
                .ToArray();
        }

        public override Badge[] GetAll()
        {
            // filter out badges without book ids
            return base.GetAll()
                 .Where(badge =>
                 {
                     return badge.bookIds != null && badge.bookIds.Length != 0;
                 })
                 .ToArray();
        }
        /// <summary>
        /// Calls base.GetAll rather than this class's override, so streak badges without book ids
        /// are still returned, ordered from the smallest streak value up; the result is a deferred
        /// query.
        /// </summary>
        public IEnumerable<Badge> GetStreakBadges()
        {
            return base.GetAll()
                .Where(badge => badge.streak.HasValue)
                .OrderBy(badge => badge.streak);
        }
    }
}
