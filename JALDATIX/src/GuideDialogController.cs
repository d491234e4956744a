/*
 * Fills a guide dialog with the localized text for a key, shows or hides its "next" marker, moves
 * it to a canvas-local point and shows it.
 */
using UnityEngine;
using UnityEngine.UI;

public class GuideDialogController : UIGuideWindow
{
    public Text m_DialogText;
    public GameObject m_NextObject;

    void Start()
    {

    }

    public void ShowDialog(string key, Vector2 canvasPoint,bool hasNext = false)
    {
        m_DialogText.text = Singleton<LanguageManager>.Instance.GetStringByKey(key);
        m_NextObject.SetActive(hasNext);
        transform.localPosition = canvasPoint;

        Show();
    }
}
