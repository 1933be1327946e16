/*
 * Holds a nullable begin and end date for a query, reports each change through a callback, checks
 * the range and formats it for display.
 */
using System;

namespace PatrolClient.Utils
{
    public class DateQueryInfo : Microsoft.Practices.Prism.Mvvm.BindableBase
    {
        private DateTime? begin;
        private DateTime? end;

        /// <summary>
        /// The callback fires after every assignment, even when SetProperty sees no change.
        /// </summary>
        public DateTime? Begin { get => begin; set { SetProperty(ref begin, value); OnDateChange?.Invoke(); } }
        public DateTime? End { get => end; set { SetProperty(ref end, value); OnDateChange?.Invoke(); } }

        public Action OnDateChange { get; set; }

        /// <summary>
        /// The callback is assigned last, so setting the initial dates does not fire it.
        /// </summary>
        public DateQueryInfo(DateTime begin, DateTime end, Action onDateChange)
        {
            Begin = begin;
            End = end;
            OnDateChange = onDateChange;
        }


        /// <summary>
        /// Checks in order: a missing begin, then a missing end, then an end earlier than the
        /// begin. The first failure returns its localized message.
        /// </summary>
        public bool CanQuery(out string error)
        {
            if (!Begin.HasValue)
            {
                error = LanLoader.Load(LanKey.QueryDateErrorBegin);
                return false;
            }
            if (!End.HasValue)
            {
                error = LanLoader.Load(LanKey.QueryDateErrorEnd);
                return false;
            }

            // An end equal to the begin passes, so a zero-length range is allowed.
            if (End.ToNotNullable().Subtract(Begin.ToNotNullable()).TotalSeconds < 0)
            {
                error = LanLoader.Load(LanKey.QueryDateErrorDate);
                return false;
            }

            error = null;
            return true;
        }
        public string GetQueryTime()
        {
            // Only the dates are shown, in the current culture's short format, joined by the
            // localized 'to' text.
            return $"{Begin.ToNotNullable().ToShortDateString()} {LanLoader.Load(LanKey.QueryDateTo)} {End.ToNotNullable().ToShortDateString()}";
        }
    }
}
