/*
 * Shows a props item as a buff on the delivery screen. It adds a count label that becomes visible
 * only once the owned count reaches a configured limit, refreshes that count from the currency
 * store, and on click pops a left-side tip with a localized description chosen by props id.
 */
using UnityEngine.UI;

namespace JALDATIX.Delivery
{
    public class BuffItem : PropsItem
    {
        public Text numEnoughText;

        protected override void UpdateUi()
        {
            base.UpdateUi();
            // The label text is set on every refresh and only its visibility depends on the limit;
            // with a limit of 3 it is hidden at 2 and shown at 3.
            numEnoughText.text = _num.ToString();
            numEnoughText.enabled = _num >= Globals.Instance.V.deliveryNoneRandomBuffNumLimit;
        }

        public void UpdateNum()
        {
            // The owned count is read again before redrawing, so call this after the count
            // changes.
            _num = Singleton<CurrencyManager>.Instance.GetPropsCount(_propsId);
            UpdateUi();
        }

        public void OnClick()
        {
           TipText.Create(TipType.Left, GetDesc(), transform.position);
        }

        private string GetDesc()
        {
            switch (_propsId)
            {
                case 6:
                    return Singleton<LanguageManager>.Instance.GetStringByKey("key_props_supercooker_desc");
                case 7:
                    return Singleton<LanguageManager>.Instance.GetStringByKey("key_props_double_desc");
                case 8:
                    return Singleton<LanguageManager>.Instance.GetStringByKey("key_props_instanceCook_desc");
                case 10:
                    return Singleton<LanguageManager>.Instance.GetStringByKey("key_props_diamondfood_desc");
                case 9:
                    return Singleton<LanguageManager>.Instance.GetStringByKey("key_props_shoes_desc");
                case 12:
                    return Singleton<LanguageManager>.Instance.GetStringByKey("key_props_moreTime_desc");
                case 11:
                    return Singleton<LanguageManager>.Instance.GetStringByKey("key_props_moreCustomer_desc");
                case 13:
                    return Singleton<LanguageManager>.Instance.GetStringByKey("key_props_tryAgain_desc");
                // Ids outside the listed ones get an empty description, so the tip is created with
                // empty text.
                default:
                    return "";
            }
        }
    }
}
