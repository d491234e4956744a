/*
 * A single selectable reward card. Init fills the prop display, stores the prop id and count
 * behind the read-only properties, and keeps the controller. The animation event at the end of the
 * get-reward clip calls the controller's OnEndGetReward, so Init must run before that clip plays.
 */
namespace JALDATIX.Delivery
{
    using UnityEngine;

    public class DeliveryRewardCard : MonoBehaviour 
    {
        public PropsItem propsItem;

        private DeliveryGetRewardCtr _ctrl;
        private Animator _animator;
        private int _propsId;
        private int _propsNum;

        public int PropsId { get { return _propsId; } }
        public int PropsNum { get { return _propsNum; } }

        public void Init(int propsId, int propsNum, DeliveryGetRewardCtr ctrl)
        {
            propsItem.Init(propsId, propsNum);
            _propsId = propsId;
            _propsNum = propsNum;
            _ctrl = ctrl;

            _animator = GetComponent<Animator>();
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        #region Anim Event.
        public void GetRewardAnimOver()
        {
            _ctrl.OnEndGetReward();
        }
        #endregion
    }
}
