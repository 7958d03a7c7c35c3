/*
 * Formats event dates for display in the current viewer's time zone and language. The range
 * overload collapses a same-day range into one date when no time is shown, and otherwise joins two
 * single-date results with " - ". The single-date overload shifts the date by the viewer's time
 * zone offset, then picks a short or full date format from resources. It falls back to the site's
 * DateFormat when that resource is empty, and appends the default time format when requested.
 */
using System;
using System.Text;
using DalroNia.Common;


namespace DalroNia.Event
{
    public class EventDateFormatter
    {
        /// <summary>
        /// 格式化时间段
        /// </summary>
        public static string FormatDate(DateTime startTime, DateTime endTime, bool showTime)
        {
            // The same-day test compares the unconverted server dates, so it runs before any time
            // zone shift; for example, 9:00 and 18:00 on one day without time give a single date.
            if (!showTime && DateTime.Compare(startTime.Date, endTime.Date) == 0) return FormatDate(startTime, false);

            return FormatDate(startTime, showTime) + " - " + FormatDate(endTime, showTime);
        }

        /// <summary>
        /// 将服务器时间转换为用户时区的时间
        /// </summary>
        private static DateTime GetUserDate(DateTime date, User user)
        {
            // The offset is the viewer's zone minus the server's zone, e.g. user Timezone 0 and
            // ServerTimezone 8 gives AddHours(-8); anonymous viewers use the site zone instead.
            if (user == null)
                return date.AddHours(SiteSettingsManager.GetSiteSettings().SiteTimezone - SiteSettingsManager.GetSiteSettings().ServerTimezone);
            else
                return date.AddHours(user.Timezone - SiteSettingsManager.GetSiteSettings().ServerTimezone);
        }
        public static string FormatDate(DateTime date, bool showTime)
        {
            // DateTime.MinValue is treated as "no date" and returns the resource text instead of a
            // formatted date.
            if (date == DateTime.MinValue) return ResourceManager.GetString("Common_NumberWhenZero", Globals.GetCurrentUserLanguage());
            User user = Globals.GetCurrentUser();
            date = GetUserDate(date, user);//转换为用户时区
            string dateFormat = ResourceManager.GetString("Common_EventDateFormat", Globals.GetCurrentUserLanguage(), ApplicationIDs.Instance().Event());
            // Dates outside the server's current year get the full format, which presumably
            // includes the year; the year test runs on the already converted date.
            if (date.Year != DateTime.Now.Year)
                dateFormat = ResourceManager.GetString("Common_EventFullDateFormat", Globals.GetCurrentUserLanguage(), ApplicationIDs.Instance().Event());

            string timeFormat = ResourceManager.GetString("Common_DefaultTimeFormat", Globals.GetCurrentUserLanguage());
            // This fallback runs after the year choice, so it also covers an empty full-date
            // format.
            if (String.IsNullOrEmpty(dateFormat))
                dateFormat = SiteSettingsManager.GetSiteSettings().DateFormat;

            if (showTime)
                return date.ToString(dateFormat + " " + timeFormat);
            return date.ToString(dateFormat);
        }
    }
}
