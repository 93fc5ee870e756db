using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using System.IO;

namespace Iris.DalroTo.RegistryUtils
{
    /// <summary>
    /// Static registry helpers; the string extension overloads read and write under HKLM, prefixed
    /// with KEY_ROOT.
    /// </summary>
    public static class RegistryEx
    {
        #region Constant Definitions
        /// <summary>
        /// For readability of code.
        /// </summary>
        internal const bool OPEN_AS_READ_ONLY = false;

        /// <summary>
        /// For readability of code.
        /// </summary>
        internal const bool OPEN_AS_WRITABLE = true;

        #endregion
        /// <summary>
        /// Empty until SetKeyRoot is called; the parameterless string extensions throw
        /// InvalidOperationException while it is null or empty.
        /// </summary>
        internal static string KEY_ROOT = string.Empty;
        #region Common Microsoft Hives
        /// <summary>
        /// The HKEY_LOCAL_MACHINE hive - get the local machine's registry hive.
        /// </summary>
        public static readonly RegistryKey HKLM = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default);

        /// <summary>
        /// The HKEY_CURRENT_USER hive.
        /// </summary>
        public static readonly RegistryKey HKCU = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Default);

        /// <summary>
        /// The HKEY_CLASSES_ROOT hive.
        /// </summary>
        public static readonly RegistryKey HKCR = RegistryKey.OpenBaseKey(RegistryHive.ClassesRoot, RegistryView.Default);

        /// <summary>
        /// The HKEY_USERS hive.
        /// </summary>
        public static readonly RegistryKey HKU = RegistryKey.OpenBaseKey(RegistryHive.Users, RegistryView.Default);

        /// <summary>
        /// The HKEY_CURRENT_CONFIG hive.
        /// </summary>
        public static readonly RegistryKey HKCC = RegistryKey.OpenBaseKey(RegistryHive.CurrentConfig, RegistryView.Default);
        #endregion

        public static IRegistryEx GetRegistryManager()
        {
            return new RegistryManager();
        }

        #region Key helpers
        public static void SetKeyRoot(string keyRoot)
        {
            KEY_ROOT = keyRoot;
        }

        /// <summary>
        /// Prefixes the configured root, e.g. root "Software\Tool" and key "Opt\Level" give
        /// "Software\Tool\Opt\Level".
        /// </summary>
        public static string GetFullKey(this string key)
        {
            return CombineKey(key, KEY_ROOT);
        }

        /// <summary>
        /// Does the specified registry key exist.
        /// </summary>
        /// <param name="hive">The registry hive.</param>
        /// <param name="key">The key being queried.</param>
        /// <returns></returns>
        public static bool DoesRegistryKeyExist(RegistryKey hive, string key)
        {
            if (hive == null) throw new ArgumentNullException("hive");
            if (string.IsNullOrEmpty(key)) throw new ArgumentNullException("key");

            bool found = false;
            using (var regKey = hive.OpenSubKey(key, OPEN_AS_READ_ONLY))
            {
                found = (regKey != null);
            }
            return found;
        }

        /// <summary>
        /// Does the specified registry value exist
        /// </summary>
        /// <param name="keyValueName">Name of the key and the value being queried, key and value name is delimited with '\' where the right most item is the value name.</param>
        /// <returns></returns>
        public static bool DoesRegistryValueExist(this string keyValueName)
        {
            if (string.IsNullOrEmpty(KEY_ROOT))
                throw new InvalidOperationException("RegistryEx.KEY_ROOT needs to be set before this method can be used");
            return DoesRegistryValueExist(RegistryEx.HKLM, keyValueName.GetFullKey());
        }

        /// <summary>
        /// Does the specified registry value exist
        /// </summary>
        /// <param name="hive">The registry hive.</param>
        /// <param name="keyValueName">Name of the key and the value being queried, key and value name is delimited with '\' where the right most item is the value name.</param>
        /// <returns></returns>
        public static bool DoesRegistryValueExist(RegistryKey hive, string keyValueName)
        {
            if (hive == null) throw new ArgumentNullException("hive");
            if (String.IsNullOrEmpty(keyValueName)) throw new ArgumentNullException("keyValueName");

            bool found = false;

            // The part after the last backslash is the value name and the rest is the key, so a
            // name without a backslash makes GetParentKey throw.
            using (var regKey = hive.OpenSubKey(keyValueName.GetParentKey(), OPEN_AS_READ_ONLY))
            {
                if (regKey != null)
                {
                    // A null default lets a missing value be told apart from an existing one.
                    var valueObj = regKey.GetValue(keyValueName.GetValueName(), null);
                    found = (valueObj != null);
                }
            }
            return found;
        }
        #endregion

        #region GetRegistryValueString
        /// <summary>
        /// Get the specified registry value as string.
        /// </summary>
        /// <param name="key">The key being queried, key and value name is delimited with '\' where the right most item is the value name.</param>
        public static string GetRegistryValueString(this string key)
        {
            if (string.IsNullOrEmpty(KEY_ROOT))
                throw new InvalidOperationException("RegistryEx.KEY_ROOT needs to be set before this method can be used");
            return GetRegistryValueString(RegistryEx.HKLM, key.GetFullKey());
        }

        /// <summary>
        /// Get the specified registry value as string.
        /// </summary>
        /// <param name="key">The key being queried, key and value name is delimited with '\' where the right most item is the value name.</param>
        /// <param name="defaultValue">The value to be returned if the key/value pair is not found.</param>
        public static string GetRegistryValueString(this string key, string defaultValue)
        {
            string returnValue = defaultValue;
            var fullKey = key.GetFullKey();
            if (DoesRegistryValueExist(RegistryEx.HKLM, fullKey))
            {
                returnValue = RegistryEx.GetRegistryValueString(RegistryEx.HKLM, fullKey);
            }
            return returnValue;
        }

        /// <summary>
        /// Get the specified registry value as string.
        /// </summary>
        /// <param name="hive">The registry hive.</param>
        /// <param name="key">The key being queried, key and value name is delimited with '\' where the right most item is the value name.</param>
        public static string GetRegistryValueString(RegistryKey hive, string key)
        {
            if (hive == null) throw new ArgumentNullException("hive");
            if (string.IsNullOrEmpty(key)) throw new ArgumentNullException("key");

            string returnValue = String.Empty;

            // Existence is checked first so a missing key raises InvalidDataException naming the
            // hive and key rather than returning the default.
            var keyname = key.GetParentKey();

            if (DoesRegistryKeyExist(hive, keyname))
            {
                using (var regKey = hive.OpenSubKey(keyname, OPEN_AS_READ_ONLY))
                {
                    // A missing value inside an existing key returns an empty string; a value of a
                    // non-string kind makes the cast throw.
                    returnValue = (string)regKey.GetValue(key.GetValueName(), String.Empty);
                }
            }
            else
            {
                throw new InvalidDataException(HiveKeyMessage(hive, keyname, "Failed to find expected key"));
            }
            return returnValue;

        }
        #endregion

        #region SetRegistryValue
        /// <summary>
        /// Sets the registry value.
        /// </summary>
        /// <param name="hive">The registry hive.</param>
        /// <param name="key">The registry key.</param>
        /// <param name="value">The value.</param>
        /// <param name="canCreateKey">Allow key creation if the key is not detected.</param>
        public static void SetRegistryValue(RegistryKey hive, string key, string value, bool canCreateKey)
        {
            if (hive == null)
                throw new ArgumentNullException("hive");
            if (String.IsNullOrEmpty(key))
                throw new ArgumentNullException("key");
            if (value == null)
                throw new ArgumentNullException("value");

            SetRegistryValueObject(hive, key, value, canCreateKey);
        }

        public static void SetRegistryValue(this string key, string value, bool canCreateKey = true)
        {
            if (string.IsNullOrEmpty(KEY_ROOT))
                throw new InvalidOperationException("RegistryEx.KEY_ROOT needs to be set before this method can be used");
            SetRegistryValueObject(RegistryEx.HKLM, key.GetFullKey(), value, canCreateKey);
        }
        #endregion


        #region Read and Write boxed Types
        /// <summary>
        /// Get the specified registry value as an object
        /// </summary>
        /// <param name="hive">The registry hive.</param>
        /// <param name="key">The key being queried, key and value name is delimited with '\' where the right most item is the value name.</param>
        internal static object GetRegistryValueObject(RegistryKey hive, string key)
        {
            if (hive == null) throw new ArgumentNullException("hive");
            if (string.IsNullOrEmpty(key)) throw new ArgumentNullException("key");

            object returnValue = null;

            var keyname = key.GetParentKey();
            if (DoesRegistryKeyExist(hive, keyname))
            {
                using (var regKey = hive.OpenSubKey(keyname, OPEN_AS_READ_ONLY))
                {
                    // A missing value comes back as String.Empty, not null.
                    returnValue = regKey.GetValue(key.GetValueName(), String.Empty);
                }

            }
            else
            {
                throw new InvalidDataException(HiveKeyMessage(hive, keyname, "Failed to find expected key"));
            }

            return returnValue;
        }

        /// <summary>
        /// Sets the registry value object; value can be a primitive type or a class.
        /// </summary>
        /// <param name="hive">The registry hive.</param>
        /// <param name="key">The registry key.</param>
        /// <param name="value">The value.</param>
        /// <param name="canCreateKey">Allow key creation if the key is not detected.</param>
        internal static void SetRegistryValueObject(RegistryKey hive, string key, object value, bool canCreateKey)
        {
            if (hive == null)
                throw new ArgumentNullException("hive");
            if (String.IsNullOrEmpty(key))
                throw new ArgumentNullException("key");
            if (value == null)
                throw new ArgumentNullException("value");

            var keyName = key.GetParentKey();
            var valueName = key.GetValueName();

            // With canCreateKey false, a missing parent key is an error; otherwise the path is
            // built one level at a time below.
            bool keyExists = DoesRegistryKeyExist(hive, keyName);
            
            if (!canCreateKey && !keyExists)
            {
                throw new InvalidDataException(HiveKeyMessage(hive, keyName, String.Format("Unable to set value [{0}]. Failed to find expected", value)));
            }

            if (keyExists)
            {
                RegistryKey regKey = null;
                try
                {
                    regKey = hive.OpenSubKey(keyName, OPEN_AS_WRITABLE);

                    regKey.SetValue(valueName, value);

                    // Setting regKey to null after a successful close stops the finally block
                    // closing it a second time.
                    regKey.Close(); regKey = null;
                }
                finally
                {
                    if (regKey != null) regKey.Close();
                    
                }
            }
            else
            {
                //  We're creating the key tree AND setting the value all in one go
                var parts = keyName.Split('\\');

                // The first path segment must already exist; it is opened rather than created, and
                // a missing one throws.
                string baseLevel = parts[0];

                var regKeys = new List<RegistryKey>();
                RegistryKey regKey = null;
                try
                {
                    regKey = hive.OpenSubKey(baseLevel, OPEN_AS_WRITABLE);
                    if (regKey != null)
                    {
                        regKeys.Add(regKey);
                        int regKeysPosition = 0;

                        foreach (var part in parts.Skip(1))
                        {
                            // Each level is opened writable if present and created only when
                            // absent, so existing keys along the path are reused.
                            var newKey = regKeys[regKeysPosition].OpenSubKey(part, OPEN_AS_WRITABLE);
                            if (newKey != null)
                            {
                                regKeys.Add(newKey);
                                regKeysPosition++;
                            }
                            else
                            {
                                newKey = regKeys[regKeysPosition].CreateSubKey(part);
                                if (newKey != null)
                                {
                                    regKeys.Add(newKey);
                                    regKeysPosition++;
                                }
                                else
                                {
                                    throw new InvalidDataException(HiveKeyMessage(regKeys[regKeysPosition], part, String.Format("Failed to create key [{0}]", part)));
                                }
                            }
                        }
                        // Set the value only after you have created any new keys that are required
                        regKeys[regKeysPosition].SetValue(valueName, value);

                        // Keys are closed deepest first; on an exception the finally block closes
                        // them.
                        regKeys.Reverse();
                        foreach (var item in regKeys)
                        {
                            item.Close();
                        }
                    }
                    else
                    {
                        throw new InvalidDataException(HiveKeyMessage(hive, baseLevel, String.Format("Failed to find expected registry key {0}.", baseLevel)));
                    }
                }
                finally
                {
                    // regKey is the first entry in regKeys, so this closes it too.
                    foreach (var item in regKeys) item.Close();
                }
            }
        }
        #endregion

        #region Registry Hierarchy walker

        /// <summary>
        /// Recursively walks the given node and returns the name of each key and value.
        /// </summary>
        /// <param name="hive">The registry hive.</param>
        /// <param name="rootNode">The root node to start from, key and value name is delimited with '\' where the right most item is the value name.</param>
        public static IEnumerable<string> WalkKeys(RegistryKey hive, string rootNode)
        {
            if (hive == null) throw new ArgumentNullException("hive");
            if (String.IsNullOrEmpty(rootNode)) throw new ArgumentNullException("rootNode");

            var keys = new List<string>();
            // A missing root throws rather than returning an empty list.
            if (DoesRegistryKeyExist(hive, rootNode))
            {
                using (var parentKey = hive.OpenSubKey(rootNode, OPEN_AS_READ_ONLY))
                {
                    RegistryEx.WalkTree(parentKey, keys);
                }
            }
            else
            {
                throw new InvalidDataException(HiveKeyMessage(hive, rootNode, "Failed to find expected key"));
            }
            return keys;
        }

        /// <summary>
        /// Lists only the values directly under regKey, each as its full path, without descending
        /// into subkeys.
        /// </summary>
        public static IEnumerable<string> WalkKeyValues(RegistryKey regKey)
        {
            var keyValues = new List<string>();
            if (regKey.ValueCount > 0)
            {
                keyValues.AddRange(regKey.GetValueNames().Select(v => v.CombineKey(regKey.Name)));
            }
            return keyValues;
        }

        /// <summary>
        /// Recursive walk of the registry key, adding the name of each key and value to the list
        /// </summary>
        /// <param name="regKey">The RegistryKey being walked.</param>
        /// <param name="keys">The list that receives the names of each key and value being enumerated.</param>
        private static void WalkTree(RegistryKey regKey, List<string> keys)
        {

            // Output order is depth first: a key's full name, then its values, then each subkey in
            // turn.
            keys.Add(regKey.Name);

            if (regKey.ValueCount > 0)
            {
                keys.AddRange(regKey.GetValueNames().Select(v => v.CombineKey(regKey.Name)));
            }

            if (regKey.SubKeyCount > 0)
            {
                foreach (var key in regKey.GetSubKeyNames())
                {
                    using (var subKey = regKey.OpenSubKey(key, OPEN_AS_READ_ONLY))
                    {
                        WalkTree(subKey, keys);
                    }
                }
            }
        }
        #endregion
        #region String extensions
        public static string CombineKey(this string key, string parent)
        {
            // The argument order is (child, parent) but the output puts the parent first:
            // "Tool".CombineKey("Software") gives "Software\Tool".
            return String.Format(@"{0}\{1}", parent, key);
        }
        public static string StripHive(this string key)
        {
            // With no backslash IndexOf returns -1, so inx is 0 and the whole string is returned
            // unchanged.
            int inx = key.IndexOf('\\') + 1;
            return key.Substring(inx);
        }

        public static string GetParentKey(this string keyValueName)
        {
            var index = keyValueName.LastIndexOf('\\');
            // A path with no backslash makes index -1, and Substring throws
            // ArgumentOutOfRangeException.
            return keyValueName.Substring(0, index);
        }

        public static string GetValueName(this string keyValueName)
        {
            // With no backslash the whole string is treated as the value name.
            var index = keyValueName.LastIndexOf('\\');
            return keyValueName.Substring(index + 1);
        }
        #endregion


        private static string HiveKeyMessage(RegistryKey hive, string key, string action)
        {
            // The hive's ToString gives its name, e.g. "HKEY_LOCAL_MACHINE", placed in front of
            // the key.
            return String.Format(@"{0} registry key {1}\{2}", action, hive, key);
        }

        #region Registry helpers
        public static void DeleteRegistryValue(RegistryKey hive, string key)
        {
            if (hive == null) throw new ArgumentNullException("hive");
            if (string.IsNullOrEmpty(key)) throw new ArgumentNullException("key");

            RegistryKey regKey = null;
            try
            {
                // Opened writable because DeleteValue needs write access; a missing value makes
                // DeleteValue throw.
                regKey = hive.OpenSubKey(key.GetParentKey(), OPEN_AS_WRITABLE);
                regKey.DeleteValue(key.GetValueName());
                regKey.Close();
                regKey = null;
            }
            finally
            {
                if (regKey != null) regKey.Close();
            }
        }

        public static void DeleteRegistryKey(RegistryKey hive, string key)
        {
            if (hive == null) throw new ArgumentNullException("hive");
            if (string.IsNullOrEmpty(key)) throw new ArgumentNullException("key");

            RegistryKey regKey = null;
            try
            {
                regKey = hive.OpenSubKey(key.GetParentKey(), OPEN_AS_WRITABLE);
                // The last path segment is taken as the subkey name, and the whole subtree below
                // it is deleted.
                regKey.DeleteSubKeyTree(key.GetValueName());
                regKey.Close();
                regKey = null;
            }
            finally
            {
                if (regKey != null) regKey.Close();
            }
        }

        public static void CloneRegistryKey(RegistryKey hive, string sourceKey, string destinationKey)
        {
            if (hive == null) throw new ArgumentNullException("hive");
            if (string.IsNullOrEmpty(sourceKey)) throw new ArgumentNullException("sourceKey");
            if (string.IsNullOrEmpty(destinationKey)) throw new ArgumentNullException("destinationKey");

            RegistryKey source = null;
            RegistryKey dest = null;
            RegistryKey srcParent = null;
            try
            {
                // The destination is created as a sibling of the source: only the last segment of
                // destinationKey is used, and its own parent path is ignored.
                srcParent = hive.OpenSubKey(sourceKey.GetParentKey(), OPEN_AS_WRITABLE);
                // CreateSubKey opens an existing key, so copying into an existing destination
                // merges values, overwriting any with the same name.
                dest = srcParent.CreateSubKey(destinationKey.GetValueName());

                source = srcParent.OpenSubKey(sourceKey.GetValueName());

                RegistryEx.RecurseCopyKey(source, dest);

                source.Close();
                dest.Close();
                srcParent.Close();

                source = null;
                dest = null;
                srcParent = null;
            }
            finally
            {
                if (srcParent != null) srcParent.Close();
                if (dest != null) dest.Close();
                if (source != null) source.Close();
            }
        }


        /// <summary>
        /// Copies values with their original RegistryValueKind so types such as DWORD and
        /// multi-string keep their kind, then recurses into each subkey.
        /// </summary>
        static private void RecurseCopyKey(RegistryKey sourceKey, RegistryKey destKey)
        {
            foreach (String valueName in sourceKey.GetValueNames())
            {
                // Read unexpanded, so an expandable string keeps its %variable% references.
                Object objValue = sourceKey.GetValue(valueName, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
                RegistryValueKind valKind = sourceKey.GetValueKind(valueName);
                destKey.SetValue(valueName, objValue, valKind);
            }

            foreach (String sourceSubKeyName in sourceKey.GetSubKeyNames())
            {
                RegistryKey sourceSubKey = null;
                RegistryKey destSubKey = null;
                try
                {
                    sourceSubKey = sourceKey.OpenSubKey(sourceSubKeyName, OPEN_AS_READ_ONLY);
                    destSubKey = destKey.CreateSubKey(sourceSubKeyName);

                    RecurseCopyKey(sourceSubKey, destSubKey);

                    destSubKey.Close();
                    sourceSubKey.Close();

                    destSubKey = null;
                    sourceSubKey = null;
                }
                finally
                {
                    if (destSubKey != null) destSubKey.Close();
                    if (sourceSubKey != null) sourceSubKey.Close();
                }
            }
        }
        #endregion

    }

    /// <summary>
    /// Instance wrapper over RegistryEx behind IRegistryEx; every member forwards to the static
    /// helpers and shares the same hive objects.
    /// </summary>
    class RegistryManager : IRegistryEx
    {
        public RegistryKey HKLM { get { return RegistryEx.HKLM; } }

        public RegistryKey HKCU { get { return RegistryEx.HKCU; } }

        public RegistryKey HKCR { get { return RegistryEx.HKCR; } }

        public RegistryKey HKU { get { return RegistryEx.HKU; } }

        public RegistryKey HKCC { get { return RegistryEx.HKCC; } }

        public bool DoesRegistryKeyExist(RegistryKey hive, string key)
        {
            return RegistryEx.DoesRegistryKeyExist(hive, key);
        }

        public bool DoesRegistryValueExist(RegistryKey hive, string keyValueName)
        {
            return RegistryEx.DoesRegistryValueExist(hive, keyValueName);
        }

        public string GetRegistryValueString(RegistryKey hive, string key)
        {
            return RegistryEx.GetRegistryValueString(hive, key);
        }

        public void SetRegistryValue(RegistryKey hive, string key, string value, bool canCreateKey)
        {
            RegistryEx.SetRegistryValue(hive, key, value, canCreateKey);
        }

        public IEnumerable<string> WalkKeys(RegistryKey hive, string rootNode)
        {
            return RegistryEx.WalkKeys(hive, rootNode);
        }

        public void DeleteRegistryValue(RegistryKey hive, string key)
        {
            RegistryEx.DeleteRegistryValue(hive, key);
        }

        public void DeleteRegistryKey(RegistryKey hive, string key)
        {
            RegistryEx.DeleteRegistryKey(hive, key);
        }

        public void CloneRegistryKey(RegistryKey hive, string sourceKey, string destinationKey)
        {
            RegistryEx.CloneRegistryKey(hive, sourceKey, destinationKey);
        }

        public IEnumerable<string> WalkKeyValues(RegistryKey regKey)
        {
            return RegistryEx.WalkKeyValues(regKey);
        }

        /// <summary>
        /// Returns the default only when the value is missing; a missing key is caught by the
        /// existence check and never throws here.
        /// </summary>
        public string GetRegistryValueString(RegistryKey hive, string key, string defaultValue)
        {
            string returnValue = defaultValue;
            if (DoesRegistryValueExist(hive, key))
            {
                returnValue = RegistryEx.GetRegistryValueString(hive, key);
            }
            return returnValue;
        }

        public object GetRegistryValueObject(RegistryKey hive, string key)
        {
            return RegistryEx.GetRegistryValueObject(hive, key);
        }

        public object GetRegistryValueObject(RegistryKey hive, string key, object defaultValue)
        {
            object returnValue = defaultValue;
            if (DoesRegistryValueExist(hive, key))
            {
                returnValue = RegistryEx.GetRegistryValueObject(hive, key);
            }
            return returnValue;
        }

        public void SetRegistryValueObject(RegistryKey hive, string key, object value, bool canCreateKey)
        {
            RegistryEx.SetRegistryValueObject(hive, key, value, canCreateKey);
        }
    }
}
