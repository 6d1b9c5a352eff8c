/*
 * Extends int to format a yyyyMMdd-style number as a two-digit year, month and day joined by ". ",
 * reusing one static StringBuilder that each call resets.
 */
using System.Text;

namespace System
{
    public static class StringExtension
    {
        private static readonly StringBuilder SBDate = new StringBuilder(64);

        /// <summary>
        /// 날짜 숫자를 "yy. MM. dd" 형태의 string으로 바꾸는 기능
        /// </summary>
        /// <param name="dateNum"></param>
        /// <returns></returns>
        public static string ToDateString(this int dateNum)
        {
            // There is no range check: 123456 gives year 12, month 34 and day 56, i.e. "12. 34.
            // 56"; any part under 10 gets a leading zero.
            int year = dateNum / 10000 % 100;
            int month = dateNum % 10000 / 100;
            int day = dateNum % 100;
            
            SBDate.Length = 0;
            if (10 > year) SBDate.Append('0');
            SBDate.Append(year).Append(". ");

            if (10 > month) SBDate.Append('0');
            SBDate.Append(month).Append(". ");

            if (10 > day) SBDate.Append('0');
            SBDate.Append(day);
                
            return SBDate.ToString();
        }
    }
}
