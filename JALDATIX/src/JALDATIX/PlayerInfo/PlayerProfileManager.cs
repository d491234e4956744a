/*
 * Keeps the player's display name and validates rename requests against sensitive word lists. The
 * name is derived once, at construction, from stored data; a successful rename sets both the name
 * and the stored custom name. The word lists are loaded from an asset bundle on the first rename
 * attempt, one text asset per language code. A name is rejected if it contains any entry from the
 * current language's list or from any other loaded list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JALDATIX.PlayerInfo
{
    public class PlayerProfileManager : Singleton<PlayerProfileManager>
    {
        string _name;
        string _fbName;

        private string[] _enWords;
        private string[] _zhWords;
        private string[] _zhtWords;
        private string[] _jpWords;
        private string[] _frWords;
        private string[] _deWords;
        /// <summary>
        /// Holds the six per-language lists in a fixed order; it is built only after a bundle
        /// loads, and its entries may be null.
        /// </summary>
        private List<string[]> _allWords;

        /// <summary>
        /// Set when loading starts rather than when it finishes, so loading is requested at most
        /// once.
        /// </summary>
        private bool _sensitiveWordsInited;
        private AssetBundle _bundle;
        readonly string SensitiveWordsPath = "Games/Tables/Data/SensitiveWords";


        public string Name
        {
            get
            {
                return _name;
            }
        }

        public string FbName
        {
            get
            {
                return _fbName;
            }
        }

        /// <summary>
        /// A rename is allowed only while no custom name is stored; TryChangeName itself does not
        /// check this.
        /// </summary>
        public bool CanChangeName()
        {
            var _storage=SingletonPersistent<StorageManager>.Instance.GetStorage().basic;
            return string.IsNullOrEmpty(_storage.custName);
        }

        public PlayerProfileManager()
        {
            InitName();
        }

        private void InitName()
        {
            // Picks the first source that has a value: the stored custom name, then fbName cut to
            // 16 characters, then "Player" plus the network player id, and otherwise an empty
            // string. For example, player id 42 gives "Player42".
            var _storage = SingletonPersistent<StorageManager>.Instance.GetStorage().basic;

            if (!string.IsNullOrEmpty(_storage.custName))
            {
                _name = _storage.custName;
                return;
            }

            _fbName = _storage.fbName;
            if (!string.IsNullOrEmpty(_fbName))
            {
                if (_fbName.Length <= 16)
                {
                    _name = _fbName;
                    return;
                }
                // A 20-character fbName keeps only its first 16 characters.
                _name = _fbName.Substring(0, 16);
                return;
            }

            int playerId = Singleton<NetworkManager>.Instance.playerId;
            if (playerId != 0)
            {
                _name = "Player" + playerId;
                return;
            }

            _name = "";
        }

        public void TryChangeName(string newName, Action<string> onFinished)
        {
            // Trimming here means "  Bob " is checked and stored as "Bob".
            newName = newName.Trim();
            InitAllSensitiveWords(() =>
            {
                // IsValidName returns null for an accepted name and a localized hint otherwise,
                // and that value is passed straight to onFinished.
                string reason = IsValidName(newName);
                if (reason == null)
                {
                    _name = newName;
                    var _storage = SingletonPersistent<StorageManager>.Instance.GetStorage().basic;
                    // custName on the storage object is set together with _name, so CanChangeName
                    // returns false afterwards.
                    _storage.custName = newName;
                }

                if (onFinished != null)
                    onFinished(reason);
            });
        }


        private string IsValidName(string name)
        {
            // Empty names and dirty names get the same localized hint text.
            if (string.IsNullOrEmpty(name))
                return Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.UI_rename_invalidhint);

            string reason = null;
            if (IsDirty(name))
            {
                reason = Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.UI_rename_invalidhint);
            }
            return reason;
        }

        private bool IsDirty(string name)
        {
            string[] words;
            var lang = Singleton<LanguageManager>.Instance.CurrentLanguage;
            // Chinese and ChineseSimplified share one list, and any language not listed here falls
            // back to the English list.
            switch (lang)
            {
                case SystemLanguage.ChineseSimplified:
                case SystemLanguage.Chinese:
                    words = _zhWords;
                    break;

                case SystemLanguage.ChineseTraditional:
                    words = _zhtWords;
                    break;

                case SystemLanguage.Japanese:
                    words = _jpWords;
                    break;

                case SystemLanguage.French:
                    words = _frWords;
                    break;

                case SystemLanguage.German:
                    words = _deWords;
                    break;

                default:
                    words = _enWords;
                    break;
            }

            // The current language's list is checked first; a null list is skipped.
            if (words != null && IsDirdyInWords(name, words))
                return true;

            foreach (var item in _allWords ?? new List<string[]>())
            {
                // Skips an unset list and the list already checked; compares array references.
                if (item == null || item == words)
                    continue;

                if (IsDirdyInWords(name, item))
                    return true;
            }

            return false;
        }

        private bool IsDirdyInWords(string name, string[] words)
        {
            // Plain substring match: a name fails if any word occurs anywhere inside it, using a
            // case-sensitive ordinal comparison.
            for (int i = 0; i < words.Length; i++)
            {
                string item = words[i];
                if (name.Contains(item))
                    return true;
            }

            return false;
        }

        private void InitAllSensitiveWords(Action onFinished)
        {
            // After the first call the callback runs at once, even while the first load is still
            // pending, using whatever lists are set at that moment.
            if (_sensitiveWordsInited)
            {
                onFinished();
                return;
            }

            _sensitiveWordsInited = true;

            LoadBundle((AssetBundle bundle) =>
            {
                // A null bundle leaves every list unset, and onFinished still runs, so names are
                // then only checked for emptiness.
                if (bundle != null)
                {
                    _bundle = bundle;
                    _enWords = InitSensitiveWords("en");
                    _zhWords = InitSensitiveWords("zh");
                    _zhtWords = InitSensitiveWords("zht");
                    _jpWords = InitSensitiveWords("jp");
                    _frWords = InitSensitiveWords("fr");
                    _deWords = InitSensitiveWords("de");
                    // Lists stay unset when the bundle is null; IsDirty skips unset lists.
                    _allWords = new List<string[]> { _enWords, _zhWords, _zhtWords, _jpWords, _frWords, _deWords };
                }

                if (onFinished != null)
                    onFinished();
            });
        }

        private void LoadBundle(Action<AssetBundle> onFinished)
        {
            // Finds the table resource whose directory ends with the sensitive words path, using
            // an ordinal comparison.
            TableResources res = TableManager.GetResources((TableResources item) =>
            {
                return item.dir.EndsWith(SensitiveWordsPath, StringComparison.Ordinal);
            });

            // If no resource matches, the bundle is not requested and onFinished is not called.
            if (res != null)
            {
                SingletonPersistent<JALDATIX.Framework.BundleManager>.Instance.LoadBundleAsync(res.bundleName, res.group, onFinished);
            }
        }

        private string[] InitSensitiveWords(string fileName)
        {
            // Each language list is a text asset named by its language code inside the loaded
            // bundle; a missing asset gives a null list.
            TextAsset textAsset = _bundle.LoadAsset<TextAsset>(fileName);
            if (textAsset == null)
                return null;

            // Splits on CRLF only and drops empty lines, so "a\r\n\r\nb" gives two words.
            string[] words = textAsset.text.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            return words;
        }
    }
}
