using System;
using System.Collections;
using System.Text.RegularExpressions;

namespace DocumentFormatting
{
    partial class ValueFormatter
    {
        // The base-constructor call, moved into a helper by the obfuscation; C# makes it implicitly.
        private static void CallBaseConstructor(object instance) { }
        private static object FullPattern;
        private static object PrefixPattern;
        /// <summary>
        /// Steps a code by d. When the input parses as a whole number it is stepped directly.
        /// Otherwise the digit run inside FullPattern, or inside PrefixPattern when e is true, is
        /// stepped, and the text around it is kept. A failure of any kind returns "" rather than
        /// throwing.
        /// </summary>
        internal static string FormatValue(object c, long d, bool e)
        {
            string r;
            if (d == 0L)
            {
                r = (string)c;
                return r;
            }
            // long.MaxValue marks "not a plain number", so an input equal to long.MaxValue also
            // takes the pattern branch.
            long g = ToLongOrDefault(c, long.MaxValue);
            if (g != long.MaxValue)
            {
                try
                {
                    long o = g + d;
                    // A step below zero has no label number and yields "".
                    if (o >= 0L)
                    {
                        string p = o.ToString();
                        // Keeps the input's width after the number shrinks, e.g. "0099" stepped by
                        // 2 gives 101, which is padded back to 4 characters.
                        while (GetLength(p) < GetLength(c))
                        {
                            p = (string)ConcatStrings(GetStringResource(19572), p);
                        }
                        r = p;
                    }
                    else
                    {
                        r = "";
                    }
                }
                catch
                {
                    r = "";
                }
                return r;
            }
            try
            {
                Match i;
                // PrefixPattern has no third group, so only FullPattern keeps a suffix.
                if (!e)
                {
                    i = (Match)MatchPattern(FullPattern, c);
                }
                else
                {
                    i = (Match)MatchPattern(PrefixPattern, c);
                }
                if (!IsGroupSuccessful(i))
                {
                    r = "";
                }
                else
                {
                    // Group 2 is taken as the numeric run; groups 1 and 3 are the text around it.
                    string k = (string)GetCaptureValue(GetGroupAt(GetGroups(i), 2));
                    string n;
                    if (!e)
                    {
                        // Builds a format template around the run, so string.Format fills in the
                        // new number. A brace in the captured text makes string.Format throw, and
                        // the catch turns that into "".
                        n = (string)ConcatThreeStrings(GetCaptureValue(GetGroupAt(GetGroups(i), 1)), GetStringResource(20818), GetCaptureValue(GetGroupAt(GetGroups(i), 3)));
                    }
                    else
                    {
                        n = (string)ConcatStrings(GetCaptureValue(GetGroupAt(GetGroups(i), 1)), GetStringResource(20818));
                    }
                    g = ToLongOrDefault(k, long.MaxValue);
                    long o = g + d;
                    if (o < 0L)
                    {
                        r = "";
                    }
                    else
                    {
                        string p = o.ToString();
                        // Unlike the plain branch, a run that grows past its original width fails
                        // instead of widening the label.
                        if (GetLength(p) > GetLength(k))
                        {
                            r = "";
                        }
                        else
                        {
                            while (GetLength(p) < GetLength(k))
                            {
                                p = (string)ConcatStrings(GetStringResource(19572), p);
                            }
                            r = (string)FormatString(n, p);
                        }
                    }
                }
            }
            catch
            {
                r = "";
            }
            return r;
        }
        /// <summary>
        /// Weighted mod 11 check over characters 2 to 9 (weights 8,6,4,2,3,5,9,7), so the input
        /// needs at least 10 characters. The raw result is 11 - sum % 11, in 1..11. Remainder 1
        /// gives 10, which maps to 0, and remainder 0 gives 11, which maps to 5, so the result is
        /// always one character.
        /// </summary>
        private static string ComputeCheckDigit(object c)
        {
            int d = CharToInt(GetCharAt(c, 2)) * 8;
            d += CharToInt(GetCharAt(c, 3)) * 6;
            d += CharToInt(GetCharAt(c, 4)) * 4;
            d += CharToInt(GetCharAt(c, 5)) * 2;
            d += CharToInt(GetCharAt(c, 6)) * 3;
            d += CharToInt(GetCharAt(c, 7)) * 5;
            d += CharToInt(GetCharAt(c, 8)) * 9;
            d += CharToInt(GetCharAt(c, 9)) * 7;
            d = 11 - (d % 11);
            if (d == 10)
            {
                d = 0;
            }
            else
            {
                if (d == 11)
                {
                    d = 5;
                }
            }
            string e = d.ToString();
            return e;
        }
        /// <summary>
        /// Steps the 8-digit serial at characters 2..9 down by one, stopping at 0, and recomputes
        /// the check digit at position 10. Characters from 11 on are kept.
        /// </summary>
        internal static string ParseDate(object c)
        {
            int d = ParseInt(Substring(c, 2, 8));
            if (d > 0)
            {
                d--;
            }
            string e = (string)PadNumber(d, 8);
            // Provisional string whose first 10 characters are the new prefix and serial. The
            // check digit must be computed over the new serial, not the old one, before it is
            // spliced in on the next line.
            string g = (string)ConcatThreeStrings(Substring(c, 0, 2), e, SubstringFrom(c, 10));
            g = (string)ConcatFourStrings(Substring(c, 0, 2), e, CheckDigitOf(g), SubstringFrom(c, 11));
            return g;
        }
        /// <summary>
        /// Same as ParseDate but upward, stopping at 99999999 so the serial never needs a ninth
        /// digit.
        /// </summary>
        internal static string ParseAlternateDate(object c)
        {
            int d = ParseInt(Substring(c, 2, 8));
            if (d < 99999999)
            {
                d++;
            }
            string e = (string)PadNumber(d, 8);
            string g = (string)ConcatThreeStrings(Substring(c, 0, 2), e, SubstringFrom(c, 10));
            g = (string)ConcatFourStrings(Substring(c, 0, 2), e, CheckDigitOf(g), SubstringFrom(c, 11));
            return g;
        }
        internal static string FormatSequence(object c, int d)
        {
            string h;
            if (d != 0)
            {
                int e = ParseInt(Substring(c, 2, 8));
                e += d;
                // Any step that leaves the 8-digit range yields "" instead of wrapping.
                if ((e >= 0) && (e <= 99999999))
                {
                    string f = (string)PadNumber(e, 8);
                    string g = (string)ConcatThreeStrings(Substring(c, 0, 2), f, SubstringFrom(c, 10));
                    g = (string)ConcatFourStrings(Substring(c, 0, 2), f, CheckDigitOf(g), SubstringFrom(c, 11));
                    h = g;
                    return h;
                }
                h = "";
                return h;
            }
            h = (string)c;
            return h;
        }
        /// <summary>
        /// Valid only for exactly 13 characters whose character 10 equals the computed check digit.
        /// Input too short or unparsable is reported invalid through the catch.
        /// </summary>
        internal static bool IsValidCode(object c)
        {
            bool d;
            try
            {
                bool e = GetLength(c) == 13;
                if (e)
                {
                    e = !AreStringsEqual(CheckDigitOf(c), GetCharAt(c, 10).ToString());
                    d = !e;
                }
                else
                {
                    d = false;
                }
            }
            catch
            {
                d = false;
            }
            return d;
        }
        /// <summary>
        /// Inverse of IncrementSerial for a serial with a trailing mod 7 check digit. A check digit
        /// of 1..6 means the previous value had body-1 and check-1, so 11 is subtracted (1235 -&gt;
        /// 1224). A check digit of 0 means the previous check was 6, so 4 is subtracted (1230 -&gt;
        /// 1226).
        /// </summary>
        internal static string ComputeLuhnCheck(object c)
        {
            string d;
            if (!IsEmpty(c))
            {
                try
                {
                    long e = ParseLong(c);
                    if (e % 10L != 0L)
                    {
                        e -= 11L;
                    }
                    else
                    {
                        e -= 4L;
                    }
                    // Padded to the input's length so leading zeros survive.
                    d = (string)FormatWithWidth(e, GetLength(c));
                }
                catch
                {
                    d = "";
                }
            }
            else
            {
                d = "";
            }
            return d;
        }
        /// <summary>
        /// Adds one to the body and cycles the last digit through 0..6: 1224 -&gt; 1235, 1226 -&gt;
        /// 1230.
        /// </summary>
        internal static string IncrementSerial(object c)
        {
            string d;
            if (!IsEmpty(c))
            {
                try
                {
                    long e = ParseLong(Substring(c, 0, GetLength(c) - 1));
                    e++;
                    int f = ParseInt(SubstringFrom(c, GetLength(c) - 1));
                    if (f < 6)
                    {
                        f++;
                    }
                    else
                    {
                        f -= 6;
                    }
                    d = (string)ConcatObjects(FormatWithWidth(e, GetLength(c) - 1), f);
                }
                catch
                {
                    d = "";
                }
            }
            else
            {
                d = "";
            }
            return d;
        }
        /// <summary>
        /// Applies the single-step mod 7 routines |d| times. An empty result ends the loop early
        /// and is returned as "".
        /// </summary>
        internal static string PadOrTruncate(object c, long d)
        {
            string e = "";
            if (IsEmpty(c))
            {
                e = "";
            }
            else
            {
                if (d == 0L)
                {
                    e = (string)c;
                }
                else
                {
                    e = (string)c;
                    int f = 0;
                    if (d > 0L)
                    {
                        while ((f < d) && !IsEmpty(e))
                        {
                            e = (string)NextSerial(e);
                            f++;
                        }
                    }
                    else
                    {
                        while ((f > d) && !IsEmpty(e))
                        {
                            e = (string)ApplyLuhnCheck(e);
                            f--;
                        }
                    }
                }
            }
            return e;
        }
        /// <summary>
        /// Next code for an 11-digit body plus a final check digit. The check digit usually drops
        /// by one (wrapping 0 to 9), with larger drops when the increment carries out of a trailing
        /// 9. For example, body 00000000001 with check 5 becomes 00000000002 with check 4.
        /// </summary>
        private static string ComputeNextCode(object c)
        {
            string r;
            if (IsEmpty(c))
            {
                r = "";
                return r;
            }
            // Input the helper rejects is returned unchanged, so repeated stepping repeats it
            // instead of failing.
            if (!HasValidChecksum(c))
            {
                r = (string)c;
                return r;
            }
            long d = ConvertToLong(Substring(c, 0, GetLength(c) - 1));
            int e = ConvertToInt(Substring(c, GetLength(c) - 2, 1));
            int g = ConvertToInt(Substring(c, GetLength(c) - 3, 2));
            int i = ConvertToInt(Substring(c, GetLength(c) - 4, 1));
            int k = ConvertToInt(Substring(c, GetLength(c) - 1, 1));
            int n = ((k - 1) < 0) ? 9 : (k - 1);
            // A carry out of a trailing 9 shifts the check digit by 4.
            if (e == 9)
            {
                n = ((k - 4) < 0) ? (k + 10 - 4) : (k - 4);
            }
            int t = g;
            // A carry out of trailing 39 or 69 shifts it by 5. A carry out of 99 shifts it by 7 or
            // 8, depending on the parity of the digit before them.
            if ((t == 39) || (t == 69))
            {
                n = ((k - 5) < 0) ? (k + 10 - 5) : (k - 5);
            }
            else
            {
                if (t == 99)
                {
                    int o = 7;
                    if (i % 2 == 1)
                    {
                        o = 8;
                    }
                    n = ((k - o) < 0) ? (k + 10 - o) : (k - o);
                }
            }
            long p = d + 1L;
            r = (string)ConcatObjects(PadLeftWith(TrimString(p.ToString()), 11, '0'), n);
            return r;
        }
        /// <summary>
        /// Mirror of the rules in ComputeNextCode. f is the last two digits of the decremented
        /// body, d the old check digit, and e the digit before those two. Because the rules add
        /// here where ComputeNextCode subtracts, the two always undo each other.
        /// </summary>
        private static string ComputePreviousCheckDigit(object c, object d, object e)
        {
            int f = ConvertToInt(c);
            int h = ConvertToInt(e);
            int g = ConvertToInt(d);
            int n = 0;
            switch (f)
            {
                case 9:
                case 19:
                case 29:
                case 49:
                case 59:
                case 79:
                case 89:
                    n = (g + 4) % 10;
                    break;
                case 39:
                case 69:
                    n = (g + 5) % 10;
                    break;
                case 99:
                    {
                        int j = 7;
                        if (h % 2 == 1)
                        {
                            j = 8;
                        }
                        n = (g + j) % 10;
                    }

                    break;
                default:
                    // Plain step: add one, wrapping 9 to 0.
                    n = (g == 9) ? 0 : (g + 1);
                    break;
            }
            string k = n.ToString();
            return k;
        }
        private static string ComputePreviousCode(object c)
        {
            string g;
            if (IsEmpty(c))
            {
                g = "";
            }
            else
            {
                if (!HasValidChecksum(c))
                {
                    g = (string)c;
                }
                else
                {
                    string d = "";
                    ulong k = ParseUnsigned(Substring(c, 0, 11)) - 1ul;
                    string e = (string)PadLeftWith(k.ToString(), 11, '0');
                    d = (string)ConcatStrings(d, e);
                    // The check digit of the previous code depends on the new body's last two
                    // digits, its third-from-last digit and the old check digit at position 11.
                    d = (string)ConcatStrings(d, CalculateMod10(SubstringFrom(e, GetLength(e) - 2), Substring(c, 11, 1), Substring(e, GetLength(e) - 3, 1)));
                    g = d;
                }
            }
            return g;
        }
        /// <summary>
        /// Steps the mod 11 codes |d| times. Every intermediate value is kept, and item |d| is the
        /// result, so d must fit in an int. Each value is trimmed before the next step.
        /// </summary>
        internal static string StepCode(object c, long d)
        {
            string e = "";
            ArrayList f;
            if (d > 0L)
            {
                f = new ArrayList();
                AddToList(f, c);
                int g = 0;
                while (g < d)
                {
                    AddToList(f, FormatDateValue(TrimString(GetListItem(f, g).ToString())));
                    g++;
                }
                e = GetListItem(f, (int)d).ToString();
            }
            else
            {
                if ((d < 0L))
                {
                    f = new ArrayList();
                    AddToList(f, c);
                    d = AbsoluteValue(d);
                    int g = 0;
                    while (g < d)
                    {
                        AddToList(f, FormatReference(TrimString(GetListItem(f, g).ToString())));
                        g++;
                    }
                    e = GetListItem(f, (int)d).ToString();
                }
                else
                {
                    // A zero step returns the input untouched, even if it is empty.
                    e = (string)c;
                }
            }
            return e;
        }
        public ValueFormatter()
        {
            InitializeDependencies();
            CallBaseConstructor(this);
        }
        static ValueFormatter()
        {
            // Must run before the resource lookups below.
            InitializeDependencies();

            // Both patterns ignore case, so letter prefixes match in either case.
            FullPattern = new Regex((string)GetStringResource(73512), RegexOptions.IgnoreCase);

            PrefixPattern = new Regex((string)GetStringResource(73546), RegexOptions.IgnoreCase);

        }
        internal static long ToLongOrDefault(object c, long d)
        {
            return ObjectConversion.Conversions.ToInt64OrDefault(c, d);
        }
        internal static object MatchPattern(object c, object d)
        {
            return ((Regex)c).Match((string)d);
        }
        internal static bool IsGroupSuccessful(object c)
        {
            return ((Group)c).Success;
        }
        internal static object GetGroups(object c)
        {
            return ((Match)c).Groups;
        }
        internal static object GetGroupAt(object c, int d)
        {
            return ((GroupCollection)c)[d];
        }
        internal static object GetCaptureValue(object c)
        {
            return ((Capture)c).Value;
        }
        internal static object GetStringResource(int c)
        {
            return Resources2.ResourceLookup.GetString2(c);
        }
        internal static object ConcatStrings(object c, object d)
        {
            return ((string)c) + ((string)d);
        }
        internal static object ConcatThreeStrings(object c, object d, object e)
        {
            return (((string)c) + ((string)d)) + ((string)e);
        }
        internal static int GetLength(object c)
        {
            return ((string)c).Length;
        }
        internal static object FormatString(object c, object d)
        {
            return string.Format(((string)c), d);
        }
        internal static bool AlwaysTrue()
        {
            return true;
        }
        internal static bool AlwaysFalse()
        {
            return false;
        }
        internal static char GetCharAt(object c, int d)
        {
            return ((string)c)[d];
        }
        internal static int CharToInt(char c)
        {
            return Convert.ToInt32(c);
        }
        internal static object Substring(object c, int d, int e)
        {
            return ((string)c).Substring(d, e);
        }
        internal static int ParseInt(object c)
        {
            return int.Parse((string)c);
        }
        internal static object PadNumber(int c, int d)
        {
            return StringOperations.TextHelpers.IntToPaddedString(c, d);
        }
        internal static object SubstringFrom(object c, int d)
        {
            return ((string)c).Substring(d);
        }
        internal static object CheckDigitOf(object c)
        {
            return ComputeCheckDigit(c);
        }
        internal static object ConcatFourStrings(object c, object d, object e, object g)
        {
            return ((((string)c) + ((string)d)) + ((string)e)) + ((string)g);
        }
        internal static bool AreStringsEqual(object c, object d)
        {
            return ((string)c) == ((string)d);
        }
        internal static bool IsEmpty(object c)
        {
            return string.IsNullOrEmpty((string)c);
        }
        internal static long ParseLong(object c)
        {
            return long.Parse((string)c);
        }
        internal static object FormatWithWidth(long c, int d)
        {
            return StringOperations.TextHelpers.LongToPaddedString(c, d);
        }
        internal static object ConcatObjects(object c, object d)
        {
            return string.Concat(c, d);
        }
        internal static object NextSerial(object c)
        {
            return IncrementSerial(c);
        }
        internal static object ApplyLuhnCheck(object c)
        {
            return ComputeLuhnCheck(c);
        }
        internal static bool HasValidChecksum(object c)
        {
            return StringOperations.TextHelpers.ContainsDigit(c);
        }
        internal static long ConvertToLong(object c)
        {
            return Convert.ToInt64((string)c);
        }
        internal static int ConvertToInt(object c)
        {
            return Convert.ToInt32((string)c);
        }
        internal static object TrimString(object c)
        {
            return ((string)c).Trim();
        }
        internal static object PadLeftWith(object c, int d, char e)
        {
            return ((string)c).PadLeft(d, e);
        }
        internal static ulong ParseUnsigned(object c)
        {
            return Convert.ToUInt64((string)c);
        }
        internal static object CalculateMod10(object c, object d, object e)
        {
            return ComputePreviousCheckDigit(c, d, e);
        }
        internal static int AddToList(object c, object d)
        {
            return ((ArrayList)c).Add(d);
        }
        internal static object GetListItem(object c, int d)
        {
            return ((ArrayList)c)[d];
        }
        internal static object FormatDateValue(object c)
        {
            return ComputeNextCode(c);
        }
        internal static long AbsoluteValue(long c)
        {
            return Math.Abs(c);
        }
        internal static object FormatReference(object c)
        {
            return ComputePreviousCode(c);
        }
        internal static void InitializeDependencies()
        {
            Startup.Initializer.Warmup();
        }
    }
}
