using System;

namespace Lorrerex.DbUtil
{
    public static class ConvertUtility
    {
        /// <summary>
        /// A date as the text of a SQL date literal, in the form SQL Server reads whatever its language.
        /// </summary>
        public static string ConvertDateToLocalizeString(DateTime date)
        {
            return date.ToString("yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
