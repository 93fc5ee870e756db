using System.Windows.Forms;

namespace NetFrameworkChecker
{
   internal static class WinFormExtensions
   {
      /// <summary>
      /// Append's a string into a text box like other languages do that have the AppendLine 
      /// </summary>
      /// <param name="source"></param>
      /// <param name="format"></param>
      /// <param name="args"></param>
      public static void AppendLine(this TextBox source, string format, params object[] args)
      {
         // An empty box is set directly so the log never begins with a blank line.
         if (0 == source.Text.Length)
         {
            source.Text = string.Format(format, args);
         }
         else
         {
            // Every later entry is prefixed with CR LF, the line break a Windows text box expects.
            source.AppendText(string.Format("\r\n{0}", string.Format(format, args)));
         }
      }
   }
}
