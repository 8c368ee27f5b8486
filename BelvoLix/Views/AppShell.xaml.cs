/*
 * Root shell, plus a static helper that colors the current shell's background from a
 * theme-suffixed color resource.
 */
using Xamarin.Forms;

namespace BelvoLix.Views
{
    public partial class AppShell : Shell
    {
        public AppShell()
        {
            InitializeComponent();
        }

        public static void SetThemeExtras(string colorKey)
        {
            var shell = Shell.Current;
            if (shell == null)
                return;

            // Example: colorKey "" or whitespace in dark theme gives "PrimaryColorDark".
            var key = (string.IsNullOrWhiteSpace(colorKey) ? "PrimaryColor" : colorKey) + (Application.Current.RequestedTheme == OSAppTheme.Dark ? "Dark" : "Light");
            // If the key is missing or the value is not a Color, the background is left unchanged.
            if (Application.Current.Resources.TryGetValue(key, out var color) && color is Color)
                shell.BackgroundColor = (Color)color;
        }
    }
}
