/*
 * Records which weeks have been fetched, per calendar id, as integer keys equal to year * 100 +
 * DayOfYear / 7. TryCacheAbsoluteWeeks keeps all weeks under the key -1, and it checks weeks and
 * marks them as fetched in the same step.
 */
using Bravinex.Communicator.Common.Tools;
using System.Collections.Generic;
using System.Linq;

namespace Bravinex.Communicator.Infrastructure.Service {
    public class CalendarsWeekCacheIds {
        public void Clear() {
            cachedDicts.Clear();
        }

        public bool IsCached(int calendarId, System.DateTime week) {
            var dict = GetWeekCache(calendarId);
            var absoluteWeek = GetAbsoluteWeekId(week);
            return dict.Contains(absoluteWeek);
        }

        /// <summary>
        /// Check and mark in one step: returns true only when the week was new, and it is then
        /// marked as cached.
        /// </summary>
        public bool TryCache(int calendarId, System.DateTime week) {
            var dict = GetWeekCache(calendarId);
            var absoluteWeek = GetAbsoluteWeekId(week);
            if (dict.Contains(absoluteWeek))
                return false;
            else {
                dict.Add(absoluteWeek);
                return true;
            }
        }

        /// <summary>
        /// Returns true if at least one week was newly marked, and every new week in the range is
        /// marked. A range of one enumerated week or fewer marks nothing and returns false.
        /// </summary>
        public bool TryCacheAbsoluteWeeks(DateTimeRange range) {
            var dates = range.EnumerateWeeks().ToList();
            dates = dates.Take(dates.Count - 1).ToList(); // Exclude the last date, because its a exclusive upper bound and we want to exclude it
            bool modified = false;
            foreach (var week in dates) {
                if (TryCache(-1, week)) {
                    modified = true;
                }
            }
            return modified;
        }

        private int GetAbsoluteWeekId(System.DateTime week) {
            // Integer division groups the days: DayOfYear 1 to 6 gives 0 and 7 to 13 gives 1, so
            // DayOfYear 15 in year Y gives Y * 100 + 2.
            var weekNumber = week.DayOfYear / 7;
            return week.Year * 100 + weekNumber;
        }
        /// <summary>
        /// Creates the set for a calendar id the first time that id is used.
        /// </summary>
        private HashSet<int> GetWeekCache(int calendarId) {
            if (!cachedDicts.TryGetValue(calendarId, out var set)) {
                set = new HashSet<int>();
                cachedDicts[calendarId] = set;
            }
            return set;
        }

        Dictionary<int, HashSet<int>> cachedDicts = new Dictionary<int, HashSet<int>>();
    }
}
