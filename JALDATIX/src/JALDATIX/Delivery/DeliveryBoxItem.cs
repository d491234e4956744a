/*
 * Shows one delivery box with its two props and wait time, or a sold-out image once its data is
 * marked sold, and passes a press of its get button to the choosing controller. Init must run
 * first, because it stores the data and controller that UpdateUi and OnGet read.
 */
using UnityEngine;
using UnityEngine.UI;

namespace JALDATIX.Delivery
{
    /// <summary>
    /// One delivery box offering two props. A sold box hides its contents and button and shows the
    /// sold-out image.
    /// </summary>
    public class DeliveryBoxItem : MonoBehaviour
    {
        public PropsItem item0;

        public PropsItem item1;

        public Image soldOutImage;

        public Button getBtn;

        public Text waitingHourText;

        public GameObject waitHourObj;

        private DeliveryChooseBoxCtr _ctrl;

        private StorageDeliveryItem _data;

        public void Init(StorageDeliveryItem data, DeliveryChooseBoxCtr ctrl)
        {
            // Listeners are cleared first so calling Init again does not stack up extra OnGet
            // handlers.
            getBtn.onClick.RemoveAllListeners();
            getBtn.onClick.AddListener(OnGet);
            _data = data;
            _ctrl = ctrl;
            item0.Init(data.p0Id, data.p0Num);
            item1.Init(data.p1Id, data.p1Num);
            UpdateUi();
        }

        private void UpdateUi()
        {
            // A soldFlag of 1 means sold; any other value takes the available path below.
            if (_data.soldFlag == 1)
            {
                waitHourObj.gameObject.SetActive(false);
                getBtn.gameObject.SetActive(false);
                item0.gameObject.SetActive(false);
                item1.gameObject.SetActive(false);
                soldOutImage.gameObject.SetActive(true);
                return;
            }
            // General formatting writes the wait without padding, so 3 shows as "3h".
            waitingHourText.text = _data.waitHour.ToString("G") + "h";
            waitHourObj.gameObject.SetActive(true);
            getBtn.gameObject.SetActive(true);
            item0.gameObject.SetActive(true);
            item1.gameObject.SetActive(true);
            soldOutImage.gameObject.SetActive(false);
        }

        private void OnGet()
        {
            // The controller finds this box's index among its views and stores it as the current
            // choice.
            _ctrl.OnGetItem(this);
            SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_DeliveryOrder, false, false,
                null, 0, true);
        }

        private void OnDestroy()
        {
            // Drops the OnGet listener that Init added.
            getBtn.onClick.RemoveAllListeners();
        }
    }
}
