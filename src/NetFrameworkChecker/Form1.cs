/*
 * Scans HKLM for installed .NET Framework versions while the window is built and logs each finding
 * to the text box. It then shows whether 4.6 or later is present through the icon, the label and
 * DoesRequireNet46. ReadFrameworkFromRegistry first lists the version subkeys under NDP, then
 * reads the Release DWORD of v4\Full and compares it with the Global thresholds, highest first.
 * Mark46NotRequired or Mark46IsRequired sets the final verdict, and ClearLog resets it beforehand.
 * The copy button puts the log lines on the clipboard.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;

namespace NetFrameworkChecker
{
   /// <summary>
   /// The main window of this program
   /// </summary>
   public partial class Form1 : Form
   {
      /// <summary>
      /// The .NET Framework does/does not require .NET 4.6
      /// </summary>
      private IsChecked DoesRequireNet46 { get; set; }

      /// <summary>
      /// Constructor
      /// </summary>
      public Form1()
      {
         // Must run first, because the scan writes to the text box, picture box and label that
         // this call creates.
         InitializeComponent();
         // The scan runs synchronously here, so the window appears only after the registry has
         // been read, and any error box shows before the window does.
         ReadFrameworkFromRegistry();
      }

      /// <summary>
      /// Exit the program
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void OnBtnExit_Click(object sender, EventArgs e)
      {
         Close();
      }

      /// <summary>
      /// Clear the log box
      /// </summary>
      private void ClearLog()
      {
         _txtBoxLog.Clear();
         // Resets the verdict so that it reflects only the scan that follows.
         DoesRequireNet46 = IsChecked.NOT_CHECKED;
         _pictureBox.Image = Properties.Resources.QuestionMark;
         _lblScanResult.Text = @"Waiting to scan...";
      }

      /// <summary>
      /// Add a message to the log box
      /// </summary>
      /// <param name="format">The message to add</param>
      /// <param name="args">Optional arguments to the log message</param>
      private void AddMessage(string format, params object[] args)
      {
         // The extension sets the text directly when the box is empty and otherwise prefixes CRLF;
         // the text goes through string.Format, so literal braces in a message must be doubled.
         _txtBoxLog.AppendLine(format, args);
      }

      /// <summary>
      /// Read the .NET frameworks installed on this machine from the registry.
      /// </summary>
      private void ReadFrameworkFromRegistry()
      {
         ClearLog();

         Iris.DalroTo.RegistryUtils.IRegistryEx registryManager = null;
         // Only the branches that call Mark46NotRequired set this; if it stays false, the end of
         // the try marks 4.6 as required.
         bool validate46Done = false;

         try
         {
            _txtBoxLog.AppendLine("Computer Name: [ {0} ]", Environment.MachineName);
            _txtBoxLog.AppendLine(string.Empty);

            registryManager = Iris.DalroTo.RegistryUtils.RegistryEx.GetRegistryManager();

            const string frameworks = @"SOFTWARE\Microsoft\NET Framework Setup\NDP\";
            // If NDP is missing, the listing below is skipped, but the v4\Full check still runs on
            // its own.
            bool exists = registryManager.DoesRegistryKeyExist(registryManager.HKLM, frameworks);

            if (exists)
            {
               RegistryKey key = registryManager.HKLM.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP");
               string[] names = key.GetSubKeyNames();
               foreach (string keyName in names)
               {
                  // Only subkeys whose names start with a lowercase "v" are read as version keys;
                  // "v2.0.50727" passes, and any other name is skipped.
                  if (keyName.StartsWith("v"))
                  {
                     RegistryKey runtimeKey = key.OpenSubKey(keyName);
                     string version = (string)runtimeKey.GetValue("Version", "");
                     // The default "" keeps ToString safe when SP is absent; a DWORD service pack
                     // such as 1 becomes "1".
                     string servicePack = runtimeKey.GetValue("SP", "").ToString();
                     string install = runtimeKey.GetValue("Install", "").ToString();
                     
                     // Keys without a Version value log nothing here; v4 is then handled by its
                     // own branch below.
                     if (!string.IsNullOrEmpty(version))
                     {
                        if (!string.IsNullOrEmpty(servicePack))
                        {
                           AddMessage(".Net Framework {0} with service Pack {1} is installed", keyName, servicePack);
                        }
                        else
                        {
                           AddMessage(".Net Framework {0}", keyName);
                        }
                     }

                     // v4 gets its own header line, and every subkey is opened and closed, but
                     // only Client and Full produce a message.
                     if (keyName.Equals("v4"))
                     {
                        AddMessage(".Net Framework {0} ", keyName);
                        foreach (string subkeyName in runtimeKey.GetSubKeyNames())
                        {
                           RegistryKey subKey = runtimeKey.OpenSubKey(subkeyName);
                           version = (string)subKey.GetValue("Version", "");
                           servicePack = subKey.GetValue("SP", "").ToString();

                           if (subkeyName.Equals("Client") || subkeyName.Equals("Full"))
                           {
                              if (!string.IsNullOrEmpty(servicePack))
                              {
                                 AddMessage(".Net Framework {0} {1} is installed with service packs {2}", subkeyName, version, servicePack);
                              }
                              else
                              {
                                 // This message shows the key name and the subkey name, not the
                                 // version, for example ".Net Framework v4 Full is installed with
                                 // no service packs".
                                 AddMessage(".Net Framework {0} {1} is installed with no service packs", keyName, subkeyName);
                              }
                           }
                           subKey.Close();
                        }
                     }
                     else if (keyName.Equals("v4.0"))
                     {
                        // For v4.0 only the Client subkey is reported; other subkeys are opened
                        // and closed without output.
                        AddMessage(".Net Framework {0} ", keyName);
                        foreach (string subkeyName in runtimeKey.GetSubKeyNames())
                        {
                           RegistryKey subKey = runtimeKey.OpenSubKey(subkeyName);
                           if (subkeyName.Equals("Client"))
                           {
                              version = (string)subKey.GetValue("Version", "");
                              servicePack = subKey.GetValue("SP", "").ToString();
                              if (!string.IsNullOrEmpty(servicePack))
                              {
                                 AddMessage(".Net Framework {0} {1} is installed with service packs {2}", subkeyName, version, servicePack);
                              }
                              else
                              {
                                 AddMessage(".Net Framework {0} {1} is installed with no service packs", keyName, subkeyName);
                              }
                           }
                           subKey.Close();
                        }
                     }
                     runtimeKey.Close();
                  }
               }
               key.Close();
            }

            // .NET 4.0 and higher has some additional information
            // http://msdn.microsoft.com/en-us/library/hh925568

            string frameworkFullV4 = @"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full";
            // This check does not depend on the listing above; the Release value that identifies
            // 4.5 and later lives under v4\Full.
            bool doesFrameworkFullV4Exist = registryManager.DoesRegistryKeyExist(registryManager.HKLM, frameworkFullV4);
            if (doesFrameworkFullV4Exist)
            {
               RegistryKey key = registryManager.HKLM.OpenSubKey(frameworkFullV4);
               // Convert.ToInt32 turns a missing Release (null) into 0, which is below every
               // threshold, so no branch below logs.
               int releaseDWORD = Convert.ToInt32(key.GetValue("Release"));
               // The thresholds are tested from highest to lowest, so only the first match logs;
               // for example, Release 394254 fails 460798 and 394802 and lands in the 4.6.1
               // branch. Only the four branches at or above 393295 mark 4.6 as present.
               key.Close();

               // --- For .NET Framework 4.7 and Windows 10
               // https://msdn.microsoft.com/en-us/library/mt178586.aspx
               if (releaseDWORD >= Global.DotNetFrameworkReleaseDWORD.DOT_NET_FRAMEWORK_4_7_OS_MIN)
               {
                  AddMessage(".Net Framework 4.7 or later is installed ");
                  validate46Done = Mark46NotRequired();
               }

               // --- For .NET Framework 4.6.2 and 
               // https://msdn.microsoft.com/en-us/library/mt186951.aspx
               else if (releaseDWORD >= Global.DotNetFrameworkReleaseDWORD.DOT_NET_FRAMEWORK_4_6_2_OS_MIN)
               {
                  AddMessage(".Net Framework 4.6.2 or later is installed ");
                  validate46Done = Mark46NotRequired();
               }

               // --- For .NET Framework 4.6.1 and Windows 10 Anniversary Update
               // https://msdn.microsoft.com/en-us/library/mt186920.aspx                
               else if (releaseDWORD >= Global.DotNetFrameworkReleaseDWORD.DOT_NET_FRAMEWORK_4_6_1_OS_MIN)
               {
                  AddMessage(".Net Framework 4.6.1 or later is installed ");
                  validate46Done = Mark46NotRequired();
               }

               // --- For .NET Framework 4.6 and Windows 10
               // https://msdn.microsoft.com/en-us/library/mt184804.aspx
               else if (releaseDWORD >= Global.DotNetFrameworkReleaseDWORD.DOT_NET_FRAMEWORK_4_6_OS_MIN)
               {
                  AddMessage(".Net Framework 4.6 or later is installed ");
                  validate46Done = Mark46NotRequired();
               }

               // --- Check for .NET Framework 4.5.2
               // https://msdn.microsoft.com/en-us/library/mt184804.aspx
               else if (releaseDWORD >= Global.DotNetFrameworkReleaseDWORD.DOT_NET_FRAMEWORK_4_5_2_FOR_ALL_OS)
               {
                  // From this branch down, versions are logged without a mark, so validate46Done
                  // stays false and the required verdict follows.
                  AddMessage(".Net Framework 4.5.2 or later is installed ");
               }

               // --- Check for .NET Framework 4.5.1 installed on Windows 8.1 or Windows Server 2012 R2   
               // https://msdn.microsoft.com/en-us/library/mt184804.aspx             
               else if (releaseDWORD >= Global.DotNetFrameworkReleaseDWORD.DOT_NET_FRAMEWORK_4_5_1_OS_MIN)
               {
                  AddMessage(".Net Framework 4.5.1 or later is installed ");
               }

               // --- Check for .NET Framework 4.5    
               // https://msdn.microsoft.com/en-us/library/mt184804.aspx            
               else if (releaseDWORD >= Global.DotNetFrameworkReleaseDWORD.DOT_NET_FRAMEWORK_4_5_FOR_ALL_OS)
               {
                  AddMessage(".Net Framework 4.5 or later is installed ");
               }
            }

            // Also reached when v4\Full is absent, so a machine without it is reported as needing
            // 4.6.
            if (!validate46Done)
            {
               Mark46IsRequired();
            }

         }
         catch (Exception ex)
         {
            // Any exception in the scan ends up here; the icon, label and state then keep whatever
            // was set before the throw, which is ClearLog's waiting state unless a mark already
            // ran.
            MessageBox.Show(Iris.DalroTo.ExceptionToDetailsHelper.ExceptionToDetailsString(ex, true, "Error reading .NET frameworks from registry"), "Error reading .NET frameworks");
         }
      }

      /// <summary>
      /// Mark that the 4.6 .NET Framework is required,
      /// because no installed 4.6 or later version was found
      /// </summary>
      private void Mark46IsRequired()
      {
         DoesRequireNet46 = IsChecked.CHECK_FAILED;
         _pictureBox.Image = Properties.Resources.CriticalError;
         // The blank line separates the verdict from the version list above it.
         _txtBoxLog.AppendLine(string.Empty);
         _txtBoxLog.AppendLine("The 4.6 .NET Framework is required");
         _lblScanResult.Text = @"The 4.6 .NET Framework is required";
      }

      /// <summary>
      /// Mark that the 4.6 .NET Framework (or later) is already installed
      /// </summary>
      /// <returns>Returns if .Net 4.6 Framework was set (This is here for convenience)</returns>
      private bool Mark46NotRequired()
      {
         DoesRequireNet46 = IsChecked.CHECK_OK;
         _pictureBox.Image = Properties.Resources.Complete_OK;
         _txtBoxLog.AppendLine(string.Empty);
         _txtBoxLog.AppendLine("The 4.6 .NET Framework is already supported");
         _lblScanResult.Text = @"The 4.6 .NET Framework is already supported";
         // Always returns true, so each caller can set validate46Done with the same statement that
         // marks the verdict.
         return true;
      }

      /// <summary>
      /// Copy the text to the clipboard.
      /// Helpful if having to describe results into an email/slack 
      /// without screenshots
      /// </summary>
      /// <param name="sender">Unused</param>
      /// <param name="e">>Unused</param>
      private void OnBtnCopyTextToClipboard_Click(object sender, EventArgs e)
      {
         try
         {
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            // Lines splits the box text at line breaks, and AppendLine rebuilds it with the
            // environment newline after every line, including the last.
            foreach (string message in _txtBoxLog.Lines)
            {
               stringBuilder.AppendLine(message);
            }

            // SetText throws for an empty string, and that exception is reported by the catch
            // below like any other clipboard failure.
            Clipboard.SetText(stringBuilder.ToString());
            MessageBox.Show(@"Text copied to clipboard", @"Copy");
         }
         catch (Exception exception)
         {
            MessageBox.Show(Iris.DalroTo.ExceptionToDetailsHelper.ExceptionToDetailsString(exception, true, "Failed to copy text to clipboard"), @"Clipboard Error");
         }
      }
   }
}
