/*
 * Keeps a per-machine identifier in a writable key under HKEY_LOCAL_MACHINE. The value is stored
 * DES-encrypted and decrypted on each read. When the value is absent or cannot be decrypted, a
 * fresh GUID takes its place and is written back. Callers receive only an MD5 hash of the
 * identifier. Key names, the value name and the GUID format string all come from the numbered
 * resource lookup.
 */
using System;
using System.Reflection;
using log4net;
using Microsoft.Win32;
using Zenmetra.Utility;

namespace MachineCodeStore
{
    internal class RegistryMachineCode
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Reads the identifier stored for this machine, creating and storing a new one when it is missing or unreadable, and returns its hash.
        /// </summary>
        public static string GetMachineCode()
        {
            string valueName = LoadString(21386);
            RegistryKey root = Registry.LocalMachine;
            // The key is opened writable because the identifier may have to be written back under
            // the subkey below.
            RegistryKey parentKey = root.OpenSubKey(LoadString(21402), true);
            // CreateSubKey opens the subkey if it exists and creates it otherwise, so the read
            // below works on first run too.
            RegistryKey appKey = parentKey.CreateSubKey(LoadString(21422));
            object stored = appKey.GetValue(valueName);

            string code;
            if (stored != null)
            {
                try
                {
                    code = (string)Security.DecryptDES(stored.ToString());
                }
                catch
                {
                    // Any decryption or cast failure discards the stored value and overwrites it,
                    // so the machine gets a new identifier and a different hash.
                    code = Guid.NewGuid().ToString();
                    appKey.SetValue(valueName, Security.EncryptDES(code));
                }
            }
            else
            {
                code = Guid.NewGuid().ToString();
                appKey.SetValue(valueName, Security.EncryptDES(code));
            }

            // The hash is taken from the plain GUID text, so the same stored value always yields
            // the same code.
            return (string)Security.GetMD5String(code);
        }

        public static string NewGuidString()
        {
            return Guid.NewGuid().ToString(LoadString(20746));
        }

        private static string LoadString(int id)
        {
            return (string)Resources2.ResourceLookup.GetString2(id);
        }
    }
}
