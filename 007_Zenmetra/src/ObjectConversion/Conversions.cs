/*
 * Converts loosely typed values into booleans, numbers, strings, GUIDs and dates, and converts
 * between DateTime and Unix seconds. The ToXOrDefault methods share one pattern: a null value
 * returns the supplied default, and otherwise the value's ToString text is parsed, with any
 * exception swallowed so the default comes back instead. The Parse wrappers cast their object
 * argument and call the framework parser for the target type, and those parsers read numbers and
 * dates using the current culture. The static constructor runs EnsureInitialized before it sets
 * UnixEpoch.
 */
#pragma warning disable 114, 108, 414, 436

namespace ObjectConversion
{
    internal partial class Conversions
    {
        // The base-constructor call, moved into a helper by the obfuscation; C# makes it implicitly.
        private static void CallBaseConstructor(object instance) { }
        /// <summary>
        /// Midnight on 1 January 1970 with DateTimeKind.Unspecified, assigned once in the static
        /// constructor.
        /// </summary>
        internal static readonly System.DateTime UnixEpoch;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool ToBoolOrDefault(object value, bool defaultValue)
        {
            // Starts as the default, so both the null check and the empty catch can simply return
            // it unchanged.
            bool result = defaultValue;
            if (value == null)
            {
                return result;
            }
            try
            {
                // Either of two resource strings counts as true. The == comparison is ordinal and
                // case-sensitive, and any other text falls through to Boolean.Parse.
                if (StringEquals(value.ToString(), LookupText(20740)) || StringEquals(value.ToString(), LookupText(59636)))
                {
                    result = true;
                }
                else
                {
                    // Boolean.Parse accepts "true" or "false" in any letter case, with surrounding
                    // whitespace. Text such as "yes" throws FormatException, and the catch turns
                    // that into the default.
                    result = ParseBool(value.ToString());
                }
            }
            catch
            {
            }
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static decimal ToDecimalOrDefault(object value, decimal defaultValue)
        {
            decimal result = defaultValue;
            if (value == null)
            {
                return result;
            }
            try
            {
                // Decimal.Parse takes the decimal and group separators from the current culture,
                // so the same text can parse differently on different machines.
                result = ParseDecimal(value.ToString());
            }
            catch
            {
            }
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static long ToInt64OrDefault(object value, long defaultValue)
        {
            long result = defaultValue;
            if (value == null)
            {
                return result;
            }
            try
            {
                // Int64.Parse rejects fractions, so "12.0" gives the default rather than 12;
                // values beyond the long range also give the default.
                result = ParseInt64(value.ToString());
            }
            catch
            {
            }
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int ToInt32OrDefault(object value, int defaultValue)
        {
            int result = defaultValue;
            if (value == null)
            {
                return result;
            }
            try
            {
                float parsed;
                // Unlike its siblings, this method parses through float and never throws on bad
                // text, because TryParse simply leaves the default in place.
                if (float.TryParse(value.ToString(), out parsed))
                {
                    // The cast truncates toward zero, so "3.7" gives 3 and "-3.7" gives -3. A
                    // float keeps 24 bits of precision, so "16777217" arrives here as 16777216.
                    result = (int)parsed;
                }
            }
            catch
            {
            }
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static double ToDoubleOrDefault(object value, double defaultValue)
        {
            double result = defaultValue;
            if (value == null)
            {
                return result;
            }
            try
            {
                result = ParseDouble(value.ToString());
            }
            catch
            {
            }
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static float ToSingleOrDefault(object value, float defaultValue)
        {
            float result = defaultValue;
            if (value == null)
            {
                return result;
            }
            try
            {
                result = ParseSingle(value.ToString());
            }
            catch
            {
            }
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ToStringOrDefault(object value, object defaultValue)
        {
            // This cast runs before the null check and outside the try, so a default that is
            // neither a string nor null throws InvalidCastException to the caller.
            string result = (string)defaultValue;
            if (value == null)
            {
                return result;
            }
            try
            {
                // Whatever ToString returns is used, including an empty string; only an exception
                // thrown by ToString falls back to the default.
                result = value.ToString();
            }
            catch
            {
            }
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Guid ToGuidOrDefault(object value, System.Guid defaultValue)
        {
            System.Guid result = defaultValue;
            if (value == null)
            {
                return result;
            }
            try
            {
                // The Guid constructor accepts the 32-digit forms, with or without hyphens and
                // with optional braces or parentheses. Any other text throws FormatException, and
                // the default is returned.
                result = new System.Guid(value.ToString());
            }
            catch
            {
            }
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.DateTime ToDateTimeOrDefault(object value, System.DateTime defaultValue)
        {
            System.DateTime result = defaultValue;
            if (value == null)
            {
                return result;
            }
            try
            {
                // DateTime.Parse follows the current culture, so text such as "03/04/2020" can
                // mean different dates depending on the machine's settings.
                result = ParseDateTime(value.ToString());
            }
            catch
            {
            }
            return result;
        }

        //根据秒获取dateTime
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.DateTime FromUnixSeconds(long seconds)
        {
            // For example, 86400 seconds gives 2 January 1970 00:00 with DateTimeKind.Unspecified.
            // Negative seconds go back before 1970, and a result beyond the DateTime range throws
            // ArgumentOutOfRangeException, which nothing here catches.
            System.DateTime d = new System.DateTime(1970, 1, 1, 0, 0, 0, 0).AddSeconds(seconds);
            return d;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static long ToUnixSeconds(System.DateTime time)
        {
            // Subtracting DateTime values compares ticks only and ignores DateTimeKind, so a local
            // time is measured as though it shared the epoch's clock.
            System.TimeSpan d = Subtract(time, new System.DateTime(1970, 1, 1, 0, 0, 0, 0));
            // The cast truncates toward zero, so 1.9 seconds after the epoch yields 1 and 0.5
            // seconds before it yields 0.
            long e = (long)d.TotalSeconds;
            return e;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string[] ToStringArray(object list)
        {
            // The argument must be an ArrayList; anything else throws InvalidCastException, and
            // the exception reaches the caller.
            string[] items = new string[CountItems(list)];
            // Every element must be a string or null, because copying any other element type into
            // a string[] throws InvalidCastException.
            CopyItemsTo(list, items);
            return items;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Conversions()
        {
            EnsureInitialized();
            CallBaseConstructor(this);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static Conversions()
        {
            EnsureInitialized();
            // The same instant that FromUnixSeconds and ToUnixSeconds build as a literal on each
            // call.
            UnixEpoch = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object LookupText(int c)
        {
            return Resources2.ResourceLookup.GetString2(c);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool StringEquals(object c, object d)
        {
            // The string == operator compares ordinally and case-sensitively, and it returns true
            // when both sides are null.
            return (System.String)c == (System.String)d;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool ParseBool(object c)
        {
            return System.Boolean.Parse((System.String)c);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static decimal ParseDecimal(object c)
        {
            return System.Decimal.Parse((System.String)c);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static long ParseInt64(object c)
        {
            return System.Int64.Parse((System.String)c);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static double ParseDouble(object c)
        {
            return System.Double.Parse((System.String)c);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static float ParseSingle(object c)
        {
            return System.Single.Parse((System.String)c);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.DateTime ParseDateTime(object c)
        {
            return System.DateTime.Parse((System.String)c);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.TimeSpan Subtract(System.DateTime c, System.DateTime d)
        {
            return c - d;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int CountItems(object c)
        {
            return ((System.Collections.ArrayList)c).Count;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void CopyItemsTo(object c, object d)
        {
            ((System.Collections.ArrayList)c).CopyTo((System.Array)d);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void EnsureInitialized()
        {
            Startup.Initializer.Warmup();
        }
    }
}
