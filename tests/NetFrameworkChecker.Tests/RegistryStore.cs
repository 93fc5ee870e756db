using System;
using System.IO;
using Xunit;

namespace NetFrameworkChecker.Tests
{
   /// <summary>
   /// Points Mono's registry at a temporary folder before the first registry access, so no test
   /// writes to the machine's own store. Mono reads the setting once, so every test that touches
   /// the registry shares this store and runs in the one collection below.
   /// </summary>
   public sealed class RegistryStore : IDisposable
   {
      private readonly string _path = Path.Combine(Path.GetTempPath(), "nfc-registry-" + Guid.NewGuid().ToString("N"));

      public RegistryStore()
      {
         Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", _path);
      }

      public void Dispose()
      {
         if (Directory.Exists(_path))
         {
            Directory.Delete(_path, true);
         }
      }
   }

   [CollectionDefinition("Registry")]
   public class RegistryCollection : ICollectionFixture<RegistryStore>
   {
   }
}
