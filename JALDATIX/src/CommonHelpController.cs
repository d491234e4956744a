/*
 * Shows a paged help popup for the help key passed as the open argument. It collects every help
 * table row with that key and loads the sprite asset set named by the first row. Only then does it
 * build the page dots and draw the first page. Each page is either image-with-caption (type 0) or
 * text-only (type 1), and the left and right buttons step through the pages, hiding at either end.
 * UpdateUi needs _spriteAssets and _points, so it first runs from the load callback and not from
 * OnOpened.
 */
using System.Collections.Generic;
using JALDATIX.Framework;
using UnityEngine;
using UnityEngine.UI;

public class CommonHelpController : UISubPopWindow
{
    public Text titleText;
    public Text contentText;
    public Image image;
    public Button leftBtn;
    public Button rightBtn;
    public GameObject pointPrefab;
    public HorizontalLayoutGroup pointLayout;

    private CommonHelpPoint[] _points;
    private SpriteAssets _spriteAssets;
    private string _helpKey;
    private int _currIdx;
    private List<TableHelp> _helpDatas;

    protected override void OnOpened(object arg)
    {
        // When IsActivity is already true, the call returns before any state is reset.
        if (IsActivity) return;
        base.OnOpened(arg);

        // A non-string argument also becomes null here and throws below.
        _helpKey = arg as string;
        if (string.IsNullOrEmpty(_helpKey))
            throw new UnityException("group cannot be null.");

        // Stays hidden until the sprite assets arrive.
        image.enabled = false;
        Init();
    }

    private void Init()
    {
        InitHelpDatas();
        _currIdx = 0;
    }

    private void InitHelpDatas()
    {
        _helpDatas = new List<TableHelp>();
        List<TableHelp> helpDatas = TableManager.GetHelpList();
        // Table order is kept, so pages appear in the order their rows are listed.
        for (int i = 0; i < helpDatas.Count; i++)
        {
            if (helpDatas[i].helpKey == _helpKey)
            {
                _helpDatas.Add(helpDatas[i]);
            }
        }

        if (_helpDatas.Count == 0)
            throw new UnityException("No help data found.");

        var helpData = _helpDatas[0];
        // Every page's sprite is looked up in this one asset set, named by the first matching row.
        ResourceManager.LoadSpriteAssets(helpData.spriteAssetsName, helpData.group, helpData.bundleName, delegate(SpriteAssets assets)
        {
            _spriteAssets = assets;
            InitPoints();
            image.enabled = true;
            UpdateUi();
        });
    }

    private void InitPoints()
    {
        _points = new CommonHelpPoint[_helpDatas.Count];
        // With a single page no dots are made and the array holds only nulls; UpdatePoints has the
        // same Length > 1 guard, so those nulls are never touched.
        for (int i = 0; (_points.Length > 1) && i < _points.Length; ++i)
        {
            GameObject obj = Instantiate(pointPrefab);
            var point = obj.GetComponent<CommonHelpPoint>();
            obj.transform.SetParent(pointLayout.transform);
            obj.transform.localScale = Vector3.one;
            _points[i] = point;
        }

        Destroy(pointPrefab);
    }

    private void UpdateUi()
    {
        var helpData = _helpDatas[_currIdx];
        titleText.text = Singleton<LanguageManager>.Instance.GetStringByKey(helpData.titleKey);
        contentText.text = Singleton<LanguageManager>.Instance.GetStringByKey(helpData.contentKey);

        // 图片类型
        if (helpData.type == 0)
        {
            image.enabled = true;
            image.sprite = _spriteAssets.GetSprite(helpData.spriteName);
            // Image pages put the caption below the image: y -86, height 77, centred text.
            UIUtils.SetLocalPositionY(contentText.rectTransform, -86);
            contentText.rectTransform.sizeDelta = new Vector2(contentText.rectTransform.sizeDelta.x, 77);
            contentText.alignment = TextAnchor.MiddleCenter;
        }
        // 文本类型
        else if(helpData.type == 1)
        {
            image.enabled = false;
            // Text pages centre the content at y 0 with height 155 and left alignment. Any other
            // type value leaves the image and layout as the previous page set them.
            UIUtils.SetLocalPositionY(contentText.rectTransform, 0);
            contentText.rectTransform.sizeDelta = new Vector2(contentText.rectTransform.sizeDelta.x, 155);
            contentText.alignment = TextAnchor.MiddleLeft;
        }
        
        UpdatePoints();

        // With three pages, index 0 shows only the right button, index 2 only the left one, and
        // index 1 both.
        leftBtn.gameObject.SetActive(_currIdx > 0);
        rightBtn.gameObject.SetActive(_currIdx < _helpDatas.Count - 1);
    }

    private void UpdatePoints()
    {
        for (int i = 0; (_points.Length > 1) && (i < _points.Length); ++i)
        {
            if (_currIdx == i)
                _points[i].Show();
            else
                _points[i].Hide();
        }
    }

    public void OnLeft()
    {
        _currIdx--;
        // Clamps at the first page: left at index 0 gives -1, which becomes 0, and the page is
        // redrawn unchanged.
        _currIdx = _currIdx >= 0 ? _currIdx : (_currIdx = 0);
        UpdateUi();
    }

    public void OnRight()
    {
        _currIdx++;
        // Clamps at the last page: with 3 pages, index 2 steps to 3, which becomes 2.
        _currIdx = _currIdx < _helpDatas.Count ? _currIdx : (_currIdx = _helpDatas.Count - 1);
        UpdateUi();
    }
}
