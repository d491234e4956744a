/*
 * One entry in the island selection list. It draws a world's name and icon together with either
 * its level progress or its locked level range, or a placeholder when it is the "coming soon"
 * entry. Clicks are passed to the owning controller, which also sets its scale and fires its
 * unlock and fade animations on the attached Animator.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.U2D;

namespace JALDATIX.IslandSelect
{
    public class IslandSelectItem : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
    {
        public Transform scaleRoot;

        public GameObject lockedObj;
        
        public Text nameText;

        public Text levelRangeText;

        public Slider progressSlider;

        public Text progressText;

        public Image iconImage;

        private bool _isComingSoon;

        private TableWorld _data;

        private IslandSelectController _ctrl;

        private SpriteAtlas _atlas;

        public bool IsComingSoon
        {
            get { return _isComingSoon; }
        }

        public TableWorld Data
        {
            get { return _data; }
        }

        /// <summary>
        /// Must be called before any other use, because UpdateUi and ForceLock read the stored data
        /// and atlas.
        /// </summary>
        public virtual void Init(bool isComingSoon, TableWorld data, SpriteAtlas atlas, IslandSelectController ctrl)
        {
            _isComingSoon = isComingSoon;
            _data = data;
            _ctrl = ctrl;
            _atlas = atlas;
            UpdateUi();
        }

        protected virtual void UpdateUi()
        {
            // The coming-soon entry has no world data, so this branch returns before any field of
            // _data is read.
            if (_isComingSoon)
            {
                iconImage.sprite = _atlas.GetSprite("ck7_islandselect_wenhao");
                nameText.text = Singleton<LanguageManager>.Instance.GetStringByKey("ui_world_comingsoon");
                lockedObj.SetActive(false);
                progressSlider.gameObject.SetActive(false);
                return;
            }
            nameText.text = Singleton<LanguageManager>.Instance.GetStringByKey(_data.nameKey);
            iconImage.sprite = _atlas.GetSprite(_data.iconName);

            WorldData curWorld = Singleton<MainDataManager>.Instance.GetWorldData(_data.id);
            if (curWorld.Unlocked)
            {
                var totalNum = curWorld.LevelNum;
                var unlockNum = curWorld.PassedLevelNum;
                // Progress is passed levels over total levels; for example 3 of 12 gives a slider
                // value of 0.25 and the text "3/12".
                progressSlider.value = (float) unlockNum / totalNum;
                progressText.text = unlockNum + "/" + totalNum;
                lockedObj.SetActive(false);
                progressSlider.gameObject.SetActive(true);
            }
            else
            {
                lockedObj.SetActive(true);
                // The range starts at the display number of the first stage of the world's first
                // level. For example, 21 with 10 levels reads as the localized level word followed
                // by "21-30".
                int firstLevelNum = System.Convert.ToInt32(curWorld.FirstMap.FirstLevel.stages[0].display);
                levelRangeText.text = string.Format("{0} {1}-{2}",
                    Singleton<LanguageManager>.Instance.GetStringByKey("common_level"), firstLevelNum,
                    firstLevelNum + curWorld.LevelNum - 1);
                progressSlider.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Draws the locked look whatever the stored unlock state is, so a newly unlocked world can
        /// appear locked until UnlockAnimOver redraws it from real data.
        /// </summary>
        public void ForceLock()
        {
            Debug.LogWarning("ForceLock: " + _data.id);
            WorldData curWorld = Singleton<MainDataManager>.Instance.GetWorldData(_data.id);
            lockedObj.SetActive(true);
            int firstLevelNum = System.Convert.ToInt32(curWorld.FirstMap.FirstLevel.stages[0].display);
            levelRangeText.text = string.Format("{0} {1}-{2}",
                Singleton<LanguageManager>.Instance.GetStringByKey("common_level"), firstLevelNum,
                firstLevelNum + curWorld.LevelNum - 1);
            progressSlider.gameObject.SetActive(false);
        }

        public void SetScale(Vector3 scale)
        {
            scaleRoot.localScale = scale;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            _ctrl.OnClickItem(this);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            
        }

        public void ShowUnlockAnim()
        {
            Debug.LogWarning("ShowUnlockAnim: " + _data.id);
            // Needs an Animator on the same object; the same holds for the fade triggers below.
            GetComponent<Animator>().SetTrigger("unlock");
        }
        
        public void UnlockAnimOver()
        {
            // Redraws from current data, which replaces the forced locked look for an unlocked
            // world.
            UpdateUi();
        }

        public void ShowFadeInAnim()
        {
            GetComponent<Animator>().SetTrigger("fade_in");
        }
        
        public void ShowFadeOutAnim()
        {
            GetComponent<Animator>().SetTrigger("fade_out");
        }
    }
}
