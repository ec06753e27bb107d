/*
 * Computes the next UTC publish moment for a time of day in a given time zone, defaulting to 20:00
 * Central Standard Time.
 */
namespace QuareVex.Shared.Helpers
{
    public class ReleaseTimePublishHelper
    {
        public static string PublishTimezoneDefault = "Central Standard Time";
        public static TimeSpan PublishTimeDefault = TimeSpan.FromHours(20);
        public static DateTime GetPublishTimeUtc(TimeSpan? publishTime, string? publishTimezone)
        {
            var time = publishTime ?? PublishTimeDefault;
            var timezone = publishTimezone ?? PublishTimezoneDefault;
            var currentTime = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, TimeZoneInfo.FindSystemTimeZoneById(timezone));
            var utcPublishTime = TimeZoneInfo.ConvertTimeToUtc(currentTime.Date + time, TimeZoneInfo.FindSystemTimeZoneById(timezone));
            // A slot that has already passed moves to the next day: at 21:00 local time on
            // Tuesday, the result is Wednesday 20:00.
            if (utcPublishTime < DateTime.UtcNow)
                utcPublishTime = utcPublishTime.AddDays(1);

            // Ensure this is not on a weekend
            var utcPublishTimeCst = TimeZoneInfo.ConvertTimeFromUtc(utcPublishTime,
               TimeZoneInfo.FindSystemTimeZoneById("Central Standard Time"));
            // Friday (5) moves ahead 2 days and Saturday (6) moves ahead 1 day, so both land on
            // Sunday Central time.
            if (utcPublishTimeCst.DayOfWeek == DayOfWeek.Saturday ||
                utcPublishTimeCst.DayOfWeek == DayOfWeek.Friday)
                utcPublishTime = utcPublishTime.AddDays(7 - (double)utcPublishTimeCst.DayOfWeek);
            return utcPublishTime;
        }
    }
}
