using System;
using System.Windows.Forms;

namespace NetFrameworkChecker
{
   /// <summary>
   /// The program's start
   /// </summary>
   internal static class Program
   {
      /// <summary>
      /// The main entry point of the program
      /// </summary>
      [STAThread]
      private static void Main()
      {
         Application.EnableVisualStyles();
         Application.SetCompatibleTextRenderingDefault(false);
         Application.Run(new Form1());
      }
   }
}
