/*
 * Drives the island selection popup. A looping list holds one item per world plus a trailing
 * "coming soon" item, and each frame the item nearest the snap center is scaled up and becomes the
 * selection. A new selection cross-fades the background from the previous sprite to the new one
 * over FadeDuration. An effect object shows only while an unlocked selection sits near the center
 * after the items have faded in. When the popup is opened with a world id, that world's item is
 * drawn locked and plays its unlock animation once the show animation ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SuperScrollView;
using UnityEngine.UI;
using UnityEngine.U2D;
using JALDATIX.Framework;

namespace JALDATIX.IslandSelect
{
    public class IslandSelectController : UIPopWindow
    {
        /// <summary>
        /// World id whose item should play the unlock animation after the popup finishes showing;
        /// -1 means none.
        /// </summary>
        private int _needShowUnlockEffectWorldId = -1;


        public float FadeItemInterval = 0.1f;

        public float FadeDuration = 0.3f;

        /// <summary>
        /// Distance from the snap center under which the centered item's effect object stays on.
        /// </summary>
        public int LeaveCenterDistThreshold = 10;

        /// <summary>
        /// Items scale between minScale at 330 or more units from the snap center and maxScale at
        /// the center.
        /// </summary>
        public float minScale = 0.84f;

        public float maxScale = 1;

        public Image prevBgImage;

        public Image currBgImage;

        public ScrollRect scrollRect;
        private LoopListView2 _loopListView;

        public SpriteAtlas fgSpriteAssets;

        public SpriteAssets bgSpriteAssets;

        public GameObject centerItemEffectObj;

        private List<TableWorld> _worldDatas;

        private IslandSelectItem[] _items;

        /// <summary>
        /// Set to true when the staggered fade-in completes and to false after fade-out;
        /// UpdateSelectingEffect does nothing while it is false.
        /// </summary>
        private bool _canShowSelectingEffect = false;

        private IslandSelectItem _selectingItem;

        private bool _fading;

        private float _fadeBeginTime;

        protected override void OnOpened(object arg)
        {
            base.OnOpened(arg);
            Init();

            int selectWorldId = -1;
            // With no argument the popup was opened from the entry button, so the current world is
            // preselected. An int argument is a world id to jump to and animate as newly unlocked.
            if (arg == null)
            {
                Singleton<LogMan>.Instance.UIClickRecord(UIClick.UI_CLICK_ISLAND_SELECT_ENTRY_BUTTON);
                selectWorldId = SingletonOnce<WorldController>.Instance.worldId;
            }
            else
            {
                selectWorldId = (int) arg;
                _needShowUnlockEffectWorldId = selectWorldId;
            }
            
            int jumpIndex = -1;
            for (int i = 0; i < _worldDatas.Count; i++)
            {
                if (_worldDatas[i].id == selectWorldId)
                {
                    jumpIndex = i;
                    break;
                }
            }
            // An id that is not in the world list leaves the list where it is; otherwise the jump
            // waits for the end of the frame through a coroutine.
            if (jumpIndex >= 0)
            {
                StartCoroutine(DelayJumpToIndex(jumpIndex));
            }
        }

        public override void OnShowOver()
        {
            base.OnShowOver();
            SingletonOnce<WorldController>.Instance.TopController.RefreshSelectIslandBtn();

            // Only items the list has already built are searched. The matching item was drawn
            // locked when it was built, and it returns to its normal display when UnlockAnimOver
            // redraws it.
            if (_needShowUnlockEffectWorldId >= 0)
            {
                for (int i = 0; i < _items.Length; i++)
                {
                    if (_items[i].Data != null && _items[i].Data.id == _needShowUnlockEffectWorldId)
                    {
                        _items[i].ShowUnlockAnim();
                        break;
                    }
                }
            }
        }

        public void FadeInItems()
        {
            StartCoroutine(FadeInOrOutItems(true));
        }

        public void FadeOutItems()
        {
            StartCoroutine(FadeInOrOutItems(false));
            centerItemEffectObj.SetActive(false);
        }

        IEnumerator FadeInOrOutItems(bool isFadeIn)
        {
            int count = _loopListView.ShownItemCount;
            for (int i = 0; i < count; ++i)
            {
                var item = _loopListView.GetShownItemByIndex(i);
                if (isFadeIn)
                {
                    item.GetComponent<IslandSelectItem>().ShowFadeInAnim();
                }
                else
                {
                    item.GetComponent<IslandSelectItem>().ShowFadeOutAnim();
                }

                // Fade-in waits FadeItemInterval between items, so 5 shown items at 0.1 s each
                // take about 0.5 s before the effect is allowed. Fade-out triggers every item in
                // the same frame.
                if (isFadeIn)
                {
                    yield return new WaitForSeconds(FadeItemInterval);
                }
            }

            if (isFadeIn)
            {
                _canShowSelectingEffect = true;
            }
            else
            {
                _canShowSelectingEffect = false;
            }
        }


        protected override void OnBtnClose()
        {
            base.OnBtnClose();
            Singleton<LogMan>.Instance.UIClickRecord(UIClick.UI_CLICK_ISLAND_SELECT_CLOSE);
        }

        void Init()
        {
            _loopListView = scrollRect.GetComponent<LoopListView2>();
            _worldDatas = TableManager.GetWorldList();
            // There is one slot more than the world count; the last slot is the "coming soon"
            // item.
            _items = new IslandSelectItem[_worldDatas.Count + 1];

            LoopListViewInitParam param = LoopListViewInitParam.CopyDefaultInitParam();

            // refresh all items at display
            param.mDistanceForRecycle0 = 10000000;
            param.mDistanceForRecycle1 = 10000000;
            param.mDistanceForNew0 = 1000000;
            param.mDistanceForNew1 = 1000000;

            _loopListView.InitListView(_items.Length, OnGetItemByIndex, param);
        }

        IEnumerator DelayJumpToIndex(int jumpIndex)
        {
            yield return new WaitForEndOfFrame();
            _loopListView.MovePanelToItemIndex(jumpIndex, 0);
        }

        LoopListViewItem2 OnGetItemByIndex(LoopListView2 listView, int index)
        {
            if (index < 0 || index >= _items.Length)
            {
                return null;
            }

            LoopListViewItem2 item = listView.NewListViewItem("IslandSelectItem");
            item.name = "Item" + index.ToString("D3");

            IslandSelectItem scrItem = item.GetComponent<IslandSelectItem>();

            if (!item.IsInitHandlerCalled)
            {
                item.IsInitHandlerCalled = true;
            }

            // The last index builds the coming-soon item with null world data.
            if (index == _items.Length - 1)
            {
                scrItem.Init(true, null, fgSpriteAssets, this);
            }
            else
            {
                scrItem.Init(false, _worldDatas[index], fgSpriteAssets, this);
            }

            // The world being unlocked is drawn locked here, so the unlock animation started in
            // OnShowOver begins from the locked look.
            if (_needShowUnlockEffectWorldId >= 0)
            {
                if (scrItem.Data != null && scrItem.Data.id == _needShowUnlockEffectWorldId)
                {
                    scrItem.ForceLock();
                }
            }

            // _items is indexed like the list, which lets OnClickItem and OnShowOver find items by
            // position; slots stay null until the list builds them.
            _items[index] = scrItem;
            return item;
        }

        void OnCenterItem(IslandSelectItem item)
        {
            _selectingItem = item;
            // The old sprite is carried over only if one was set; otherwise the previous image
            // keeps whatever sprite it already had.
            if (currBgImage.sprite != null)
            {
                prevBgImage.sprite = currBgImage.sprite;
            }

            if (_selectingItem.IsComingSoon)
            {
                currBgImage.sprite = bgSpriteAssets.GetSprite("ck7_islandselect_background_coming");
            }
            else
            {
                currBgImage.sprite = bgSpriteAssets.GetSprite(_selectingItem.Data.bgName);
            }

            // The previous image is shown fully opaque under the new one, which starts
            // transparent; FixedUpdate then raises the new image's alpha.
            if (prevBgImage.sprite != null)
            {
                UIUtils.SetAlpha(prevBgImage, 1);
            }

            UIUtils.SetAlpha(currBgImage, 0);
            _fading = true;
            _fadeBeginTime = Time.time;
        }

        void FixedUpdate()
        {
            if (_fading)
            {
                // The fade follows Time.time; for example, with FadeDuration 0.3 and 0.15 s
                // elapsed the alpha is 0.5.
                float dt = Time.time - _fadeBeginTime;
                if (dt < FadeDuration)
                {
                    float t = dt / FadeDuration;
                    UIUtils.SetAlpha(currBgImage, t);
                }
                else
                {
                    // At the end the new image is fully shown and the previous one hidden, ready
                    // to be the source for the next change.
                    UIUtils.SetAlpha(currBgImage, 1);
                    UIUtils.SetAlpha(prevBgImage, 0);
                    _fading = false;
                }
            }
        }

        public void OnClickItem(IslandSelectItem item)
        {
            SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnClose);
            // Only a click on the item already at the center acts on it; any other item is snapped
            // to the center first.
            if (item == _selectingItem)
            {
                // Coming-soon and locked worlds ignore the click.
                if (!item.IsComingSoon && Singleton<MainDataManager>.Instance.GetWorldData(item.Data.id).Unlocked)
                {
                    int curId = SingletonOnce<WorldController>.Instance.worldId;
                    int toId = item.Data.id;
                    Singleton<LogMan>.Instance.UIClickRecord(UIClick.UI_CLICK_ISLAND_SELECT_CHANGE_ISLAND, curId.ToString(),
                        toId.ToString());
                    // Choosing the world that is already loaded just closes the popup instead of
                    // loading it again.
                    if (curId == toId)
                    {
                        Close();
                        return;
                    }
                    WorldLoader.ChangeToWorld(item.Data.id);
                }
            }
            else
            {
                for (int i = 0; i < _items.Length; i++)
                {
                    if (_items[i] == item)
                    {
                        _loopListView.SetSnapTargetItemIndex(i);
                    }
                }
            }
        }

        void LateUpdate()
        {
            IslandSelectItem centerIndexItem = null;
            int centerIndex = -1;
            float centerItemMinAbsDistance = float.MaxValue;
            _loopListView.UpdateAllShownItemSnapData();
            int shownItemCount = _loopListView.ShownItemCount;
            for (int i = 0; i < shownItemCount; i++)
            {
                LoopListViewItem2 item = _loopListView.GetShownItemByIndex(i);
                if (item == null)
                {
                    continue;
                }

                float absDist = Mathf.Abs(item.DistanceWithViewPortSnapCenter);
                // Tracks the shown item closest to the snap center; on a tie the earlier item is
                // kept.
                if (absDist < centerItemMinAbsDistance)
                {
                    centerIndexItem = item.GetComponent<IslandSelectItem>();
                    centerItemMinAbsDistance = absDist;
                    centerIndex = item.ItemIndex;
                }

                // Scale falls linearly with distance. With minScale 0.84 and maxScale 1, an item
                // 165 units away gives (1 - 0.5) * 0.16 + 0.84 = 0.92, and anything 330 or more
                // units away stays at 0.84.
                float curScale = (1 - Mathf.Clamp01(absDist / 330)) * (maxScale - minScale) + minScale;

                item.GetComponent<IslandSelectItem>().SetScale(new Vector3(curScale, curScale, 1));
            }

            // This runs before the new center is applied, so in the frame the center changes the
            // effect still follows the previous selection.
            UpdateSelectingEffect();
            if (centerIndex >= 0)
            {
                // OnCenterItem, and with it a background fade, starts only when the nearest item
                // changes.
                if (centerIndexItem != _selectingItem)
                {
                    OnCenterItem(centerIndexItem);
                }
            }
        }

        private void UpdateSelectingEffect()
        {
            if (!_canShowSelectingEffect)
            {
                return;
            }

            // Until a selection exists nothing changes, so the effect keeps its last state.
            if (_selectingItem != null)
            {
                float absDist = Mathf.Abs(_selectingItem.GetComponent<LoopListViewItem2>().DistanceWithViewPortSnapCenter);
                if (!_selectingItem.IsComingSoon && Singleton<MainDataManager>.Instance.GetWorldData(_selectingItem.Data.id).Unlocked)
                {
                    // The effect shows only for an unlocked real world within
                    // LeaveCenterDistThreshold of the snap center; with a threshold of 10, an item
                    // 12 units away turns it off.
                    if (absDist < LeaveCenterDistThreshold)
                    {
                        centerItemEffectObj.SetActive(true);
                    }
                    else
                    {
                        centerItemEffectObj.SetActive(false);
                    }
                }
                else
                {
                    centerItemEffectObj.SetActive(false);
                }
            }
        }
    }
}
