using System;
using System.Collections.Generic;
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
         // The part after the last backslash is the value name; the rest is the key that holds it.
         RegistryKey valueKey = hive.OpenSubKey(KeyPath(key));
         try
         {
            object valueObject = null == valueKey ? null : valueKey.GetValue(key.GetValueName());
            if (null != valueObject)
            {
               // The value type is looked up on the key that holds the value.
               switch (ValueKind(valueKey, key.GetValueName()))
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
                     // Parts are joined with a space: {"a","b"} gives "a b".
                     return string.Join(" ", (string[])valueObject);
               }
            }
         }
         catch (Exception) { throw; }
         finally { if (null != valueKey) valueKey.Close(); }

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
            // The part after the last backslash is the value name. With canCreateKey true the key
            // path before it is created; otherwise it is opened writable, and a missing path means
            // nothing is written.
            string keyPath = KeyPath(key);
            RegistryKey keyHive = canCreateKey ? hive.CreateSubKey(keyPath) : hive.OpenSubKey(keyPath, true);
            if (null != keyHive)
            {
               keyHive.SetValue(key.GetValueName(), value, RegistryValueKind.String);
               keyHive.Close();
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
         RegistryKey valueKey = hive.OpenSubKey(KeyPath(key));
         try
         {
            object valueObject = null == valueKey ? null : valueKey.GetValue(key.GetValueName());
            // A missing value returns the caller's default before any type lookup.
            if (null == valueObject) { return defaultValue; }

            switch (ValueKind(valueKey, key.GetValueName()))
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

               case RegistryValues.VALUE_SZ: return string.Join(" ", (string[])valueObject);
            }
         }
         catch (Exception) { throw; }
         finally { if (null != valueKey) valueKey.Close(); }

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
            string keyPath = KeyPath(key);
            RegistryKey keyHive = canCreateKey ? hive.CreateSubKey(keyPath) : hive.OpenSubKey(keyPath, true);
            if (null != keyHive)
            {
               string valueName = key.GetValueName();
               switch (ValueKind(keyHive, valueName))
               {
                  case RegistryValues.VALUE_DWORD: keyHive.SetValue(valueName, (int)value, RegistryValueKind.DWord); break;
                  case RegistryValues.VALUE_STRING: keyHive.SetValue(valueName, value, RegistryValueKind.String); break;

                  case RegistryValues.VALUE_BINARY:
                     string bval = (string)value;
                     byte[] buffer = new byte[bval.Length];
                     for (int i = buffer.GetLowerBound(0); i <= buffer.GetUpperBound(0); i++)
                     {
                        buffer[i] = Convert.ToByte(bval[i]);
                     }
                     // The converted bytes are stored, so the value stays binary.
                     keyHive.SetValue(valueName, buffer, RegistryValueKind.Binary);
                     break;

                  case RegistryValues.VALUE_SZ:
                     // Splits on single spaces, so two spaces in a row produce an empty element.
                     keyHive.SetValue(valueName, ((string)value).Split(' '));
                     break;
               }
               keyHive.Close();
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

         using (RegistryKey keyHive = hive.OpenSubKey(keyPath, true))
         {
            keyHive.DeleteValue(keyValueName);
         }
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
         RegistryKey source = hive.OpenSubKey(sourceKey);
         if (null != source)
         {
            foreach (string valueName in WalkKeyValues(source))
            {
               // Each value of the source key is written, as a string, under the destination path.
               SetRegistryValue(hive, valueName.CombineKey(destinationKey), GetRegistryValueString(source, valueName), true);
            }
            source.Close();
         }
      }

      #region Private Helpers

      /// <summary>
      /// The key path of a value path: all before the last backslash, or empty (the given key
      /// itself) when there is none
      /// </summary>
      private static string KeyPath(string key)
      {
         return key.Substring(0, Math.Max(0, key.LastIndexOf('\\')));
      }

      /// <summary>
      /// Retrieve the value-kind for a specific registry key
      /// </summary>
      /// <param name="registryKey">The key that holds the value</param>
      /// <param name="key">Value name</param>
      /// <returns></returns>
      private string ValueKind(RegistryKey registryKey, string key)
      {
         // When the key holds no such value yet, the type is guessed from words in the name, so
         // "mydword" is treated as a DWORD.
         if (null == registryKey.GetValue(key))
         {
            return key.Contains(RegistryValues.VALUE_DWORD) ? RegistryValues.VALUE_DWORD
               : key.Contains(RegistryValues.VALUE_BINARY) ? RegistryValues.VALUE_BINARY
               : key.Contains(RegistryValues.VALUE_SZ) ? RegistryValues.VALUE_SZ
               : RegistryValues.VALUE_STRING;
         }

         // Lower-casing the enum name makes it match the RegistryValues strings, for example DWord
         // becomes "dword".
         return registryKey.GetValueKind(key).ToString().ToLower();
      }

      #endregion
   }
}
