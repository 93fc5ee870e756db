/*
 * Declares registry operations that work against a hive key passed in by the caller: existence
 * checks, string and object reads and writes, key and value listing, deletion and cloning. It also
 * exposes the five root hives as properties. Form1 gets an implementation from a static factory
 * and uses only DoesRegistryKeyExist and HKLM.
 */
using System.Collections.Generic;

// ReSharper disable once CheckNamespace
namespace Iris.DalroTo.RegistryUtils
{
   /// <summary>
   /// Interface for a Registry Management class like class RegistryEx
   /// </summary>
   public interface IRegistryEx
   {
      bool DoesRegistryKeyExist(Microsoft.Win32.RegistryKey hive, string key);
      /// <summary>
      /// In QuickRegistryEx the argument is a value path, and an existing but empty string value
      /// reports false.
      /// </summary>
      bool DoesRegistryValueExist(Microsoft.Win32.RegistryKey hive, string keyValueName);

      string GetRegistryValueString(Microsoft.Win32.RegistryKey hive, string key);
      string GetRegistryValueString(Microsoft.Win32.RegistryKey hive, string key, string defaultValue);
      void SetRegistryValue(Microsoft.Win32.RegistryKey hive, string key, string value, bool canCreateKey);

      object GetRegistryValueObject(Microsoft.Win32.RegistryKey hive, string key);
      object GetRegistryValueObject(Microsoft.Win32.RegistryKey hive, string key, object defaultValue);
      void SetRegistryValueObject(Microsoft.Win32.RegistryKey hive, string key, object value, bool canCreateKey);

      IEnumerable<string> WalkKeys(Microsoft.Win32.RegistryKey hive, string rootNode);
      /// <summary>
      /// Takes an already opened key rather than a hive and a path, and yields value names, not
      /// full paths.
      /// </summary>
      IEnumerable<string> WalkKeyValues(Microsoft.Win32.RegistryKey regKey);

      void DeleteRegistryValue(Microsoft.Win32.RegistryKey hive, string key);
      void DeleteRegistryKey(Microsoft.Win32.RegistryKey hive, string key);

      void CloneRegistryKey(Microsoft.Win32.RegistryKey hive, string sourceKey, string destinationKey);

      Microsoft.Win32.RegistryKey HKLM { get; }
      Microsoft.Win32.RegistryKey HKCU { get; }
      Microsoft.Win32.RegistryKey HKCR { get; }
      Microsoft.Win32.RegistryKey HKU { get; }
      Microsoft.Win32.RegistryKey HKCC { get; }
   }
}
