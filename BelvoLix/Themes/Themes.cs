/*
 * Builds color resource dictionaries for the app's themes. Theme takes one primary color for light
 * mode and one for dark mode. Through Set, it stores every color twice, under the key plus a Light
 * or Dark suffix. The neutral colors are the same in every theme, and each subclass only supplies
 * the two primary hex strings. Adding a theme therefore takes one line, and adding a color key
 * takes one more Set call in the constructor.
 */
using Xamarin.Forms;

namespace BelvoLix.Themes
{
    public class Theme : ResourceDictionary
    {
        public Theme(string primaryLight, string primaryDark)
        {
            // PrimaryColor and DetailColor both get the primary colors; the ten keys produce
            // twenty entries in total.
            Set("PrimaryColor", primaryLight, primaryDark);
            Set("DetailColor", primaryLight, primaryDark);
            Set("TextColorOnPrimary", "#FFFFFF", "#FFFFFF");
            Set("BackgroundColor", "#F5F5F5", "#121212");
            Set("CardColor", "#FFFFFF", "#1E1E1E");
            Set("BoxBorderColor", "#EEEEEE", "#2C2C2C");
            Set("TabBarBackgroundColor", "#FFFFFF", "#1E1E1E");
            Set("PrimaryTextColor", "#212121", "#FFFFFF");
            Set("SecondaryTextColor", "#424242", "#E0E0E0");
            Set("TertiaryTextColor", "#757575", "#BDBDBD");
        }

        /// <summary>
        /// For example, Set("CardColor", "#FFFFFF", "#1E1E1E") adds CardColorLight and
        /// CardColorDark. Calling Set twice with the same key makes ResourceDictionary.Add reject
        /// the duplicate.
        /// </summary>
        void Set(string key, string light, string dark)
        {
            Add(key + "Light", Color.FromHex(light));
            Add(key + "Dark", Color.FromHex(dark));
        }
    }

    /// <summary>
    /// Each subclass passes its light primary first and its dark primary second.
    /// </summary>
    public class AmberTheme : Theme { public AmberTheme() : base("#FF8F00", "#FFAB00") { } }
    public class BlueTheme : Theme { public BlueTheme() : base("#1976D2", "#1463B2") { } }
    public class CyanTheme : Theme { public CyanTheme() : base("#34BDEF", "#36AEDA") { } }
    public class DeepOrangeTheme : Theme { public DeepOrangeTheme() : base("#F4511E", "#D44418") { } }
    public class DeepPurpleTheme : Theme { public DeepPurpleTheme() : base("#351548", "#A774C7") { } }
    public class GreenTheme : Theme { public GreenTheme() : base("#00C853", "#079F49") { } }
    public class IndigoTheme : Theme { public IndigoTheme() : base("#3F51B5", "#536DFE") { } }
    public class LightGreenTheme : Theme { public LightGreenTheme() : base("#689F38", "#598334") { } }
    public class LimeTheme : Theme { public LimeTheme() : base("#9E9D24", "#AEEA00") { } }
    public class OrangeTheme : Theme { public OrangeTheme() : base("#EF6C00", "#C55F05") { } }
    public class PinkTheme : Theme { public PinkTheme() : base("#E91E63", "#F06292") { } }
    public class PurpleTheme : Theme { public PurpleTheme() : base("#8c0c6b", "#B11C89") { } }
    public class TealTheme : Theme { public TealTheme() : base("#00897B", "#1DE9B6") { } }
    public class RedTheme : Theme { public RedTheme() : base("#F64D50", "#C82A2D") { } }
    /// <summary>
    /// These black-named themes pass the same color for light and dark, so only the neutral colors
    /// change between modes.
    /// </summary>
    public class DeepBlackTheme : Theme { public DeepBlackTheme() : base("#000000", "#000000") { } }
    public class BlackTheme : Theme { public BlackTheme() : base("#000000", "#000000") { } }
    public class BlackCyanTheme : Theme { public BlackCyanTheme() : base("#000000", "#000000") { } }
    public class RedGreenTheme : Theme { public RedGreenTheme() : base("#40A22F", "#318323") { } }
    public class BrownTheme : Theme { public BrownTheme() : base("#CBBBA0", "#C0A16C") { } }
    public class GrayTheme : Theme { public GrayTheme() : base("#616161", "#424242") { } }
    public class YellowTheme : Theme { public YellowTheme() : base("#FDED40", "#EFDF2E") { } }
    public class CyanBlueTheme : Theme { public CyanBlueTheme() : base("#0C2336", "#214663") { } }
}
