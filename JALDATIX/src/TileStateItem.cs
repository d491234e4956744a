/*
 * Button for one tile state in a palette. On start it subscribes to init messages, finds or
 * creates a child image tinted with the state's colour, and hooks its button click. A message
 * carrying the same state triggers that click handler. OnSelected turns the background green or
 * white.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
[RequireComponent(typeof(Button))]
public class TileStateItem : MonoBehaviour, IEventHandler<TileStateInitMessage>
{
    public TileState state;
    public Image stateImage;
    public Image bgImage;

    // Use this for initialization
    void Start()
    {
        EventManager.Instance.Subscribe<TileStateInitMessage>(this);

        bgImage = gameObject.GetComponent<Image>();
        bgImage.color = Color.white;

        Transform imageTrans = null;
        // With no child present, a child image is made from the background's sprite at native
        // size. Otherwise the first child's image is used.
        if (transform.childCount <= 0)
        {
            imageTrans = new GameObject("Iamge").transform;
            imageTrans.SetParent(transform);
            imageTrans.Reset();
            stateImage = imageTrans.gameObject.AddComponent<Image>();
            stateImage.sprite = bgImage.sprite;
            stateImage.SetNativeSize();
        }
        else
        {
            imageTrans = transform.GetChild(0);
            stateImage = imageTrans.gameObject.GetComponent<Image>();
        }
        stateImage.color = TileColor.GetColor(state);

        Button button = gameObject.GetComponent<Button>();
        button.onClick.AddListener(OnClick);
    }

    void OnDestroy()
    {
        // Unsubscribing here balances the subscription made in Start.
        EventManager.Instance.Unsubscribe<TileStateInitMessage>(this);
    }

    public void OnNotify(TileStateInitMessage msg)
    {
        if (msg.state == state)
        {
            OnClick();
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnClick()
    {
    }

    public void OnSelected(bool selected)
    {
        bgImage.color = selected ? Color.green : Color.white;
    }
}
