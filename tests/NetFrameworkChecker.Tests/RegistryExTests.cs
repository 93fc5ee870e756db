using System;
using System.IO;
using Iris.DalroTo.RegistryUtils;
using Microsoft.Win32;
using Xunit;

namespace NetFrameworkChecker.Tests
{
    /// <summary>
    /// The registry library through its public calls, under HKLM of the test store
    /// </summary>
    [Collection("Registry")]
    public class RegistryExTests
    {
        private const string ROOT = @"SOFTWARE\IrisTest";

        private readonly IRegistryEx _manager = RegistryEx.GetRegistryManager();

        public RegistryExTests()
        {
            Registry.LocalMachine.CreateSubKey("SOFTWARE").Close();
            Registry.LocalMachine.DeleteSubKeyTree(ROOT, false);
        }

        [Fact]
        public void ManagerWritesAndReadsValues()
        {
            _manager.SetRegistryValue(_manager.HKLM, ROOT + @"\A\B\Name", "text", true);
            _manager.SetRegistryValueObject(_manager.HKLM, ROOT + @"\A\Count", 42, true);

            Assert.True(_manager.DoesRegistryKeyExist(_manager.HKLM, ROOT + @"\A\B"));
            Assert.Equal("text", _manager.GetRegistryValueString(_manager.HKLM, ROOT + @"\A\B\Name"));
            Assert.Equal("default", _manager.GetRegistryValueString(_manager.HKLM, ROOT + @"\A\B\Missing", "default"));
            Assert.Equal(42, _manager.GetRegistryValueObject(_manager.HKLM, ROOT + @"\A\Count"));
            Assert.Equal(7, _manager.GetRegistryValueObject(_manager.HKLM, ROOT + @"\A\Missing", 7));
        }

        [Fact]
        public void ManagerWalksClonesAndDeletes()
        {
            _manager.SetRegistryValue(_manager.HKLM, ROOT + @"\A\B\Name", "text", true);
            _manager.SetRegistryValueObject(_manager.HKLM, ROOT + @"\A\Count", 42, true);
            string top = _manager.HKLM.Name + @"\" + ROOT;

            Assert.Equal(new[] { top, top + @"\A", top + @"\A\Count", top + @"\A\B", top + @"\A\B\Name" },
                _manager.WalkKeys(_manager.HKLM, ROOT), StringComparer.OrdinalIgnoreCase);
            using (RegistryKey a = _manager.HKLM.OpenSubKey(ROOT + @"\A"))
            {
                Assert.Equal(new[] { top + @"\A\Count" }, _manager.WalkKeyValues(a), StringComparer.OrdinalIgnoreCase);
            }

            _manager.CloneRegistryKey(_manager.HKLM, ROOT + @"\A", ROOT + @"\Copy");
            Assert.Equal(42, _manager.GetRegistryValueObject(_manager.HKLM, ROOT + @"\Copy\Count"));
            Assert.Equal("text", _manager.GetRegistryValueString(_manager.HKLM, ROOT + @"\Copy\B\Name"));

            _manager.DeleteRegistryValue(_manager.HKLM, ROOT + @"\A\Count");
            Assert.False(_manager.DoesRegistryValueExist(_manager.HKLM, ROOT + @"\A\Count"));
            _manager.DeleteRegistryKey(_manager.HKLM, ROOT + @"\A");
            Assert.False(_manager.DoesRegistryKeyExist(_manager.HKLM, ROOT + @"\A"));
        }

        [Fact]
        public void MissingKeyRaisesInvalidData()
        {
            Assert.Throws<InvalidDataException>(() => _manager.GetRegistryValueString(_manager.HKLM, ROOT + @"\Nope\Name"));
            Assert.Throws<InvalidDataException>(() => _manager.SetRegistryValue(_manager.HKLM, ROOT + @"\Nope\Name", "text", false));
        }

        [Fact]
        public void StringExtensionsWorkUnderKeyRoot()
        {
            Assert.Throws<InvalidOperationException>(() => @"Opt\Level".GetRegistryValueString());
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
            Assert.Equal(@"Software\Tool", "Tool".CombineKey("Software"));
            Assert.Equal(@"SOFTWARE\Acme\Opt", @"HKEY_LOCAL_MACHINE\SOFTWARE\Acme\Opt".StripHive());
            Assert.Equal(@"SOFTWARE\Acme", @"SOFTWARE\Acme\Opt".GetParentKey());
            Assert.Equal("Opt", @"SOFTWARE\Acme\Opt".GetValueName());
            Assert.Equal("Opt", "Opt".GetValueName());
        }
    }
}
