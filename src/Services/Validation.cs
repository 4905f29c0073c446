/*
 * Checks that a string has the rough shape of an email address.
 */
using System.Text.RegularExpressions;

namespace Services
{
    public static class Validation
    {
        private static readonly Regex Email = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

        /// <summary>
        /// name@domain.tld, with no spaces and one @.
        /// </summary>
        public static bool IsValidEmail(string email)
        {
            // Null is ruled out first because Regex.IsMatch throws on a null input.
            return !string.IsNullOrEmpty(email) && Email.IsMatch(email);
        }
    }
}
