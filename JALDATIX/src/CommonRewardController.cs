/*
 * Reward effect element that shows a signed amount and destroys its own object when OnShowEnd is
 * called.
 */
using UnityEngine;
using UnityEngine.UI;

public class CommonRewardController : MonoBehaviour
{

    public Text m_Text;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetOrder(int order)
    {
        if (GetComponent<ParticleSystem>() != null)
        {
            // Adds to the current sorting order instead of setting it, so repeated calls stack.
            GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder += order;
        }
    }

    public void SetNum(int num)
    {
        if (m_Text != null)
        {
            string str = num.ToString();
            // With this check, 5 becomes "+5", while 0 stays "0" and -3 stays "-3".
            if (num > 0)
            {
                str = $"+{num}";
            }
            m_Text.text = str;
        }
    }

    public void OnShowEnd()
    {
        Destroy(gameObject);
    }
}
