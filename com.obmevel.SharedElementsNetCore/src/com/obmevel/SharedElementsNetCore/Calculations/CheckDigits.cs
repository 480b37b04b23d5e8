using System;

namespace com.obmevel.SharedElementsNetCore.Calculations
{
    /// <summary>
    /// Check digits shared by the app, which shows them, and the server, which checks them.
    /// </summary>
    public static class CheckDigits
    {
        private const string Alphabet = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";

        /// <summary>
        /// ISO/IEC 7064 MOD 37,36 (hybrid system): one character of 0-9A-Z that catches every single
        /// substitution and every swap of two neighbouring characters. With ignoreCase, lower-case
        /// letters count as their capitals (a device id such as a GUID in "N" form); without it, or
        /// for any other character, an ArgumentException is thrown.
        /// </summary>
        public static string CalculateAlphanumericCheckDigit(string value, bool ignoreCase)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }
            int m = Alphabet.Length;
            int p = m;
            foreach (char c in ignoreCase ? value.ToUpperInvariant() : value)
            {
                int digit = Alphabet.IndexOf(c);
                if (digit < 0)
                {
                    throw new ArgumentException($"'{c}' is not one of 0-9A-Z.", nameof(value));
                }
                int s = (p + digit) % m;
                p = (s == 0 ? m : s) * 2 % (m + 1);
            }
            return Alphabet[(m + 1 - p) % m].ToString();
        }
    }
}
