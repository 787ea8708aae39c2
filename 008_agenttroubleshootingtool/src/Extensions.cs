using System;
using System.Globalization;

namespace agent_troubleshooting_tool
{
    static class Extensions
    {
        /// <summary>
        /// A table cell as a number; 0 when it is empty or not a number.
        /// </summary>
        public static double ToDouble(this object value)
        {
            double number;
            if (value == null || value is DBNull || !double.TryParse(value.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                return 0;
            }
            return number;
        }
    }
}
