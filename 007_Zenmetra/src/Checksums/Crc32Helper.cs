/*
 * Computes a CRC-32 checksum of a string's UTF-8 bytes and returns it as text. One SharpZipLib
 * Crc32 object, created in the static constructor, is shared by every call. ComputeCrcString
 * resets it, feeds it the encoded bytes, reads its value and formats that value with a format
 * string fetched from the resource table. Each small wrapper method casts its object arguments and
 * makes a single library call.
 */
#pragma warning disable 114, 108, 414, 436

namespace Checksums
{
    internal partial class Crc32Helper
    {
        // The base-constructor call, moved into a helper by the obfuscation; C# makes it implicitly.
        private static void CallBaseConstructor(object instance) { }
        /// <summary>
        /// Holds one running checksum for the whole class, so its contents are meaningful only
        /// between a reset and the following read inside ComputeCrcString.
        /// </summary>
        private static object crc;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal Crc32Helper()
        {
            EnsureInitialized();
            CallBaseConstructor(this);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string ComputeCrcString(object text)
        {
            // Reset has to come before Update; without it the checksum would continue from the
            // bytes of the previous string.
            ResetCrc(crc);
            // A null text makes Encoding.GetBytes throw ArgumentNullException. An empty string
            // adds no bytes, so the checksum stays at its reset value of 0.
            UpdateCrc(crc, GetBytes(GetUtf8Encoding(), text));
            // Value is a long that carries the unsigned 32-bit checksum, so it lies between 0 and
            // 4294967295 and is never negative.
            long value = GetCrcValue(crc);
            string d = value.ToString((System.String)LookupText(59644));
            return d;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static Crc32Helper()
        {
            EnsureInitialized();
            // Created after EnsureInitialized has run, and reused by every later ComputeCrcString
            // call.
            crc = new ICSharpCode.SharpZipLib.Checksum.Crc32();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void EnsureInitialized()
        {
            Startup.Initializer.Warmup();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void ResetCrc(object c)
        {
            ((ICSharpCode.SharpZipLib.Checksum.Crc32)c).Reset();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetUtf8Encoding()
        {
            return System.Text.Encoding.UTF8;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetBytes(object c, object d)
        {
            return ((System.Text.Encoding)c).GetBytes((System.String)d);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void UpdateCrc(object c, object d)
        {
            ((ICSharpCode.SharpZipLib.Checksum.Crc32)c).Update((System.Byte[])d);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static long GetCrcValue(object c)
        {
            return ((ICSharpCode.SharpZipLib.Checksum.Crc32)c).Value;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object LookupText(int c)
        {
            return Resources2.ResourceLookup.GetString2(c);
        }
    }
}
