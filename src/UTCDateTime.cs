/*
 * Holds a DateTime taken as UTC and converts it to and from a fixed 17-digit string.
 */
using System;
using System.Globalization;

namespace lorrevia.com.Bridge.Common {
    /// <summary>
    /// A point in time kept in UTC.
    /// </summary>
    public class UTCDateTime {
        /// <summary>
        /// This gives 17 digits: four for the year, two each for month, day, hour, minute and
        /// second, then three for milliseconds.
        /// </summary>
        private const string c_SaveFormatWithMillisec = "yyyyMMddHHmmssfff";
        private DateTime m_DateTime;

        public UTCDateTime(DateTime inDateTime, bool inIsLocalTime) {
            // When inIsLocalTime is false, the value is stored as given and is taken to be UTC
            // already.
            m_DateTime = inIsLocalTime ? inDateTime.ToUniversalTime() : inDateTime;
        }

        public UTCDateTime(string inSaveDateTimeWithMillisec) {
            // The parsed digits are stored without conversion, so the string must already be in
            // UTC.
            m_DateTime = DateTime.ParseExact(inSaveDateTimeWithMillisec, c_SaveFormatWithMillisec, CultureInfo.InvariantCulture);
        }

        public string SaveDateTimeWithMillisec {
            get { return m_DateTime.ToString(c_SaveFormatWithMillisec, CultureInfo.InvariantCulture); }
        }
    }
}
