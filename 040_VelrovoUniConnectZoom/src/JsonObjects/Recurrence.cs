/*
 * Holds a meeting's repeat rule. Every numeric member defaults to zero when absent, so zero cannot
 * be told apart from an unset value.
 */
using Newtonsoft.Json;

namespace Velrovo.UniConnect.Zoom.JsonObjects
{
    public class Recurrence
    {
        [JsonProperty("type")]
        public int Type { set; get; }

        [JsonProperty("repeat_interval")]
        public int RepeatInterval { set; get; }

        /// <summary>
        /// A single string, left for callers to split if it lists several days.
        /// </summary>
        [JsonProperty("weekly_days")]
        public string WeeklyDays { set; get; }

        [JsonProperty("monthly_day")]
        public int MonthlyDay { set; get; }

        [JsonProperty("monthly_week")]
        public int MonthlyWeek { set; get; }

        [JsonProperty("monthly_week_day")]
        public int MonthlyWeekDay { set; get; }

        [JsonProperty("end_times")]
        public int EndTimes { set; get; }

        [JsonProperty("end_date_time")]
        public string EndDateTime { set; get; }
    }
}
