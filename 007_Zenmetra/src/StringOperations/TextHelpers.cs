/*
 * Text and byte utilities for the rest of the program: hex encoding of bytes, an HMAC-SHA256 hex
 * digest, string and byte reversal, decoding hex-digit text into characters, WPF key filters for
 * numeric input, zero-style padding, full-width and half-width conversion, truncation by char
 * count or by encoded byte count, and regex-based extraction and validation. The public methods
 * reach the .NET library through the small object-typed static wrappers at the bottom of the
 * class, and each wrapper casts its arguments back to the real type. So passing the wrong type
 * fails with an InvalidCastException at run time rather than at compile time. Patterns, format
 * strings and literal fragments come from GetStringById. The only shared state is CjkBase and
 * InputPattern, which the static constructor sets once after running InitializeDependencies.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Input;

namespace StringOperations;
internal partial class TextHelpers
{
    // The base-constructor call, moved into a helper by the obfuscation; C# makes it implicitly.
    private static void CallBaseConstructor(object instance) { }
    /// <summary>
    /// Offset added to every code that DecodeUnicodeEscapes builds. It is set to 19968 in the
    /// static constructor.
    /// </summary>
    private static readonly int CjkBase;
    /// <summary>
    /// Stored as object and cast back to Regex inside IsRegexMatch. The static constructor compiles
    /// it once with RegexOptions.None, and IsValidInput reuses it on every call.
    /// </summary>
    private static object InputPattern;

     /// <summary>
     /// Returns an empty string for null input and also for an empty array. Otherwise each byte is
     /// formatted with the format string fetched by id and appended in array order, so the output
     /// follows byte order.
     /// </summary>
     [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal   static string BytesToHex(object bytes)
        {
            string hex = "";
            if (bytes != null)
            {
                byte[] data = (byte[])bytes;
                for (int i = 0; i < data.Length; i++)
                {
                    // The format string is fetched again on every iteration, and string
                    // concatenation builds a new string on each pass.
                    hex = (string)TextHelpers.ConcatStrings(hex, data[i].ToString((string)TextHelpers.GetStringById(97446)));
                }
            }

            return hex;
        }

    /// <summary>
    /// Key and message are both encoded as UTF-8 before hashing. A null key becomes an empty
    /// string, so it produces an HMAC under an empty key instead of throwing. A null message
    /// reaches Encoding.GetBytes as a null string, which throws ArgumentNullException.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal   static string ComputeHmacSha256(object message, object key)
    {
        HMACSHA256 hmacsha = null;
        if (key == null)
        {
            key = "";
        }

        byte[] keyBytes = (byte[])TextHelpers.GetEncodedBytes(TextHelpers.GetUtf8Encoding(), key);
        byte[] messageBytes = (byte[])TextHelpers.GetEncodedBytes(TextHelpers.GetUtf8Encoding(), message);
        hmacsha = new HMACSHA256(keyBytes);
        try
        {
            // ComputeHash returns 32 bytes for SHA-256, and ConvertHashToHex passes them to
            // BytesToHex.
            byte[] hash = (byte[])TextHelpers.ComputeHashBytes(hmacsha, messageBytes);
            return (string)TextHelpers.ConvertHashToHex(hash);
        }
        finally
        {
            if (hmacsha != null)
            {
                // Runs on both the return path and the exception path, so the HMAC instance is
                // released even if hashing or the hex conversion throws.
                TextHelpers.DisposeObject(hmacsha);
            }
        }
    }

    /// <summary>
    /// Reverses UTF-16 code units one char at a time through ToCharArray and Array.Reverse, then
    /// builds a new string from the array. A null text throws when it is cast and dereferenced in
    /// GetCharArray.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal   static string ReverseString(object text)
    {
        char[] array = (char[])TextHelpers.GetCharArray(text);
        TextHelpers.ReverseArray(array);
        return new string(array);
    }

/// <summary>
/// string.Concat treats a null argument as empty, so Combine(null, "x") returns "x".
/// </summary>
internal   static string Combine(object first, object second)
    {
        return string.Concat((string)first, (string)second);
    }

    /// <summary>
    /// ToArray copies the sequence first, so the caller's array or sequence is left unreversed and
    /// a new array is returned. The input must be castable to IEnumerable&lt;byte&gt;.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal   static byte[] ToReversedBytes(object bytes)
    {
        byte[] array = System.Linq.Enumerable.ToArray<byte>((System.Collections.Generic.IEnumerable<byte>)bytes);
        TextHelpers.ReverseArray(array);
        return array;
    }

    /// <summary>
    /// Maps each UTF-8 byte of a hex-digit string to its value. Bytes of 58 or more have 55
    /// subtracted, so 'A' (65) becomes 10 and 'F' (70) becomes 15. Smaller bytes have 48
    /// subtracted, so '0' (48) becomes 0 and '9' (57) becomes 9.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
private static byte[] HexDigitsToValues(object text)
    {
        byte[] array = (byte[])TextHelpers.GetEncodedBytes(TextHelpers.GetUtf8Encoding(), text);
        for (int i = 0; i < array.Length; i++)
        {
            if (array[i] >= 58)
            {
                array[i] = (byte)((array[i] - 55));
            }
            else
            {
                array[i] = (byte)((array[i] - 48));
            }
        }

        return array;
    }

    /// <summary>
    /// Accepts only inputs of exactly 16 or 32 chars and returns an empty string for any other
    /// length. A null text throws in GetStringLength.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal   static string DecodeUnicodeEscapes(object text)
    {
        int length = TextHelpers.GetStringLength(text);
        if (length != 16 && length != 32)
        {
            return "";
        }

        // A resource string is appended to the input before it is parsed, and which string is used
        // depends on whether the input has 32 or 16 chars. The whole result then goes through
        // HexDigitsToValues.
        byte[] array = (byte[])TextHelpers.ParseHexValue(TextHelpers.ConcatStrings(text, length == 32 ? TextHelpers.GetStringById(19572) : TextHelpers.GetStringById(202720)));
        int code = 0;
        StringBuilder stringBuilder = new StringBuilder();
        // Every three consecutive values form one character code. The first value is the low
        // digit, the second is shifted left 4 bits and the third is shifted left 8 bits. Values
        // left over after the last complete group of three add nothing.
        for (int k = 0; k < array.Length; k++)
        {
            switch (k % 3)
            {
                case 0:
                    code = array[k];
                    break;
                case 1:
                    code += array[k] << 4;
                    break;
                case 2:
                    // Worked example: values 1, 2, 3 give 1 + (2 << 4) + (3 << 8) = 1 + 32 + 768 =
                    // 801, and adding CjkBase (19968) gives 20769, which is 5121 in hex.
                    code += ((array[k] << 8) + TextHelpers.CjkBase);
                    // Convert.ToString with base 16 writes lowercase hex without leading zeros.
                    // That text is prefixed with a resource string and passed to Regex.Unescape,
                    // so the prefix and hex digits together must form an escape that
                    // Regex.Unescape resolves.
                    TextHelpers.AppendString(stringBuilder, TextHelpers.UnescapeRegex(TextHelpers.ConcatStrings(TextHelpers.GetStringById(202728), TextHelpers.ToBaseString(code, 16))));
                    code = 0;
                    break;
            }
        }

        return stringBuilder.ToString();
    }

    /// <summary>
    /// Results by key. NumPad0 to NumPad9 give false. Decimal gives true only when the text already
    /// contains the resource string. Any key outside D0 to D9 other than OemPeriod gives true. A
    /// top-row digit gives true only when the modifiers are exactly Shift. OemPeriod gives true if
    /// the modifiers are exactly Shift, or otherwise when the text contains the resource string.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal   static bool IsAllowedNumericKey(object text, object args)
    {
        Key key = TextHelpers.GetKey(args);
        bool isNumPadKey = (key >= Key.NumPad0 && key <= Key.NumPad9) || key == Key.Decimal;
        if (isNumPadKey)
        {
            return key == Key.Decimal && TextHelpers.StringContains(text, TextHelpers.GetStringById(145570));
        }

        bool isDigitKey = key >= Key.D0 && key <= Key.D9;
        if (!isDigitKey && key != Key.OemPeriod)
        {
            return true;
        }

        // The comparison uses equality, so Shift together with Ctrl is not treated as Shift. For
        // example, Ctrl+Shift+D5 falls through to the final line and returns false.
        if (TextHelpers.GetModifiers(TextHelpers.GetKeyboardDevice(args)) == ModifierKeys.Shift)
        {
            return true;
        }

        return key == Key.OemPeriod && TextHelpers.StringContains(text, TextHelpers.GetStringById(145570));
    }

    /// <summary>
    /// Results by key. NumPad0 to NumPad9 give false. Every key outside D0 to D9, including Decimal
    /// and OemPeriod, gives true. A top-row digit gives true only when the modifiers are exactly
    /// Shift, so D5 alone gives false and Shift+D5 gives true.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal   static bool IsNumericInputKey(object text, object args)
    {
        Key key = TextHelpers.GetKey(args);
        if (key >= Key.NumPad0 && key <= Key.NumPad9)
        {
            return false;
        }

        if (key < Key.D0 || key > Key.D9)
        {
            return true;
        }

        return TextHelpers.GetModifiers(TextHelpers.GetKeyboardDevice(args)) == ModifierKeys.Shift;
    }

    /// <summary>
    /// Prepends the same resource string repeatedly until the text length reaches at least the
    /// requested length. A value whose text is already long enough, or a length of zero or less,
    /// returns value.ToString() unchanged. For a negative value the minus sign counts toward the
    /// length and the prefix goes in front of the sign.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal   static string LongToPaddedString(long value, int length)
    {
        string text = value.ToString();
        while (TextHelpers.GetStringLength(text) < length)
        {
            text = (TextHelpers.ConcatStrings(TextHelpers.GetStringById(19572), text) as string);
        }

        return text;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal   static string IntToPaddedString(int value, int length)
    {
        // The int is widened to long and passed through PadLong to LongToPaddedString, so both
        // overloads pad the same way.
        string text = (TextHelpers.PadLong(value, length) as string);
        return text;
    }

    /// <summary>
    /// Returns true only when every char passes char.IsDigit, so "12a" gives false. An empty string
    /// gives true because the loop never runs. Any Unicode decimal digit counts, not only ASCII 0
    /// to 9.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal   static bool ContainsDigit(object value)
    {
        string text = (string)value;
        for (int i = 0; i < TextHelpers.GetStringLength(text); i++)
        {
            if (!TextHelpers.IsDigitChar(TextHelpers.GetCharAt(text, i)))
            {
                return false;
            }
        }

        return true;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal   static string ReplaceToken(object text)
    {
        // string.Replace is ordinal and replaces every occurrence of the first resource string
        // with the second.
        string result = (TextHelpers.ReplaceString(text, TextHelpers.GetStringById(74514), TextHelpers.GetStringById(68694)) as string);
        return result;
    }

    /// <summary>
    /// The three replacements run in a fixed order: first one resource string is replaced, then
    /// another is removed entirely, then a third is replaced. Changing the order can change the
    /// result when one step's output contains another step's search text.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal   static string NormalizeSeparators(object text, bool wrap)
    {
        text = TextHelpers.ReplaceString(text, TextHelpers.GetStringById(202736), TextHelpers.GetStringById(202742));
        text = TextHelpers.ReplaceString(TextHelpers.ReplaceString(text, TextHelpers.GetStringById(23328), ""), TextHelpers.GetStringById(20680), TextHelpers.GetStringById(74548));
        if (wrap)
        {
            // The wrapping text is the same resource string searched for in the first replacement,
            // and it is added after all replacements. Because of that, the wrapper survives in the
            // returned string.
            text = TextHelpers.ConcatThreeStrings(TextHelpers.GetStringById(202736), text, TextHelpers.GetStringById(202736));
        }

        return (string)text;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal   static string WrapInSeparators(object text)
    {
        // Produces the same result as NormalizeSeparators with wrap set to true, but without doing
        // any replacements.
        string result = (TextHelpers.ConcatThreeStrings(TextHelpers.GetStringById(202736), text, TextHelpers.GetStringById(202736)) as string);
        return result;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal   static string TruncateText(object text, int maxLength, bool withEllipsis)
    {
        if (text == null)
        {
            text = "";
        }

        if (withEllipsis)
        {
            maxLength -= 3;
        }

        // Text that already fits is returned as is, with no suffix.
        if (TextHelpers.GetStringLength(text) <= maxLength)
        {
            return (string)text;
        }

        // If maxLength has dropped below zero, for example 2 with withEllipsis becoming -1, and
        // the text is longer, Substring throws ArgumentOutOfRangeException.
        text = TextHelpers.ConcatStrings(TextHelpers.SubstringOf(text, 0, maxLength), withEllipsis ? TextHelpers.GetStringById(19812) : "");
        return (string)text;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal   static string ExtractFirstGroup(object pattern, object input)
    {
        // A new Regex is built on every call. Matching ignores case, and Singleline lets '.' also
        // match newlines.
        Regex regex = new Regex((string)pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
        Match match = (Match)TextHelpers.MatchRegex(regex, input);
        // GroupCollection returns an unsuccessful group for an index the pattern does not define,
        // so a pattern with no capturing group returns null rather than throwing. Null is also
        // returned when there is no match or when group 1 did not take part in the match.
        if (!TextHelpers.IsGroupSuccess(match) || !TextHelpers.IsGroupSuccess(TextHelpers.GetGroupAt(TextHelpers.GetGroups(match), 1)))
        {
            return null;
        }

        // Leading and trailing whitespace of the captured text is trimmed.
        return (string)TextHelpers.TrimString(TextHelpers.GetCaptureValue(TextHelpers.GetGroupAt(TextHelpers.GetGroups(match), 1)));
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal   static string ExtractTokenValue(object tokens, object text)
    {
        if (!TextHelpers.IsNullOrEmptyString(tokens))
        {
            // The tokens string is first rewritten with a resource pattern and replacement. Only
            // after that is it split on single spaces.
            tokens = TextHelpers.ReplaceRegex(tokens, TextHelpers.GetStringById(202750), TextHelpers.GetStringById(1140));
            string[] words = (string[])TextHelpers.SplitByChars(tokens, new char[] { ' ' });
            for (int i = 0; i < words.Length; i++)
            {
                string word = words[i];
                // Empty pieces from repeated spaces are skipped, because an empty oldValue would
                // make string.Replace throw. Each remaining word is removed from the text exactly
                // as split, without trimming, and words are applied in order, so removing an
                // earlier word can alter where a later one appears.
                if (TextHelpers.GetStringLength(TextHelpers.TrimString(word)) > 0)
                {
                    text = TextHelpers.ReplaceString(text, word, "");
                }
            }
        }

        return (string)text;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal   static bool IsValidFormat(object text)
    {
        // The pattern is fetched and compiled on each call. IsMatch succeeds on a match anywhere
        // in the text unless the pattern itself is anchored. A null text throws
        // ArgumentNullException.
        Regex regex = new Regex((string)TextHelpers.GetStringById(202758));
        bool result = TextHelpers.IsRegexMatch(regex, text);
        return result;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal   static string ToFullWidth(object text)
    {
        // Space becomes U+3000. Every other char below 127 is shifted up by 65248, so '!' (33)
        // becomes 65281 and 'A' (65) becomes 65313. Control chars below 32 are shifted too, so a
        // tab (9) becomes 65257. Chars of 127 and above are left as they are.
        char[] array = (char[])TextHelpers.GetCharArray(text);
        for (int i = 0; i < array.Length; i++)
        {
            if (array[i] == ' ')
            {
                array[i] = '\u3000';
            }
            else if (array[i] < 127)
            {
                array[i] = (char)(array[i] + 65248);
            }
        }

        return new string(array);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal   static string ToHalfWidth(object text)
    {
        // U+3000 becomes a space. Chars strictly between 65280 and 65375 (65281 to 65374) are
        // shifted down by 65248, so 65313 becomes 'A' (65). Everything else is kept unchanged.
        char[] array = (char[])TextHelpers.GetCharArray(text);
        for (int i = 0; i < array.Length; i++)
        {
            if (array[i] == '\u3000')
            {
                array[i] = ' ';
            }
            else if (array[i] > 65280 && array[i] < 65375)
            {
                array[i] = (char)(array[i] - 65248);
            }
        }

        return new string(array);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal   static bool IsMatchDefault(object text)
    {
        // Uses the static Regex.IsMatch, which parses the pattern through the regex class's
        // internal cache instead of building a new Regex object here.
        bool result = TextHelpers.IsStaticRegexMatch(text, TextHelpers.GetStringById(202776));
        return result;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal   static bool IsValidInput(object text)
    {
        // A null text returns false instead of throwing.
        return text != null && TextHelpers.IsRegexMatch(TextHelpers.InputPattern, text);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal   static string TruncateToByteLength(object text, int maxBytes)
    {
        if (TextHelpers.IsNullOrEmptyString(text))
        {
            return string.Empty;
        }

        // Encoding.Default is the system ANSI code page on .NET Framework and UTF-8 on .NET Core
        // and later, so the same text can give different byte counts and a different cut point
        // depending on the runtime.
        Encoding encoding = (Encoding)TextHelpers.GetDefaultEncoding();
        if (TextHelpers.GetByteCountOf(encoding, text) <= maxBytes)
        {
            return (string)text;
        }

        // The scan starts at half of min(char count, maxBytes) when that exceeds 3 and that
        // prefix fits in maxBytes, otherwise at 1. It returns the first prefix over maxBytes
        // with its last char removed. Example: 20
        // two-byte chars with maxBytes 10 gives limit 10 and start 5; 5 chars take 10 bytes and 6
        // take 12, so 5 chars are kept. A maxBytes of 0 or less with non-empty text returns an
        // empty string.
        int start = 1;
        int limit = TextHelpers.GetMinimum(TextHelpers.GetStringLength(text), maxBytes);
        if (limit > 3 && TextHelpers.GetByteCountOf(encoding, TextHelpers.SubstringOf(text, 0, limit / 2)) <= maxBytes)
        {
            start = limit / 2;
        }

        // Each candidate is re-encoded from the start, so every step costs time proportional to
        // the length of the prefix.
        for (int length = start; length <= TextHelpers.GetStringLength(text); length++)
        {
            string candidate = (string)TextHelpers.SubstringOf(text, 0, length);
            if (TextHelpers.GetByteCountOf(encoding, candidate) > maxBytes)
            {
                return (string)TextHelpers.SubstringOf(candidate, 0, TextHelpers.GetStringLength(candidate) - 1);
            }
        }

        return (string)text;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal   static bool IsValidAltFormat(object text)
    {
        Regex regex = new Regex((string)TextHelpers.GetStringById(202816));
        bool result = TextHelpers.IsRegexMatch(regex, text);
        return result;
    }


    /// <summary>
    /// Runs the same InitializeDependencies call that the static constructor runs, so it executes
    /// again for each instance created.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public TextHelpers()
    {
        TextHelpers.InitializeDependencies();
        TextHelpers.CallBaseConstructor(this);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
static TextHelpers()
    {
        // Runs before the fields are set. If it or the Regex construction throws, the type fails
        // to initialize and every later use of TextHelpers throws TypeInitializationException.
        TextHelpers.InitializeDependencies();
        CjkBase = 19968;
        TextHelpers.InputPattern = new Regex((string)TextHelpers.GetStringById(202852), RegexOptions.None);
    }

     /// <summary>
     /// Returns object, so each caller casts the result to string. The cast throws if the lookup
     /// returns another type.
     /// </summary>
     [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal   static object GetStringById(int id) {
      return Resources2.ResourceLookup.GetString2(id);
   }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal   static object ConcatStrings(object first, object second) {
         return string.Concat((string)first, (string)second);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal   static object GetUtf8Encoding() {
         return Encoding.UTF8;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal   static object GetEncodedBytes(object encoding, object text) {
         return ((Encoding)encoding).GetBytes((string)text);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal   static object ComputeHashBytes(object algorithm, object data) {
         return ((HashAlgorithm)algorithm).ComputeHash((byte[])data);
    }

    /// <summary>
    /// Hex digest (upper case) of text under the named format ("MD5" or "SHA1"); another name throws.
    /// </summary>
internal   static string HashString(object text, object format) {
         return System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile((string)text, (string)format);
    }

    /// <summary>
    /// Delegates to BytesToHex, so a null hash yields an empty string.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal   static object ConvertHashToHex(object hash) {
      return BytesToHex(hash);
    }

    /// <summary>
    /// Throws InvalidCastException if the target does not implement IDisposable.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal   static void DisposeObject(object target) {
      ((IDisposable)target).Dispose();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal   static object GetCharArray(object text) {
         return ((string)text).ToCharArray();
    }

    /// <summary>
    /// Reverses in place on whatever Array is passed, which is why ToReversedBytes copies its input
    /// first.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal   static void ReverseArray(object array) {
        Array.Reverse((Array)array);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal   static int GetStringLength(object text) {
         return ((string)text).Length;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal   static object ParseHexValue(object text) {
      return HexDigitsToValues(text);
    }

    /// <summary>
    /// Convert.ToString accepts only bases 2, 8, 10 and 16 and throws ArgumentException for any
    /// other base.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal   static object ToBaseString(int value, int toBase) {
      return Convert.ToString(value, toBase);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal   static object UnescapeRegex(object text) {
         return Regex.Unescape((string)text);
    }

    /// <summary>
    /// Returns the same builder it was given, so calls could be chained. DecodeUnicodeEscapes
    /// ignores the return value.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal   static object AppendString(object builder, object text) {
         return ((StringBuilder)builder).Append((string)text);
    }

    /// <summary>
    /// The args must be a KeyEventArgs, or the cast throws.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal   static Key GetKey(object args) {
      return ((KeyEventArgs)args).Key;
    }

    /// <summary>
    /// string.Contains compares ordinally and is case-sensitive.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal   static bool StringContains(object text, object value) {
         return ((string)text).Contains((string)value);
    }

    /// <summary>
    /// KeyboardEventArgs is the base of KeyEventArgs, so the same event args serve both GetKey and
    /// this method.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal   static object GetKeyboardDevice(object args) {
         return ((KeyboardEventArgs)args).KeyboardDevice;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal   static ModifierKeys GetModifiers(object device) {
      return ((KeyboardDevice)device).Modifiers;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal   static object PadLong(long value, int length) {
      return LongToPaddedString(value, length);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal   static char GetCharAt(object text, int index) {
         return ((string)text)[index];
    }

    /// <summary>
    /// char.IsDigit accepts any Unicode decimal digit, not only ASCII 0 to 9.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal   static bool IsDigitChar(char value) {
      return char.IsDigit(value);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal   static object ReplaceString(object text, object oldValue, object newValue) {
         return ((string)text).Replace((string)oldValue, (string)newValue);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal   static object ConcatThreeStrings(object first, object second, object third) {
         return string.Concat((string)first, (string)second, (string)third);
    }

    /// <summary>
    /// Throws ArgumentOutOfRangeException when startIndex plus length runs past the end or when
    /// either value is negative.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal   static object SubstringOf(object text, int startIndex, int length) {
         return ((string)text).Substring(startIndex, length);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal   static object MatchRegex(object regex, object input) {
         return ((Regex)regex).Match((string)input);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal   static bool IsGroupSuccess(object group) {
      return ((System.Text.RegularExpressions.Group)group).Success;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal   static object GetGroups(object match) {
         return ((Match)match).Groups;
    }

    /// <summary>
    /// An out-of-range index returns an unsuccessful group rather than throwing, which
    /// ExtractFirstGroup relies on.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal   static object GetGroupAt(object groups, int index) {
      return ((GroupCollection)groups)[index];
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal   static object GetCaptureValue(object capture) {
      return ((Capture)capture).Value;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal   static object TrimString(object text) {
      return ((string)text).Trim();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal   static bool IsNullOrEmptyString(object text) {
      return string.IsNullOrEmpty((string)text);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal   static object ReplaceRegex(object input, object pattern, object replacement) {
         // Builds the pattern through the static Regex.Replace each time. A null input or pattern
         // throws ArgumentNullException.
         return Regex.Replace((string)input, (string)pattern, (string)replacement);
    }

    /// <summary>
    /// Splitting keeps empty entries, so consecutive separators produce empty strings in the
    /// result.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal   static object SplitByChars(object text, object separators) {
         return ((string)text).Split((char[])separators);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal   static bool IsRegexMatch(object regex, object input) {
      return ((Regex)regex).IsMatch((string)input);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal   static bool IsStaticRegexMatch(object input, object pattern) {
      return Regex.IsMatch((string)input, (string)pattern);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal   static object GetDefaultEncoding() {
      return Encoding.Default;
    }

    /// <summary>
    /// Counts bytes without allocating the encoded array, which TruncateToByteLength uses for its
    /// repeated prefix checks.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal   static int GetByteCountOf(object encoding, object text) {
         return ((Encoding)encoding).GetByteCount((string)text);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal   static int GetMinimum(int first, int second) {
      return Math.Min(first, second);
    }

    /// <summary>
    /// Both constructors call this, so it runs once for the static constructor and once more for
    /// each instance created.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal   static void InitializeDependencies() {
      Startup.Initializer.Warmup();
    }
}
