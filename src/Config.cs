/*
 * Holds fixed setup settings: package and protocol identifiers, bundle and logo file names, and
 * per-language display names for the game and its desktop shortcut. The two name tables are keyed
 * by language tags, and every entry is a compile-time constant or a static table filled at type
 * load.
 */
using System.Collections.Generic;

namespace GameSetup
{
    public class Config
    {   
        public const string XPROMO_ID = "com.g5e.hiddencity.winrt.g5en";
        public const string PGPL_PROTOCOL = "pgplg5store9";
        public const string PACKAGE_NAME = "828B5831.HiddenCityMysteryofShadows2G5";
        /// <summary>
        /// The production and test bundle names hold the same value, so choosing one over the other
        /// picks the same file.
        /// </summary>
        public const string CDN_PROD_FILE_NAME = "game.appxbundle";
        public const string CDN_TEST_FILE_NAME = "game.appxbundle";
        public const string LOGO_ICON = "logo.png";

        /// <summary>
        /// Latin-script languages share one name with the registered mark, while the two Chinese
        /// script tags carry their own names.
        /// </summary>
        public static Dictionary<string, string> GAME_NAME = new Dictionary<string, string>
        {
            { "en", "Hidden City®" },
            { "de", "Hidden City®" },
            { "es", "Hidden City®" },
            { "fr", "Hidden City®" },
            { "it", "Hidden City®" },
            { "ja", "Hidden City®" },
            { "ko", "Hidden City®" },
            { "pt", "Hidden City®" },
            { "ru", "Hidden City®" },
            { "zh-Hans", "神秘之城" },
            { "zh-Hant", "隱秘城市" }
        };

        /// <summary>
        /// Same language keys as the game-name table but without the registered mark, so each
        /// shortcut label is plain text.
        /// </summary>
        public static Dictionary<string, string> DESKTOP_SHORTCUT_NAME = new Dictionary<string, string>
        {
            { "en", "Hidden City" },
            { "de", "Hidden City" },
            { "es", "Hidden City" },
            { "fr", "Hidden City" },
            { "it", "Hidden City" },
            { "ja", "Hidden City" },
            { "ko", "Hidden City" },
            { "pt", "Hidden City" },
            { "ru", "Hidden City" },
            { "zh-Hans", "神秘之城" },
            { "zh-Hant", "隱秘城市" }
        };
    }
}
