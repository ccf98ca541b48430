using System;
using System.Text.RegularExpressions;

namespace Calrorio.DataConnection.Presenter.CustomScripts
{
    /// <summary>
    /// The rules of the input fields, as their error texts state them (input_*_wrong_format).
    /// A null value is never valid.
    /// </summary>
    public static class Validator
    {
        /// <summary>At least 2 characters, letters only (words may be separated by spaces).</summary>
        public static bool ValidateName(string value)
        {
            return value != null && value.Trim().Length >= 2 && Regex.IsMatch(value.Trim(), @"^\p{L}+( \p{L}+)*$");
        }

        /// <summary>At least 6 characters, no special characters.</summary>
        public static bool ValidateUsername(string value)
        {
            return value != null && Regex.IsMatch(value, @"^[\p{L}0-9]{6,}$");
        }

        /// <summary>At least 6 characters with a lowercase letter, an uppercase letter and a number.</summary>
        public static bool ValidatePassword(string value)
        {
            return value != null && value.Length >= 6 && Regex.IsMatch(value, @"\p{Ll}") && Regex.IsMatch(value, @"\p{Lu}") && Regex.IsMatch(value, @"[0-9]");
        }

        public static bool ValidateEmail(string value)
        {
            return value != null && Regex.IsMatch(value, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }

        public static bool ValidateEmailOrUsername(string value)
        {
            return ValidateEmail(value) || ValidateUsername(value);
        }

        /// <summary>At least 6 characters.</summary>
        public static bool ValidateSchool(string value)
        {
            return value != null && value.Trim().Length >= 6;
        }

        /// <summary>A whole number from 1 to 18.</summary>
        public static bool ValidateAge(string value)
        {
            return int.TryParse(value, out int age) && age >= 1 && age <= 18;
        }

        /// <summary>The year of birth of a child: from 18 years ago up to this year.</summary>
        public static bool ValidateBirthYear(string value)
        {
            int thisYear = DateTime.Now.Year;
            return int.TryParse(value, out int year) && year >= thisYear - 18 && year <= thisYear;
        }

        /// <summary>At least 6 characters.</summary>
        public static bool ValidateAccessCode(string value)
        {
            return value != null && value.Trim().Length >= 6;
        }
    }
}
