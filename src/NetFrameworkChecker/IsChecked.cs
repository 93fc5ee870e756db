using System.ComponentModel;

namespace NetFrameworkChecker
{
   /// <summary>
   /// Validation state of an object or field
   /// </summary>
   public enum IsChecked
   {
      /// <summary>
      /// NOT_CHECKED is the first member, so it is also the default value of this type.
      /// </summary>
      [Description("The object/field has not been validated yet")]
      NOT_CHECKED,

      [Description("The object/field has been validated successfully")]
      CHECK_OK,

      [Description("The object/field has been validated but it failed validation")]
      CHECK_FAILED,
   }
}
