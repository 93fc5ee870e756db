/*
 * Drives Form1 against the registry store that the Registry collection shares. Each test lays out
 * the NDP key with LayOutNdp, builds a form and reads its controls by name. The tests read the
 * scan result right after construction, so they expect the scan to run in the constructor. A
 * dialog that blocks is closed from a WinForms timer by CloseNextDialog, which also returns the
 * dialog's caption.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace NetFrameworkChecker.Tests
{
   /// <summary>
   /// The window's jobs, through Form1 as Program creates it
   /// </summary>
   [Collection("Registry")]
   public class Form1Tests
   {
      private const string NDP = @"SOFTWARE\Microsoft\NET Framework Setup\NDP";

      /// <summary>
      /// Replace the NDP key of the test store; with no layout, leave it missing
      /// </summary>
      private static void LayOutNdp(Action<RegistryKey> layout)
      {
         // Passing false ignores a missing key, so the call does not throw on an empty store.
         // Removing the whole tree keeps values from an earlier test out of the next one.
         Registry.LocalMachine.DeleteSubKeyTree(NDP, false);
         if (layout != null)
         {
            using (RegistryKey ndp = Registry.LocalMachine.CreateSubKey(NDP))
            {
               layout(ndp);
            }
         }
      }

      private static string Text(Form form, string name)
      {
         // Looks up a direct child control by its Name. A wrong name gives null and then a
         // NullReferenceException.
         return form.Controls[name].Text;
      }

      /// <summary>
      /// Run an action that opens a message box, close the box from a timer and return its caption
      /// </summary>
      private static string CloseNextDialog(Action action)
      {
         string caption = null;
         // The WinForms timer ticks on this thread only while messages are pumped, for example by
         // a message box's modal loop. So action blocks until the tick closes the dialog.
         using (var timer = new Timer { Interval = 100 })
         {
            timer.Tick += (sender, e) =>
            {
               // The first open form that is not a Form1 is taken as the dialog. A tick that finds
               // none leaves the timer running.
               Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(open => !(open is Form1));
               if (dialog != null)
               {
                  timer.Stop();
                  caption = dialog.Text;
                  dialog.Close();
               }
            };
            timer.Start();
            // If action opens no dialog, caption stays null and the timer is disposed when the
            // using block ends.
            action();
         }
         return caption;
      }

      [Theory]
      [InlineData(394802, true, ".Net Framework 4.6.2 or later is installed")]
      [InlineData(379893, false, ".Net Framework 4.5.2 or later is installed")]
      public void ScanReportsTheReleaseOfV4Full(int release, bool supported, string line)
      {
         LayOutNdp(ndp =>
         {
            using (RegistryKey full = ndp.CreateSubKey(@"v4\Full"))
            {
               full.SetValue("Release", release);
            }
         });
         using (var form = new Form1())
         {
            Assert.Equal(supported ? "The 4.6 .NET Framework is already supported" : "The 4.6 .NET Framework is required", Text(form, "_lblScanResult"));
            Assert.Contains(line, Text(form, "_txtBoxLog"));
            // The top-left pixel tells the icons apart: the supported icon is expected to be
            // greener than red, the other one redder.
            Color icon = ((Bitmap)((PictureBox)form.Controls["_pictureBox"]).Image).GetPixel(0, 0);
            Assert.Equal(supported, icon.G > icon.R);
         }
      }

      [Fact]
      public void ScanWithoutReleaseSaysRequired()
      {
         LayOutNdp(ndp =>
         {
            using (RegistryKey v2 = ndp.CreateSubKey("v2.0.50727"))
            {
               v2.SetValue("Version", "2.0.50727.4927");
               v2.SetValue("SP", 2);
            }
         });
         using (var form = new Form1())
         {
            Assert.Contains(".Net Framework v2.0.50727 with service Pack 2 is installed", Text(form, "_txtBoxLog"));
            Assert.Equal("The 4.6 .NET Framework is required", Text(form, "_lblScanResult"));
         }

         // With no NDP key at all, the scan is still expected to end with "required" rather than
         // an error.
         LayOutNdp(null);
         using (var form = new Form1())
         {
            Assert.Equal("The 4.6 .NET Framework is required", Text(form, "_lblScanResult"));
         }
      }

      [Fact]
      public void ScanErrorShowsDialogAndLeavesStatusWaiting()
      {
         LayOutNdp(ndp =>
         {
            using (RegistryKey v3 = ndp.CreateSubKey("v3.0"))
            {
               // Version is stored as a DWORD here, where the other layouts use a string. The test
               // expects this to make the scan fail, open the error dialog and leave the status at
               // its waiting text.
               v3.SetValue("Version", 3, RegistryValueKind.DWord);
            }
         });
         Form1 form = null;
         // The form is assigned inside the action so that it can be disposed once the dialog is
         // closed.
         Assert.Equal("Error reading .NET frameworks", CloseNextDialog(() => form = new Form1()));
         using (form)
         {
            Assert.Equal("Waiting to scan...", Text(form, "_lblScanResult"));
         }
      }

      [Fact]
      public void CopyPutsTheLogLinesOnTheClipboard()
      {
         LayOutNdp(null);
         using (var form = new Form1())
         {
            form.Show();
            Assert.Equal("Copy", CloseNextDialog(() => ((Button)form.Controls["_btnCopyTextToClipboard"]).PerformClick()));
            // The log is split on CRLF and each line is re-joined with Environment.NewLine. So the
            // clipboard text is expected to end with a newline after the last line too.
            string[] lines = Text(form, "_txtBoxLog").Split(new[] { "\r\n" }, StringSplitOptions.None);
            Assert.Equal(string.Concat(lines.Select(line => line + Environment.NewLine)), Clipboard.GetText());
         }
      }

      [Fact]
      public void ExitClosesTheWindow()
      {
         LayOutNdp(null);
         var form = new Form1();
         form.Show();
         ((Button)form.Controls["_btnExit"]).PerformClick();
         // Closing a form that was shown non-modally disposes it, so IsDisposed confirms that Exit
         // closed the window without a using block.
         Assert.True(form.IsDisposed);
      }
   }
}
