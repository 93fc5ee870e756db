/*
 * Exercises both managers behind IRegistryEx, the full one from RegistryEx and the quick one, plus
 * the string extension methods, against HKLM of the shared test store. A path passed to a manager
 * ends in a value name, with the key above it. xUnit creates a new instance for each test, so the
 * constructor gives every test a fresh tree under ROOT.
 */
using System;
using System.IO;
using Iris.DalroTo.RegistryUtils;
using Microsoft.Win32;
using Xunit;

namespace NetFrameworkChecker.Tests
{
    /// <summary>
    /// The registry library and its quick manager through their public calls, under HKLM of the
    /// test store
    /// </summary>
    [Collection("Registry")]
    public class RegistryExTests
    {
        private const string ROOT = @"SOFTWARE\IrisTest";

        private readonly IRegistryEx _manager = RegistryEx.GetRegistryManager();

        private readonly IRegistryEx _quick = QuickRegistryEx.GetRegistryManager();

        public RegistryExTests()
        {
            // SOFTWARE is created first because the temporary store may start empty.
            // DeleteSubKeyTree with false ignores a missing tree.
            Registry.LocalMachine.CreateSubKey("SOFTWARE").Close();
            Registry.LocalMachine.DeleteSubKeyTree(ROOT, false);
        }

        [Fact]
        public void ManagerWritesAndReadsValues()
        {
            // The trailing true creates the missing keys A and B. With false, a missing key raises
            // InvalidDataException, as MissingKeyRaisesInvalidData shows.
            _manager.SetRegistryValue(_manager.HKLM, ROOT + @"\A\B\Name", "text", true);
            _manager.SetRegistryValueObject(_manager.HKLM, ROOT + @"\A\Count", 42, true);

            Assert.True(_manager.DoesRegistryKeyExist(_manager.HKLM, ROOT + @"\A\B"));
            Assert.Equal("text", _manager.GetRegistryValueString(_manager.HKLM, ROOT + @"\A\B\Name"));
            // A missing value in an existing key returns the given default instead of throwing.
            Assert.Equal("default", _manager.GetRegistryValueString(_manager.HKLM, ROOT + @"\A\B\Missing", "default"));
            Assert.Equal(42, _manager.GetRegistryValueObject(_manager.HKLM, ROOT + @"\A\Count"));
            Assert.Equal(7, _manager.GetRegistryValueObject(_manager.HKLM, ROOT + @"\A\Missing", 7));
        }

        [Fact]
        public void ManagerWalksClonesAndDeletes()
        {
            _manager.SetRegistryValue(_manager.HKLM, ROOT + @"\A\B\Name", "text", true);
            _manager.SetRegistryValueObject(_manager.HKLM, ROOT + @"\A\Count", 42, true);
            // WalkKeys yields full names that begin with the hive name, for keys and values alike.
            // It lists a key, then its values, then its subkeys, so Count comes before B, and the
            // comparison is ordered.
            string top = _manager.HKLM.Name + @"\" + ROOT;

            Assert.Equal(new[] { top, top + @"\A", top + @"\A\Count", top + @"\A\B", top + @"\A\B\Name" },
                _manager.WalkKeys(_manager.HKLM, ROOT), StringComparer.OrdinalIgnoreCase);
            using (RegistryKey a = _manager.HKLM.OpenSubKey(ROOT + @"\A"))
            {
                // WalkKeyValues lists only the values of the given key, so B\Name is absent.
                Assert.Equal(new[] { top + @"\A\Count" }, _manager.WalkKeyValues(a), StringComparer.OrdinalIgnoreCase);
            }
            using (RegistryKey a = _manager.HKLM.OpenSubKey(ROOT + @"\A", true))
            {
                // Reading the copy with DoNotExpandEnvironmentNames checks that cloning carries
                // the raw "%PATH%" text rather than its expansion.
                a.SetValue("Search", "%PATH%", RegistryValueKind.ExpandString);
            }

            // The clone copies values and subkeys recursively, so Copy\B\Name exists afterwards.
            _manager.CloneRegistryKey(_manager.HKLM, ROOT + @"\A", ROOT + @"\Copy");
            Assert.Equal(42, _manager.GetRegistryValueObject(_manager.HKLM, ROOT + @"\Copy\Count"));
            Assert.Equal("text", _manager.GetRegistryValueString(_manager.HKLM, ROOT + @"\Copy\B\Name"));
            using (RegistryKey copy = _manager.HKLM.OpenSubKey(ROOT + @"\Copy"))
            {
                Assert.Equal("%PATH%", copy.GetValue("Search", null, RegistryValueOptions.DoNotExpandEnvironmentNames));
            }

            _manager.DeleteRegistryValue(_manager.HKLM, ROOT + @"\A\Count");
            Assert.False(_manager.DoesRegistryValueExist(_manager.HKLM, ROOT + @"\A\Count"));
            // Deleting A also removes its subkey B, so the key does not need to be empty first.
            _manager.DeleteRegistryKey(_manager.HKLM, ROOT + @"\A");
            Assert.False(_manager.DoesRegistryKeyExist(_manager.HKLM, ROOT + @"\A"));
        }

        [Fact]
        public void MissingKeyRaisesInvalidData()
        {
            // The key Nope does not exist, so both the read without a default and the write
            // without the create flag throw.
            Assert.Throws<InvalidDataException>(() => _manager.GetRegistryValueString(_manager.HKLM, ROOT + @"\Nope\Name"));
            Assert.Throws<InvalidDataException>(() => _manager.SetRegistryValue(_manager.HKLM, ROOT + @"\Nope\Name", "text", false));
        }

        [Fact]
        public void QuickManagerReadsTypedValuesFromAnOpenedKeyOrAPath()
        {
            using (RegistryKey full = Registry.LocalMachine.CreateSubKey(ROOT + @"\Full"))
            {
                full.SetValue("Release", 394802);
                full.SetValue("Name", "text");
                full.CreateSubKey("Name").Close();

                // The quick manager also reads from a key that is already open, and a DWORD comes
                // back as its decimal text. The subkey named Name does not hide the value Name.
                Assert.Equal("394802", _quick.GetRegistryValueString(full, "Release"));
                Assert.Equal(394802, _quick.GetRegistryValueObject(full, "Release"));
                Assert.Equal("text", _quick.GetRegistryValueString(full, "Name"));
            }
            // The same value read by a full path from the hive; a missing key with a default
            // returns that default.
            Assert.Equal("394802", _quick.GetRegistryValueString(_quick.HKLM, ROOT + @"\Full\Release"));
            Assert.Equal("none", _quick.GetRegistryValueString(_quick.HKLM, ROOT + @"\Nope\Release", "none"));
        }

        [Fact]
        public void QuickManagerWritesReadsBackClonesAndDeletesValues()
        {
            _quick.SetRegistryValue(_quick.HKLM, ROOT + @"\A\Name", "text", true);
            Assert.Equal("text", _quick.GetRegistryValueString(_quick.HKLM, ROOT + @"\A\Name"));

            using (RegistryKey a = Registry.LocalMachine.OpenSubKey(ROOT + @"\A", true))
            {
                a.SetValue("Data", new byte[] { 0x48, 0x69 });
            }
            // Writing a string over an existing Binary value keeps the Binary kind and replaces
            // its bytes. The clone later reads those bytes back as the string "Ok".
            _quick.SetRegistryValueObject(_quick.HKLM, ROOT + @"\A\Data", "Ok", false);
            using (RegistryKey a = Registry.LocalMachine.OpenSubKey(ROOT + @"\A"))
            {
                Assert.Equal(RegistryValueKind.Binary, a.GetValueKind("Data"));
                Assert.Equal(new byte[] { 0x4F, 0x6B }, a.GetValue("Data"));
            }

            _quick.CloneRegistryKey(_quick.HKLM, ROOT + @"\A", ROOT + @"\Copy");
            Assert.Equal("text", _quick.GetRegistryValueString(_quick.HKLM, ROOT + @"\Copy\Name"));
            Assert.Equal("Ok", _quick.GetRegistryValueString(_quick.HKLM, ROOT + @"\Copy\Data"));

            _quick.DeleteRegistryValue(_quick.HKLM, ROOT + @"\A\Name");
            Assert.False(_quick.DoesRegistryValueExist(_quick.HKLM, ROOT + @"\A\Name"));
        }

        [Fact]
        public void StringExtensionsWorkUnderKeyRoot()
        {
            // With no key root set, the string extensions throw InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => @"Opt\Level".GetRegistryValueString());
            // The key root is shared static state, so the finally block resets it even when an
            // assertion fails.
            RegistryEx.SetKeyRoot(ROOT);
            try
            {
                @"Opt\Level".SetRegistryValue("3");
                Assert.Equal("3", @"Opt\Level".GetRegistryValueString());
                Assert.True(@"Opt\Level".DoesRegistryValueExist());
                Assert.False(@"Opt\Other".DoesRegistryValueExist());
            }
            finally
            {
                RegistryEx.SetKeyRoot(string.Empty);
            }
        }

        [Fact]
        public void PathHelpersSplitAndJoinKeys()
        {
            // CombineKey puts its argument in front, so the receiver becomes the child.
            Assert.Equal(@"Software\Tool", "Tool".CombineKey("Software"));
            // StripHive drops the leading hive name and its backslash.
            Assert.Equal(@"SOFTWARE\Acme\Opt", @"HKEY_LOCAL_MACHINE\SOFTWARE\Acme\Opt".StripHive());
            Assert.Equal(@"SOFTWARE\Acme", @"SOFTWARE\Acme\Opt".GetParentKey());
            // GetValueName takes the part after the last backslash, or the whole string when there
            // is none.
            Assert.Equal("Opt", @"SOFTWARE\Acme\Opt".GetValueName());
            Assert.Equal("Opt", "Opt".GetValueName());
        }
    }
}
