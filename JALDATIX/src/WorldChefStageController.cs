/*
 * One stage entry in the help popup, lit when selected.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class WorldChefStageController : MonoBehaviour
{
    public GameObject Light;
    public GameObject LightEffect;

    public Text StageName;
    public Image Icon;

    public GameObject YoursText;
    
    public void SetSelect(bool isSelect)
    {
        Light.SetActive(isSelect);
        LightEffect.SetActive(false);
        if (isSelect)
        {
            // The glow effect turns on 1.2 seconds later; the gameObject check skips it if the
            // object was destroyed in the meantime.
            StartCoroutine(ShowLightEffect());
        }
        // YoursText is optional and may be left unset.
        if (YoursText != null)
        {
            YoursText.gameObject.SetActive(isSelect);
        }
    }
    
    private IEnumerator ShowLightEffect()
    {
        var waitFor = new WaitForSeconds(1.2f);
        yield return waitFor;
        if (gameObject)
        {
            LightEffect.SetActive(true);            
        }
    }
}
