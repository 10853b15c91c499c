// Stand-in for the third-party Actipro WPF control library (ActiproSoftware.Windows.Themes), not that library:
// keeps the chosen theme's name; the stand-in controls use the plain WPF look whatever the theme.
namespace ActiproSoftware.Windows.Themes
{
   /// <summary>
   /// Names of the themes part 001 switches to.
   /// </summary>
   public enum ThemeName
   {
      Luna,
      VS2019Light,
   }

   /// <summary>
   /// Holds the application's current theme.
   /// </summary>
   public static class ThemeManager
   {
      /// <summary>
      /// The name of the current theme (a <see cref="ThemeName"/> as text).
      /// </summary>
      public static string CurrentTheme { get; set; }

      /// <summary>
      /// Whether the native WPF controls take the current theme too.
      /// </summary>
      public static bool AreNativeThemesEnabled { get; set; }
   }
}
