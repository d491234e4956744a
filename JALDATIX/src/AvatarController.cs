/*
 * Opens and drives the dress-up popup: it places a preloaded Spine avatar under the graphic root,
 * puts back on the stored or default hair, adornments and clothes, and lays out the products of
 * the selected tab in reusable lines. Product clicks come back through OnProductChanged, which
 * updates the wearing state (one clothes, one hair, a list of adornments) and forwards the change
 * to AvatarGraphic. The static per-type table dictionary is shared by the popup and the static
 * red-point counters. Create preloads the graphic and icon atlas and then opens the window,
 * passing the graphic as the argument to OnOpened.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;
using static JALDATIX.Localization;

public class AvatarController : UIPopWindow
{
    #region 公共成员
    /// <summary>
    /// 根节点
    /// </summary>
    public Transform m_GraphicRoot;
    /// <summary>
    /// 服装列表
    /// </summary>
    public DressupBookMark m_ClothesBookMark;
    /// <summary>
    /// 配饰列表
    /// </summary>
    public DressupBookMark m_AdornmentBookMark;
    /// <summary>
    /// 发型列表
    /// </summary>
    public DressupBookMark m_HairStyleBookMark;
    /// <summary>
    /// 商品列表节点
    /// </summary>
    public DressupProductLine[] m_PrefabLines;
    /// <summary>
    /// 动画状态控制
    /// </summary>
    public Animator m_AnimatorRight;
    /// <summary>
    /// 动画元素渲染
    /// </summary>
    public AvatarGraphic m_AvatarDressUp;
    public int m_ClothesIndex = 0;
    /// <summary>
    /// 领取按钮回弹落下用时
    /// </summary>
    public float m_DelayDuration = 0.6f;

    public Text m_TextLike;
    #endregion

    #region 分享
	[Header("Share")]
    /// <summary>
    /// 分享按钮
    /// </summary>
    public GameObject m_ShareButton;
    /// <summary>
    /// 分享区域
    /// </summary>
    public RectTransform m_ShareTransform;
    /// <summary>
    /// 分享文字
    /// </summary>
    public Text m_ShareText;
    /// <summary>
    /// 分享背景
    /// </summary>
    public GameObject m_ShareBackground;
    #endregion

    /// <summary>
    /// Icon atlas assigned by Create's window-open callback; while it is null, OnViewChanged shows
    /// products with a null icon sprite.
    /// </summary>
    public SpriteAtlas ClothAtlas { get; set; }

    #region 私有变量
    /// <summary>
    /// story商品
    /// </summary>
    private List<DressupProduct> productList = new List<DressupProduct>();
    /// <summary>
    /// story商品列表节点
    /// </summary>
    private List<DressupProductLine> lineList = new List<DressupProductLine>();
    /// <summary>
    /// 当前对应列表选中的书签
    /// </summary>
    private DressupBookMark selectedBookMark = null;
    /// <summary>
    /// 当前已装备服装
    /// </summary>
    private TableAvatar m_WearingClothes = null;
    /// <summary>
    /// 当前已装备发型
    /// </summary>
    private TableAvatar m_WearingHair = null;
    /// <summary>
    /// 当前已装备配饰
    /// </summary>
    private List<TableAvatar> m_WearingAdorns = new List<TableAvatar>();
    /// <summary>
    /// 当前书签
    /// </summary>
    private DressupBookMark SelectedBookMark
    {
        get { return selectedBookMark; }
        // Deselects the old tab and selects the new one. Only a non-null value rebuilds the
        // product lines, so assigning null just clears the selection.
        set
        {
            if (selectedBookMark != null)
            {
                selectedBookMark.SetSelected(false);
            }

            selectedBookMark = value;

            if (selectedBookMark != null)
            {
                selectedBookMark.SetSelected(true);
                OnViewChanged();
            }
        }
    }
    /// <summary>
    /// 所有Avatar
    /// </summary>
    private static Dictionary<AvatarType, List<TableAvatar>> m_avatarTypeTableDict;
    #endregion


    #region Functions
    void Start()
    {

    }

    /// <summary>
    /// Releases the avatar pool and unused assets, and raises a red-point refresh so the badge
    /// counts are recomputed once the popup is gone.
    /// </summary>
    void OnDestroy()
    {
        Singleton<AvatarPool>.Instance.Clean();
        EventManager.Instance.Trigger<RedPointRefreshEvent>().Data(RedPointRefreshType.Avata).Trigger();
        Resources.UnloadUnusedAssets();
    }

    protected override void OnOpened(object arg)
    {
        base.OnOpened(arg);

        // A null m_AvatarDressUp marks the first open of this instance; later opens reuse the
        // built state and only restore the tab highlight.
        if (m_AvatarDressUp == null)
        {
            Init();

            // The argument must be the avatar GameObject that Create passes when it opens the
            // window.
            GameObject graphicAvatar = arg as GameObject;
            graphicAvatar.SetActive(true);
            graphicAvatar.transform.SetParent(m_GraphicRoot);
            graphicAvatar.transform.Reset();

            m_AvatarDressUp = graphicAvatar.GetComponent<AvatarGraphic>();

            // Hair goes first while m_WearingAdorns is still empty, so no slot is excluded yet;
            // OnAdornDefault then fills the list and blanks the slots its adornments exclude, on
            // top of the hair sprites.
            ChangeDefaultHair();
            OnAdornDefault();
            ChangeDefaultClothes();

            RefreshSelected();
        }
        else
        {
            // Reopening keeps the earlier tab and wearing state and only re-marks which bookmark
            // is selected.
            m_ClothesBookMark.InitSelected(SelectedBookMark == m_ClothesBookMark);

            if(m_HairStyleBookMark)
                m_HairStyleBookMark.InitSelected(SelectedBookMark == m_HairStyleBookMark);

            if (m_AdornmentBookMark)
                m_AdornmentBookMark.InitSelected(SelectedBookMark == m_AdornmentBookMark);
        }
    }
    #endregion

    #region Data

    /// <summary>
    /// 初始化
    /// </summary>
    private void Init()
    {
        Singleton<AvatarPool>.Instance.Start();

        //加载数据
        StorageAvatar storage = SingletonPersistent<StorageManager>.Instance.GetStorage().avatar;
        storage.Validate();

        // The table dictionary is rebuilt on every first open, so the time-gated items reflect the
        // clock at that moment.
        InitAvatarTypeTableDict();

        //初始化书签
        m_ClothesBookMark.InitSelected(false);

        if (m_HairStyleBookMark)
            m_HairStyleBookMark.InitSelected(false);

        if (m_AdornmentBookMark)
            m_AdornmentBookMark.InitSelected(false);

        lineList.AddRange(m_PrefabLines);

        // This setter rebuilds the product view, so the dictionary and lineList must already be
        // filled above.
        SelectedBookMark = m_ClothesBookMark;

        m_ShareButton.SetActive(true);
        m_TextLike.text = storage.like.ToString();
        m_ShareText.text = string.Format(L(EnumTextKey.UI_common_likes), storage.like);

        // Stays hidden until ChangeDefaultClothes finishes loading the clothes and shows it again.
        m_AnimatorRight.gameObject.SetActive(false);
    }

    /// <summary>
    /// Fills one list per AvatarType value, including types with no rows, which get an empty list.
    /// Static, so the red-point queries can build it without an open popup.
    /// </summary>
    private static void InitAvatarTypeTableDict()
    {
        if (m_avatarTypeTableDict == null)
        {
            m_avatarTypeTableDict = new Dictionary<AvatarType, List<TableAvatar>>();
        }
        m_avatarTypeTableDict.Clear();

        List<TableAvatar> tableAvatars = TableManager.GetAvatarList();

        //初始化字典
        StorageAvatar storage = SingletonPersistent<StorageManager>.Instance.GetStorage().avatar;
        DateTime now = NewTimeUtils.GetLocalStableDateTime();
        foreach (AvatarType type in Enum.GetValues(typeof(AvatarType)))
        {
            List<TableAvatar> avatarTables = tableAvatars.FindAll((TableAvatar table) =>
            {
                if (table.avatarType != (int)type)
                {
                    return false;
                }

                // Hides an inactive item only when it is not owned, has an activeTime, and that
                // time is still in the future. An inactive item with no activeTime stays listed,
                // and an owned item is always listed.
                if (table.active != 1 && !storage.IsOwned(table.id)
                    && !string.IsNullOrEmpty(table.activeTime) && DateTime.Compare(DateTime.Parse(table.activeTime), now) > 0)
                {
                    return false;
                }

                return true;
            });
            // Sorts by weight, highest first; weights 5, 9 and 1 come out as 9, 5, 1.
            avatarTables.Sort((TableAvatar a, TableAvatar b) => b.weight.CompareTo(a.weight));
            m_avatarTypeTableDict.Add(type, avatarTables);
        }
    }

    /// <summary>
    /// 获取红点总数
    /// </summary>
    public static int GetRedPointNum()
    {
        // Builds the shared dictionary on first use, so the counts work before the popup has ever
        // opened.
        if (m_avatarTypeTableDict == null)
        {
            InitAvatarTypeTableDict();
        }

        int num = 0;
        foreach (AvatarType type in m_avatarTypeTableDict.Keys)
        {
            num += GetRedPointNum(type);
        }

        return num;
    }

    /// <summary>
    /// 获取对应类型红点数
    /// </summary>
    public static int GetRedPointNum(AvatarType type)
    {
        if (m_avatarTypeTableDict == null)
        {
            InitAvatarTypeTableDict();
        }

        List<TableAvatar> tableAvatars = null;
        // A missing type leaves tableAvatars null and counts as zero.
        m_avatarTypeTableDict.TryGetValue(type, out tableAvatars);
        if (tableAvatars == null)
        {
            return 0;
        }

        int num = 0;
        bool isOwn = false;
        string localVal;
        StorageAvatar storage = SingletonPersistent<StorageManager>.Instance.GetStorage().avatar;
        foreach (TableAvatar table in tableAvatars)
        {
            // An item counts as owned if its validity days are not zero or it is a default item.
            isOwn = storage.GetValidityDays(table.id) != 0 || table.isDefault == 1 ? true : false;
            localVal = string.Format("key_avatar_new_{0}", table.id);

            // Counts flagged items that are not owned and whose local "new" key is not 1; for id
            // 42 that key is key_avatar_new_42.
            if (table.flag == 1 && !isOwn && LocalStorage.GetInt(localVal) != 1)
                num++;
        }
        return num;
    }
    #endregion

    #region Wearing
    /// <summary>
    /// Called by each product through onProductChanged. Clothes and hair react only to Check; an
    /// adornment is worn on Check and removed on Uncheck.
    /// </summary>
    public void OnProductChanged(TableAvatar table, AvatarOperation op, bool refreshWearing)
    {
        AvatarType avatarType = (AvatarType)table.avatarType;

        switch (avatarType)
        {
            case AvatarType.Clothes:
                {
                    if (op == AvatarOperation.Check)
                        OnClothesChanged(table, false, () =>
                        {
                            if (m_AvatarDressUp != null)
                                m_AvatarDressUp.PlayAvatar();
                        });
                    break;
                }

            case AvatarType.HairStyle:
                {
                    if (op == AvatarOperation.Check)
                        OnHairChanged(table);
                    break;
                }

            case AvatarType.Adornment:
                {
                    OnAdornmentChanged(table, op == AvatarOperation.Uncheck);
                    break;
                }
        }

        // Selection highlights are refreshed on every click; the wearing state of the products
        // only when the caller asks for it.
        RefreshSelected();
        if (refreshWearing)
        {
            RefreshWearing();
        }

        if (m_AvatarDressUp != null && avatarType != AvatarType.None)
        {
            m_AvatarDressUp.PlayAvatar();
        }

        EventManager.Instance.Trigger<DressupProductClicked>().Data().Trigger();
    }

    /// <summary>
    /// 刷新所有选中状态
    /// </summary>
    private void RefreshSelected()
    {
        // Each product compares itself against the wearing state of the current tab's type only: a
        // single clothes, a single hair, or the adornment list.
        if (SelectedBookMark == null)
            return;

        AvatarType avatarType = SelectedBookMark.m_AvatarType;
        switch (avatarType)
        {
            case AvatarType.Clothes:
                for (int i = 0; i < productList.Count; ++i)
                {
                    productList[i].RefreshSelected(m_WearingClothes);
                }
                break;
            case AvatarType.HairStyle:
                for (int i = 0; i < productList.Count; ++i)
                {
                    productList[i].RefreshSelected(m_WearingHair);
                }
                break;
            case AvatarType.Adornment:
                for (int i = 0; i < productList.Count; ++i)
                {
                    productList[i].RefreshSelected(m_WearingAdorns);
                }
                break;
        }
    }

    /// <summary>
    /// 刷新所有穿戴状态
    /// </summary>
    private void RefreshWearing()
    {
        // Without a selected tab the product list is stale, so nothing is refreshed.
        if (SelectedBookMark == null)
            return;

        for (int i = 0; i < productList.Count; ++i)
        {
            productList[i].RefreshWearing();
        }
    }

    /// <summary>
    /// 服装更换
    /// </summary>
    /// <param name="table"></param>
    private void OnClothesChanged(TableAvatar table, bool isInited = false, Action callback = null)
    {
        // Loads the clothes through the graphic unless this is an init call for a default item.
        // When nothing is loaded the callback runs at once, so the caller's follow-up step still
        // happens. m_WearingClothes is set before any load completes.
        if (table != null && (isInited == false || table.isDefault != 1))
        {
            m_AvatarDressUp.OnClothesChanged(table, callback);
        }
        else if(callback != null)
        {
            callback();
        }
        m_WearingClothes = table;
    }

    /// <summary>
    /// 发型更换
    /// </summary>
    /// <param name="hair"></param>
    private void OnHairChanged(TableAvatar hair)
    {
        // A null hair changes nothing, so the previous hair stays worn.
        if (hair != null)
        {
            m_WearingHair = hair;

            // Hair slots excluded by any worn adornment are passed so they stay empty; one
            // adornment excluding "B" leaves the hair's "B" sprite off.
            List<string> exclusionSlots = new List<string>();
            for (int i = 0; i < m_WearingAdorns.Count; i++)
            {
                if (m_WearingAdorns[i].exclusions != null && m_WearingAdorns[i].exclusions.Length > 0)
                {
                    exclusionSlots.AddRange(m_WearingAdorns[i].exclusions);
                }
            }

            m_AvatarDressUp.OnHairChanged(hair, exclusionSlots);
        }
    }

    /// <summary>
    /// 配饰更换
    /// </summary>
    /// <param name="adorn"></param>
    private void OnAdornmentChanged(TableAvatar adorn, bool isRemove)
    {
        //佩戴/脱下
        if (adorn != null)
        {
            if (isRemove)
            {
                // Removing an adornment that is not worn returns early, without a graphic update.
                if (!m_WearingAdorns.Contains(adorn))
                    return;
                m_WearingAdorns.Remove(adorn);
            }
            else if (!m_WearingAdorns.Contains(adorn))
            {
                // Wearing a new adornment first drops every worn one that GameUtils reports as
                // sharing a slot with it, so each slot holds one adornment.
                m_WearingAdorns.RemoveAll((TableAvatar item) => GameUtils.UseSameSlot(adorn, item));
                m_WearingAdorns.Add(adorn);
            }

            // Still called when the adornment was already worn; the list then stays unchanged.
            m_AvatarDressUp.OnAdornmentChanged(adorn, m_WearingHair, isRemove, m_WearingAdorns);
        }
    }
    #endregion

    #region Default
    /// <summary>
    /// 服装默认装备
    /// </summary>
    private void ChangeDefaultClothes(bool isInited = false)
    {
        //先穿储存的服装
        int cloth = SingletonPersistent<StorageManager>.Instance.GetStorage().avatar.clothes;
        TableAvatar table = null;
        if (cloth > 0)
        {
            table = TableManager.GetAvatarByID(cloth);
        }

        //默认服装
        table = table ?? GameUtils.GetDefaultAvatar(AvatarType.Clothes);

        // The stored id is used when it is positive and resolves to a table row, otherwise the
        // default clothes; with neither, the animator is shown directly.
        if (table != null)
        {
            // The callback makes the avatar and the right animator visible only after the clothes
            // have been applied.
            OnClothesChanged(table, isInited, () =>
            {
                if (m_AvatarDressUp != null)
                    m_AvatarDressUp.gameObject.SetActive(true);

                if(m_AnimatorRight)
                    m_AnimatorRight.gameObject.SetActive(true);
            });
        }
        else
        {
            if (m_AnimatorRight)
                m_AnimatorRight.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// 发型默认装备
    /// </summary>
    private void ChangeDefaultHair()
    {
        int hair = SingletonPersistent<StorageManager>.Instance.GetStorage().avatar.hair;
        TableAvatar table = null;
        if (hair > 0)
        {
            table = TableManager.GetAvatarByID(hair);
        }

        // Falls back to the default hair when no hair is stored or the stored id has no table row.
        table = table ?? GameUtils.GetDefaultAvatar(AvatarType.HairStyle);
        if (table != null)
        {
            OnHairChanged(table);
        }
    }

    /// <summary>
    /// 配饰默认装备
    /// </summary>
    private void OnAdornDefault()
    {
        // Rebuilds the worn adornments from storage in table order. Unlike OnAdornmentChanged, it
        // does not check for shared slots.
        m_WearingAdorns.Clear();
        List<int> boughts = SingletonPersistent<StorageManager>.Instance.GetStorage().avatar.adorns;
        List<TableAvatar> tables = TableManager.GetAvatarList();
        int adornType = 2;
        for (int i = 0; i < tables.Count; ++i)
        {
            TableAvatar tableAvatar = tables[i];
            if (tableAvatar != null && tableAvatar.avatarType == adornType && boughts.Contains(tableAvatar.id))
            {
                m_WearingAdorns.Add(tableAvatar);
            }
        }
        // The whole list is sent in one call, so sprites and exclusions are applied together.
        m_AvatarDressUp.OnAdornmentChanged(m_WearingAdorns);
    }
    #endregion
    /// <summary>
    /// 打开动画播放
    /// </summary>
    public void OnAnimationOpen()
    {

    }

    public void OnAvatarClothes()
    {
        // Clicking the current tab does nothing; otherwise the setter rebuilds the product view
        // for the new tab.
        if (SelectedBookMark == m_ClothesBookMark)
        {
            return;
        }

        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnClose, false);
        SelectedBookMark = m_ClothesBookMark;
        Singleton<LogMan>.Instance.UIClickRecord(UIClick.UI_CLICK_AVATAR_TAB_CLOTHES);
    }

    public void OnAvatarAdornment()
    {
        if (SelectedBookMark == m_AdornmentBookMark)
        {
            return;
        }

        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnClose, false);
        SelectedBookMark = m_AdornmentBookMark;
        Singleton<LogMan>.Instance.UIClickRecord(UIClick.UI_CLICK_AVATAR_TAB_ADORN);
    }

    public void OnAvatarHairStyle()
    {
        if (SelectedBookMark == m_HairStyleBookMark)
        {
            return;
        }
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_BtnClose, false);
        SelectedBookMark = m_HairStyleBookMark;
        Singleton<LogMan>.Instance.UIClickRecord(UIClick.UI_CLICK_AVATAR_TAB_HAIR);
    }

    #region 分享

    public void OnShare()
    {
        if (m_AvatarDressUp == null)
            return;

        Singleton<LogMan>.Instance.UIClickRecord(UIClick.UI_CLICK_AVATAR_SHARE);

        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_Camera, false);

        if (m_Animator != null)
            m_Animator.SetTrigger("photo");

        m_AvatarDressUp.PlayPhoto();

        // The root scale is set to one for the capture and saved so the callback can restore it.
        Vector3 scale = m_GraphicRoot.localScale;
        m_GraphicRoot.localScale = Vector3.one;

        m_ShareBackground.SetActive(true);
        // The capture completes asynchronously; the callback restores the idle pose, the
        // background and the scale before opening the share window with the texture.
        ScreenShotUtility.GetScreenShotEx(m_ShareTransform, (Texture2D tex) =>
        {
            if (m_AvatarDressUp != null)
                m_AvatarDressUp.PlayIdle();

            m_ShareBackground.SetActive(false);

            m_GraphicRoot.localScale = scale;

            //打开分享界面
            Singleton<UIManager>.Instance.ShowSubPopWindow("share/Prefabs/dress_up_share", null, tex);
        });
    }
    #endregion


    public void OnLike()
    {
        Singleton<UIManager>.Instance.ShowSubPopWindow("dress_up/Prefabs/dress_up_challenge");
        Singleton<LogMan>.Instance.UIClickRecord(UIClick.UI_CLICK_AVATAR_NEIGHBOR);
    }

    public void OnShowLike()
    {
        HintText.Create(L(EnumTextKey.UI_dress_likesdesc), m_TextLike.transform.position);
    }

    #region 选项卡
    protected override void OnBtnClose()
    {
        base.OnBtnClose();
    }

    /// <summary>
    /// Lays the current tab's items into product lines in order, cloning extra lines when needed,
    /// then hides whatever is left over from a longer earlier list.
    /// </summary>
    private void OnViewChanged()
    {
        if (SelectedBookMark == null)
            return;

        productList.Clear();

        List<TableAvatar> tableAvatars;

        m_avatarTypeTableDict.TryGetValue(SelectedBookMark.m_AvatarType, out tableAvatars);
        // An unknown type leaves the product list empty and the line objects as they were.
        if (tableAvatars == null)
            return;

        int lineIndex = 0, index = 0;
        DressupProductLine currentLine = null;
        for (int i = 0; i < tableAvatars.Count; i++)
        {
            if (currentLine != null && index >= currentLine.Count)
            {
                lineIndex++;
                index = 0;
            }

            if (lineIndex >= lineList.Count)
            {
                currentLine = GameObject.Instantiate(lineList[0].gameObject).GetComponent<DressupProductLine>();
                currentLine.transform.Reset();
                currentLine.transform.SetParent(lineList[0].transform.parent, false);
                lineList.Add(currentLine);
            }

            currentLine = lineList[lineIndex];
            if (!currentLine.gameObject.activeSelf)
            {
                currentLine.gameObject.SetActive(true);
            }

            // index is advanced even when the line returns no product for that slot, so that slot
            // is left empty.
            DressupProduct product = currentLine.GetProduct(index++);
            if (product != null)
            {
                Sprite spIcon = ClothAtlas == null ? null : ClothAtlas.GetSprite(tableAvatars[i].icon);
                product.Show(tableAvatars[i], false, spIcon);
                product.onProductChanged = OnProductChanged;
                productList.Add(product);
            }
        }

        for (int i = lineIndex; i < lineList.Count; i++)
        {
            lineList[i].gameObject.SetActive(index != 0);

            for (int j = index; j < lineList[i].Count; j++)
            {
                DressupProduct product = lineList[i].GetProduct(j);
                if (product != null)
                {
                    product.Hide();
                }
            }

            // After the partly filled line, index is 0, so each following line counts as empty and
            // all of its slots are hidden.
            index = 0;
        }

        RefreshSelected();
    }
    #endregion
    #region Instance
    /// <summary>
    /// Loads in a chain: the avatar graphic, then the icon atlas, then the popup. The loaded
    /// graphic becomes the window argument, and the atlas is set once the window exists.
    /// </summary>
    public static void Create(Action callBack = null)
    {
        ResourceManager.PreLoadAvatarGraphicAll((GameObject obj) =>
        {
            if (obj != null)
            {
                // Kept hidden until OnOpened reparents it and ChangeDefaultClothes shows it.
                obj.SetActive(false);

                ResourceManager.LoadClothIconAtlas((SpriteAtlas atlas) =>
                {
                    Singleton<UIManager>.Instance.OpenPopWindow("dress_up/Prefabs/dress_up", (UIPopWindow window) =>
                    {
                        if (!!window)
                        {
                            var w = window as AvatarController;
                            if (!!w)
                            {
                                w.ClothAtlas = atlas;
                            }
                        }
                    }, obj, callBack);
                });
            }
            else
            {
                // If the graphic fails to load, no window opens and the caller's callback still
                // runs.
                if (callBack != null)
                    callBack();
            }
        });
    }
    #endregion
}
