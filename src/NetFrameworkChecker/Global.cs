namespace NetFrameworkChecker
{
   /// <summary>
   /// Global values.
   /// </summary>
   public static class Global
   {
      /// <summary>
      /// .NET Framework version and DWORD record reference
      /// </summary>

      public static class DotNetFrameworkReleaseDWORD
      {
         /// <summary>
         /// .NET Framework 4.5 for all OS
         /// </summary>
         public const int DOT_NET_FRAMEWORK_4_5_FOR_ALL_OS = 378389;
         /// <summary>
         /// .NET Framework 4.5.1 OS version minimum requirement
         /// </summary>
         public const int DOT_NET_FRAMEWORK_4_5_1_OS_MIN = 378675;
         /// <summary>
         /// .NET Framework 4.5.2 for all OS
         /// </summary>
         public const int DOT_NET_FRAMEWORK_4_5_2_FOR_ALL_OS = 379893;
         /// <summary>
         /// .NET Framework 4.6 OS version minimum requirement
         /// </summary>
         public const int DOT_NET_FRAMEWORK_4_6_OS_MIN = 393295;
         /// <summary>
         /// .NET Framework 4.61 OS version minimum requirement
         /// </summary>
         public const int DOT_NET_FRAMEWORK_4_6_1_OS_MIN = 394254;
         /// <summary>
         /// .NET Framework 4.62 OS version minimum requirement
         /// </summary>
         public const int DOT_NET_FRAMEWORK_4_6_2_OS_MIN = 394802;
         /// <summary>
         /// .NET Framework 4.7 OS version minimum requirement
         /// </summary>
         public const int DOT_NET_FRAMEWORK_4_7_OS_MIN = 460798;
      }
   }
}
