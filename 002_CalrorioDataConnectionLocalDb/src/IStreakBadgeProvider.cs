/*
 * Declares a single source for the collection of streak badges.
 */
using System.Collections.Generic;

namespace Calrorio.DataConnection.LocalDb
{
    public interface IStreakBadgeProvider
    {
        IEnumerable<Model.Badge> GetStreakBadges();
    }
}
