/*
 * Tests strings as numbers. IsInteger and IsDouble use TryParse and never throw. Every comparison
 * method uses Parse instead, so a null, malformed or out-of-range string throws, and callers
 * should check with the matching Is method first. All parsing follows the current culture.
 */
namespace Common
{
    public static class NumericExtensions
    {
        public static bool IsInteger(this string arg)
        {
            int number;
            return int.TryParse(arg, out number);
        }

        /// <summary>
        /// Each comparison is strict or inclusive as its name says: "5".IsGreaterThan(5) is false,
        /// while "5".IsGreaterThanOrEqualTo(5) is true.
        /// </summary>
        public static bool IsGreaterThan(this string arg, int minimum)
        {
            int number = int.Parse(arg);
            return minimum < number;
        }

        public static bool IsGreaterThanOrEqualTo(this string arg, int minimum)
        {
            int number = int.Parse(arg);
            return minimum <= number;
        }

        public static bool IsLessThan(this string arg, int maximum)
        {
            int number = int.Parse(arg);
            return number < maximum;
        }

        public static bool IsLessThanOrEqualTo(this string arg, int maximum)
        {
            int number = int.Parse(arg);
            return number <= maximum;
        }

        /// <summary>
        /// Both bounds are inclusive, so "10".IsWithinRange(1, 10) is true; if minimum exceeds
        /// maximum the result is always false.
        /// </summary>
        public static bool IsWithinRange(this string arg, int minimum, int maximum)
        {
            int number = int.Parse(arg);
            return minimum <= number && number <= maximum;
        }

        public static bool IsDouble(this string arg)
        {
            double number;
            return double.TryParse(arg, out number);
        }

        /// <summary>
        /// An integer literal as the bound selects the int overload, so "3.5".IsGreaterThan(3)
        /// throws while "3.5".IsGreaterThan(3.0) returns true.
        /// </summary>
        public static bool IsGreaterThan(this string arg, double minimum)
        {
            double number = double.Parse(arg);
            return minimum < number;
        }

        public static bool IsGreaterThanOrEqualTo(this string arg, double minimum)
        {
            double number = double.Parse(arg);
            return minimum <= number;
        }

        public static bool IsLessThan(this string arg, double maximum)
        {
            double number = double.Parse(arg);
            return number < maximum;
        }

        public static bool IsLessThanOrEqualTo(this string arg, double maximum)
        {
            double number = double.Parse(arg);
            return number <= maximum;
        }

        public static bool IsWithinRange(this string arg, double minimum, double maximum)
        {
            double number = double.Parse(arg);
            return minimum <= number && number <= maximum;
        }
    }
}
