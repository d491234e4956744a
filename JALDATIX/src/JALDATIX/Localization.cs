/*
 * Static shortcuts that fetch localized text from the language manager singleton, by enum key or
 * by string key.
 */
namespace JALDATIX {
    public class Localization {
        public static string L(EnumTextKey key) {
            return Singleton< LanguageManager >.Instance.GetStringByKey( key );
        }

        public static string L(string key) {
            return Singleton< LanguageManager >.Instance.GetStringByKey( key );
        }
    }
}
