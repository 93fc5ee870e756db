using System.Drawing;

namespace NetFrameworkChecker.Properties
{
   /// <summary>
   /// The images of the main window, embedded in the program as PNG files from Resources/
   /// </summary>
   internal static class Resources
   {
      /// <summary>
      /// Shown while the scan has not given a result
      /// </summary>
      internal static Bitmap QuestionMark
      {
         get { return Load("QuestionMark"); }
      }

      /// <summary>
      /// Shown when the 4.6 .NET Framework is required
      /// </summary>
      internal static Bitmap CriticalError
      {
         get { return Load("CriticalError"); }
      }

      /// <summary>
      /// Shown when the 4.6 .NET Framework is already supported
      /// </summary>
      internal static Bitmap Complete_OK
      {
         get { return Load("Complete_OK"); }
      }

      /// <summary>
      /// Load an embedded image by its logical name
      /// </summary>
      /// <param name="name">The image's name, without extension</param>
      private static Bitmap Load(string name)
      {
         return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream(name + ".png"));
      }
   }
}
