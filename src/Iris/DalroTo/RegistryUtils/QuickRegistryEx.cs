using System;
using System.Collections.Generic;
using System.Security.AccessControl;
using Microsoft.Win32;

namespace Iris.DalroTo.RegistryUtils
{
   /// <summary>
   /// This is a quick registry management class being used to manage the Windows-OS Registry.
   /// Used for a console/window application to identify the .NET frameworks installed
   /// </summary>
   public class QuickRegistryEx : IRegistryEx
   {
      /// <summary>
      /// Type names returned by ValueKind are compared against these strings, which match the
      /// lower-cased RegistryValueKind names for DWord, String, Binary and MultiString.
      /// </summary>
      public static class RegistryValues
      {
         public const string VALUE_STRING = "string";
         public const string VALUE_BINARY = "binary";
         public const string VALUE_SZ = "multistring";
         public const string VALUE_DWORD = "dword";

         /// <summary>
         /// The per-type defaults all share this one placeholder string.
         /// </summary>
         public const string VALUE_STRING_DEF = "***STRING-DEFAULT-VALUE***";
         public const string VALUE_BINARY_DEF = VALUE_STRING_DEF;
         public const string VALUE_SZ_DEF = VALUE_STRING_DEF;
         public const string VALUE_DWORD_DEF = VALUE_STRING_DEF;
      }

      /// <summary>
      /// Get the Registry Manager interface
      /// </summary>
      /// <returns></returns>
      public static IRegistryEx GetRegistryManager()
      {
         // Each call builds a new instance; the class keeps no state of its own.
         return new QuickRegistryEx();
      }

      #region Properties

      /// <summary>
      /// HKLM configuration access helper
      /// </summary>
      public RegistryKey HKLM
      {
         // The property returns the shared root key, so callers should not close it.
         get { return Registry.LocalMachine; }
      }

      /// <summary>
      /// HKCU configuration access helper
      /// </summary>
      public RegistryKey HKCU
      {
         get { return Registry.CurrentUser; }
      }

      /// <summary>
      /// HKCR configuration access helper
      /// </summary>
      public RegistryKey HKCR
      {
         get { return Registry.ClassesRoot; }
      }

      /// <summary>
      /// HKU configuration access helper
      /// </summary>
      public RegistryKey HKU
      {
         get { return Registry.Users; }
      }

      /// <summary>
      /// HKCC configuration access helper
      /// </summary>
      public RegistryKey HKCC
      {
         get { return Registry.CurrentConfig; }
      }

      #endregion
      
      /// <summary>
      /// Verify if a registry key exists.
      /// </summary>
      /// <param name="hive">Registry hive</param>
      /// <param name="key">Registry key</param>
      /// <returns>true - registry key exists. false - otherwise</returns>
      public bool DoesRegistryKeyExist(RegistryKey hive, string key)
      {
         // The subkey is opened only to test that it exists and is closed again straight away.
         RegistryKey registryKey = hive.OpenSubKey(key);
         bool retVal = null != registryKey;
         if (retVal)
         {
            registryKey.Close();
         }
         return retVal;
      }

      /// <summary>
      /// Verify if a registry key-value (string) exists.
      /// </summary>
      /// <param name="hive">Registry hive</param>
      /// <param name="keyValueName">Registry key name</param>
      /// <returns>true - registry key exists. false - otherwise</returns>
      public bool DoesRegistryValueExist(RegistryKey hive, string keyValueName)
      {
         // A value holding an empty string is reported as not existing, the same as a missing one.
         string value = GetRegistryValueString(hive, keyValueName);
         return !string.IsNullOrEmpty(value);
      }

      /// <summary>
      /// Return the registry key-value
      /// </summary>
      /// <param name="hive">Registry hive</param>
      /// <param name="key">Key path</param>
      /// <returns></returns>
      public string GetRegistryValueString(RegistryKey hive, string key)
      {
         return GetRegistryValueString(hive, key, string.Empty);
      }

      /// <summary>
      /// Return the registry key-value
      /// </summary>
      /// <param name="hive">Registry hive</param>
      /// <param name="key">Key path</param>
      /// <param name="defaultValue">Default value</param>
      /// <returns></returns>
      public string GetRegistryValueString(RegistryKey hive, string key, string defaultValue)
      {
         try
         {
            object valueObject = hive.GetValue(key);
            if (null != valueObject)
            {
               // The value type is looked up through ValueKind, which takes the handle number of
               // the key as a hive id.
               switch (ValueKind((RegistryHive)(int)hive.Handle.DangerousGetHandle(), key))
               {
                  case RegistryValues.VALUE_DWORD:
                     return ((int)valueObject).ToString();

                  case RegistryValues.VALUE_STRING: return ((string)valueObject);

                  case RegistryValues.VALUE_BINARY:
                     string value = string.Empty;
                     foreach (byte item in (byte[])valueObject)
                     {
                        // Each byte becomes one char, so the bytes 0x48 0x69 give "Hi".
                        value += (char)item;
                     }
                     return value;

                  case RegistryValues.VALUE_SZ:
                     string valueSz = string.Empty;
                     foreach (string item in (string[])valueObject)
                     {
                        // Parts are joined with a space and a trailing one remains: {"a","b"}
                        // gives "a b ".
                        valueSz += item + " ";
                     }
                     return valueSz;
               }
            }
         }
         catch (Exception) { throw; }

         // Also returned for value types none of the cases above handle.
         return defaultValue;
      }

      /// <summary>
      /// Set the registry key-value (string)
      /// </summary>
      /// <param name="hive">Registry hive</param>
      /// <param name="key">Key path</param>
      /// <param name="value">Key value - string</param>
      /// <param name="canCreateKey">Create the registry path if it does not exist</param>
      public void SetRegistryValue(RegistryKey hive, string key, string value, bool canCreateKey)
      {
         try
         {
            // With canCreateKey true the path is created; otherwise it is opened writable, and a
            // missing path means nothing is written.
            RegistryKey keyHive = canCreateKey ? hive.CreateSubKey(key) : hive.OpenSubKey(key, true);
            if (null != keyHive)
            {
               // The value is stored under the same name as the subkey path it was written into.
               keyHive.SetValue(key, value, RegistryValueKind.String);
            }
         }
         catch (Exception) { throw; }
      }


      /// <summary>
      /// Return the registry key-value
      /// </summary>
      /// <param name="hive">Registry hive</param>
      /// <param name="key">Key path</param>
      /// <returns></returns>
      public object GetRegistryValueObject(RegistryKey hive, string key)
      {
         return GetRegistryValueObject(hive, key, string.Empty);
      }

      /// <summary>
      /// Return the registry key-value
      /// </summary>
      /// <param name="hive">Registry hive</param>
      /// <param name="key">Key path</param>
      /// <param name="defaultValue">Default value</param>
      /// <returns></returns>
      public object GetRegistryValueObject(RegistryKey hive, string key, object defaultValue)
      {
         try
         {
            object valueObject = hive.GetValue(key);
            // A missing value returns the caller's default before any type lookup.
            if (null == valueObject) { return defaultValue; }

            switch (ValueKind((RegistryHive)(int)hive.Handle.DangerousGetHandle(), key))
            {
               case RegistryValues.VALUE_DWORD: return (int)valueObject;
               case RegistryValues.VALUE_STRING: return (string)valueObject;

               case RegistryValues.VALUE_BINARY:
                  string value = string.Empty;
                  foreach (byte item in (byte[])valueObject)
                  {
                     value += (char)item;
                  }
                  return value;

               case RegistryValues.VALUE_SZ:
                  string valueSz = string.Empty;
                  foreach (string item in (string[])valueObject)
                  {
                     valueSz += item + " ";
                  }
                  return valueSz;
            }
         }
         catch (Exception) { throw; }

         return defaultValue;
      }

      /// <summary>
      /// Set the registry key-value (string)
      /// </summary>
      /// <param name="hive">Registry hive</param>
      /// <param name="key">Key path</param>
      /// <param name="value">Key value</param>
      /// <param name="canCreateKey">Create the registry path if it does not exist</param>
      public void SetRegistryValueObject(RegistryKey hive, string key, object value, bool canCreateKey)
      {
         try
         {
            RegistryKey keyHive = canCreateKey ? hive.CreateSubKey(key) : hive.OpenSubKey(key, true);
            if (null != keyHive)
            {
               switch (ValueKind((RegistryHive)(int)hive.Handle.DangerousGetHandle(), key))
               {
                  case RegistryValues.VALUE_DWORD: keyHive.SetValue(key, (int)value, RegistryValueKind.DWord); break;
                  case RegistryValues.VALUE_STRING: keyHive.SetValue(key, value, RegistryValueKind.String); break;

                  case RegistryValues.VALUE_BINARY:
                     string bval = (string)value;
                     byte[] buffer = new byte[bval.Length];
                     for (int i = buffer.GetLowerBound(0); i <= buffer.GetUpperBound(0); i++)
                     {
                        buffer[i] = Convert.ToByte(bval[i]);
                     }
                     // The value is stored in its original form as given.
                     keyHive.SetValue(key, value);
                     break;

                  case RegistryValues.VALUE_SZ:
                     // Splits on single spaces, so two spaces in a row produce an empty element.
                     keyHive.SetValue(key, ((string)value).Split(' '));
                     break;
               }
            }
         }
         catch (Exception) { throw; }
      }

      /// <summary>
      /// Drill down a registry key and retrieve all the key paths available
      /// </summary>
      /// <param name="hive">Registry hive</param>
      /// <param name="rootNode">Root node</param>
      /// <returns></returns>
      public IEnumerable<string> WalkKeys(RegistryKey hive, string rootNode)
      {
         List<string> retVal;
         try
         {
            RegistryKey registryKey = hive.OpenSubKey(rootNode, false);
            // A missing root gives an empty list instead of null.
            if (null == registryKey) { retVal = new List<string>(); }
            else
            {
               retVal = new List<string>();
               foreach (string keyName in registryKey.GetSubKeyNames())
               {
                  // Each entry is the full path under the root: root "A" with child "B" gives
                  // "A\B".
                  retVal.Add(string.Format(@"{0}\{1}", rootNode, keyName));
               }
               registryKey.Close();
            }
         }
         catch (Exception) { throw; }
         return retVal;
      }

      /// <summary>
      /// Return all the key-value available for a specified registry path
      /// </summary>
      /// <param name="hive">Registry hive</param>
      /// <returns></returns>
      public IEnumerable<string> WalkKeyValues(RegistryKey hive)
      {
         // Lists the value names held directly by the given key.
         return hive.GetValueNames();
      }

      /// <summary>
      /// Delete a registry key-value
      /// </summary>
      /// <param name="hive">Registry hive</param>
      /// <param name="key">Key path</param>
      public void DeleteRegistryValue(RegistryKey hive, string key)
      {
         // The last backslash splits the path into key path and value name.
         int index = key.LastIndexOf(@"\");
         if (-1 == index)
         {
            hive.DeleteValue(key);
            return;
         }

         string keyPath = key.Substring(0, index);
         string keyValueName = key.Substring(index + 1);

         hive.DeleteValue(keyPath + '\\' + keyValueName);
      }

      /// <summary>
      /// Delete a registry key
      /// </summary>
      /// <param name="hive">Registry hive</param>
      /// <param name="key">Key path</param>
      public void DeleteRegistryKey(RegistryKey hive, string key)
      {
         // Removes the key together with all of its subkeys.
         hive.DeleteSubKeyTree(key);
      }

      /// <summary>
      /// Clone a registry key path
      /// </summary>
      /// <param name="hive">Registry hive</param>
      /// <param name="sourceKey">Source path</param>
      /// <param name="destinationKey">Destination path</param>
      public void CloneRegistryKey(RegistryKey hive, string sourceKey, string destinationKey)
      {
         if (DoesRegistryKeyExist(hive, sourceKey))
         {
            foreach (string valueName in WalkKeyValues(hive))
            {
               // Path.Combine joins with a backslash, the registry path separator.
               SetRegistryValue(hive, System.IO.Path.Combine(destinationKey, valueName), System.IO.Path.Combine(sourceKey, valueName), true);
            }
         }
      }

      #region Private Helpers

      /// <summary>
      /// Retrieve the value-kind for a specific registry key
      /// </summary>
      /// <param name="hive">Registry hive</param>
      /// <param name="key"></param>
      /// <returns></returns>
      private string ValueKind(RegistryHive hive, string key)
      {
         // Only HKCU and HKLM are opened with a read-only check and read rights; every other hive
         // asks for full control.
         RegistryKeyPermissionCheck check = (hive == RegistryHive.CurrentUser) || (hive == RegistryHive.LocalMachine)
            ? RegistryKeyPermissionCheck.ReadSubTree
            : RegistryKeyPermissionCheck.Default;
         RegistryRights rights = (hive == RegistryHive.CurrentUser) || (hive == RegistryHive.LocalMachine)
            ? RegistryRights.ReadKey
            : RegistryRights.FullControl;

         // The 64-bit view is tried first, then the 32-bit view.
         RegistryKey registryKey = RegistryKey.OpenBaseKey(hive, RegistryView.Registry64);
         if (null == registryKey)
         {
            registryKey = RegistryKey.OpenBaseKey(hive, RegistryView.Registry32);
         }

         // When the key cannot be opened, the type is guessed from words in the name, so "mydword"
         // is treated as a DWORD.
         if (null == registryKey.OpenSubKey(key, check, rights))
         {
            string retVal = key.Contains(RegistryValues.VALUE_DWORD) ? "dword"
               : key.Contains(RegistryValues.VALUE_BINARY) ? "binary"
               : key.Contains(RegistryValues.VALUE_SZ) ? "multistring"
               : "string";
            return retVal;
         }

         // Lower-casing the enum name makes it match the RegistryValues strings, for example DWord
         // becomes "dword".
         return registryKey.GetValueKind(key).ToString().ToLower();
      }

      #endregion
   }
}
