/*
 * Runs the rename popup: it fills the input with the current player name, limits and filters what
 * the user types, and on confirm passes the trimmed text to PlayerProfileManager. The manager
 * validates the name and reports back a failure reason, or none on success. Typing is capped by a
 * weighted length in which CJK, kana and Hangul characters count two and all others count one.
 * Every value change strips punctuation and a few symbols. Each confirm or close is logged as a UI
 * click, with 1 for a successful rename and 0 otherwise.
 */
using System.Text.RegularExpressions;
using System.Text;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace JALDATIX.PlayerInfo
{
    public class ChangeNameController : UISubPopWindow
    {
        public InputField nameInput;
        private RectTransform _mainPanelRect;
        float RESOULUTION_WIDTH = 768;

        /// <summary>
        /// Weighted length cap: 16 allows 16 Latin letters or 8 CJK characters.
        /// </summary>
        int MaxLimit = 16;
        private void Start()
        {
            if (!_mainPanelRect)
            {

                _mainPanelRect = transform.Find("root").GetComponent<RectTransform>();
            }
            nameInput.onValueChanged.AddListener(CheckLegal);
            nameInput.ActivateInputField();
            // Validation runs for each typed character before it enters the text, while CheckLegal
            // runs on every value change after that.
            nameInput.onValidateInput = _OnValidateInput;
        }

        private char _OnValidateInput(string text, int charIndex, char addedChar)
        {
            // Checks the text as it would be with the new character added; returning '\0' makes
            // the input field drop the character. With 15 Latin letters already typed, a CJK
            // character would make 17 and is refused, while one more letter makes 16 and is kept.
            if (GetLength(text + addedChar) > MaxLimit)
            {

                return '\0';
            }
            return addedChar;
        }

        private int GetLength(string str)
        {//得到字符串长度，一个汉字长度为2
            if (str.Length == 0)
            {
                return 0;
            }
            ASCIIEncoding ascii = new ASCIIEncoding();
            int tempLen = 0;
            byte[] sign = ascii.GetBytes(str);
            // Adds 2 for each character IsCJKLetter matches and 1 for every other character, so
            // "ab中" gives 1 + 1 + 2 = 4.
            for (int i = 0; i < sign.Length; i++)
            {
                if (IsCJKLetter(str, i))//汉字长度为2
                {
                    tempLen += 2;

                }
                else
                {
                    tempLen += 1;
                }
            }
            return tempLen;
        }

        /// <summary>
        /// 判断字符是否为中日韩统一表意文字
        /// </summary>
        /// <param name="input">字符串</param>
        /// <param name="index">索引位置</param>
        /// <returns>是否为中日韩统一表意文字</returns> 
        protected bool IsCJKLetter(string input, int index)
        {
            // Tests one character against Unicode block names, so CJK symbols and punctuation and
            // Japanese kana count as wide too, not only ideographs.
            string pattern = @"\p{IsHangulJamo}|\p{IsCJKRadicalsSupplement}|\p{IsCJKSymbolsandPunctuation}|\p{IsEnclosedCJKLettersandMonths}|\p{IsCJKCompatibility}|\p{IsCJKUnifiedIdeographsExtensionA}|\p{IsCJKUnifiedIdeographs}|\p{IsHangulSyllables}|\p{IsCJKCompatibilityForms}|\p{IsKatakana}|\p{IsHiragana}";
            Regex cjk = new Regex(pattern);
            if (cjk.IsMatch(input[index].ToString()))
            {
                return true;
            }
            return false;
        }

        private void OnDestroy()
        {
            // Removes the value-change listener added in Start.
            nameInput.onValueChanged.RemoveAllListeners();
        }

        private void CheckLegal(string val)
        {
            val = Utils.Validate(val);
            StringBuilder temp = new StringBuilder();
            // After Utils.Validate, keeps a character only if it is not Unicode punctuation and is
            // not one of $ = + ^ ~. Those five are Unicode symbols rather than punctuation, which
            // is why they are listed separately. For example, "a.b$c" becomes "abc".
            foreach (char letter in val)
            {
                if (!char.IsPunctuation(letter))
                    if (letter != '$' && letter != '=' && letter != '+' && letter != '^' && letter != '~')
                    {
                        temp.Append(letter);
                    }
            }
            // Writing back replaces whatever the user typed with the filtered text.
            nameInput.text = temp.ToString();
        }


        #region methods
        protected override void OnOpened(object arg)
        {
            base.OnOpened(arg);

            UpdateUi();
        }

        private void UpdateUi()
        {
            // Shows the name held by PlayerProfileManager, which is empty if no name could be
            // derived.
            nameInput.text = Singleton<PlayerProfileManager>.Instance.Name;
        }

        public void OnChangeName()
        {
            SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnNormal);
            string newName = nameInput.text;

            // The trimmed text is also written back, so the field shows exactly what is submitted.
            newName = newName.Trim();
            Debug.Log(newName.Length);
            nameInput.text = newName;

            // An unchanged name closes the popup without calling TryChangeName and is logged as 0.
            if (newName == Singleton<PlayerProfileManager>.Instance.Name)
            {
                Singleton<LogMan>.Instance.UIClickRecord(UIClick.UI_CLICK_CHANGENAME_CONFIRM,0.ToString());
                Close();
                return;
            }

            Singleton<PlayerProfileManager>.Instance.TryChangeName(newName, (reason) =>
            {
                // A null or empty reason means the name was accepted; UpdateUi then shows the
                // stored name before the popup closes.
                if (string.IsNullOrEmpty(reason))
                {
                    Singleton<LogMan>.Instance.UIClickRecord(UIClick.UI_CLICK_CHANGENAME_CONFIRM, 1.ToString());
                    UpdateUi();
                    Close();
                }
                else
                {
                    // On rejection the popup stays open and shows the reason as a hint at this
                    // window's position.
                    Singleton<LogMan>.Instance.UIClickRecord(UIClick.UI_CLICK_CHANGENAME_CONFIRM, 0.ToString());
                    HintText.Create(reason, transform.position);
                }
            });
        }

        protected override void OnBtnClose()
        {
            base.OnBtnClose();
            Singleton<LogMan>.Instance.UIClickRecord(UIClick.UI_CLICK_CHANGENAME_CLOSE);
        }
        #endregion
    }
}
