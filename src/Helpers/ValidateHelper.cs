/*
 * Tests strings against regular expression patterns read from the Resources class: invalid
 * symbols, at least one letter or digit, and an IP address.
 */
using System.Text.RegularExpressions;

namespace JALTEVIK.BusinessLogic.Helpers
{
    public class ValidateHelper
    {

        #region Validation

        public static bool IsMatchInvalidSymbols(string str)
        {
            // Regex.IsMatch succeeds when the pattern matches anywhere in str unless the pattern
            // anchors itself, and a null str throws ArgumentNullException.
            string pattern = Resources.PatternInvalidSymbols;
            return Regex.IsMatch(str, pattern);
        }

        public static bool IsMatchAtLeastOneLetterOrNumber(string str)
        {
            string pattern = Resources.PatternAtLeastOneLetterOrNumber;
            return Regex.IsMatch(str, pattern);
        }

        public static bool IsMatchIp(string str)
        {
            string pattern = Resources.PatternIp;
            return Regex.IsMatch(str, pattern);
        }

        #endregion
    }
}
