/*
 * A speech bubble for one side of a story; PlayStory shows it and, when a Text is assigned, sets
 * the text looked up by the entry's key.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class StoryDialog : MonoBehaviour
{
    public Text m_Text;

    private void Start()
    { 
    }

    private void Update()
    {
    }

    public void PlayStory(TableStory story)
    {
        Show();

        if (m_Text)
            m_Text.text = Singleton<LanguageManager>.Instance.GetStringByKey(story.text);
    }

    public void Show()
    {
        this.gameObject.SetActive(true);
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
    }
}
