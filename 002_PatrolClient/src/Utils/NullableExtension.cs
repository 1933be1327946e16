using System;

namespace PatrolClient.Utils
{
    public static class NullableExtension
    {
        /// <summary>
        /// The date, or DateTime.MinValue when it is null.
        /// </summary>
        public static DateTime ToNotNullable(this DateTime? date)
        {
            return date ?? default(DateTime);
        }
    }
}
