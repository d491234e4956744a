/*
 * One row of the GM command list. Init stores the command code, its description and the owning
 * DebuggerGMController, and colours the label red when canClick is set and black otherwise.
 * OnClick sends a non-empty code to DebuggerController.OnGMFromCodeList when copyCodeToPanel is
 * set, or otherwise to the panel's OnParas.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebuggerGMButtonController : MonoBehaviour
{
    public Text DesText;

    bool CanClick;
    string Code;
    string DesStr;
    bool CopyCodeToPanel;
    DebuggerGMController GMController;

    public  void Init(DebuggerGMController gMController, bool canClick, string code, string desc,bool copyCodeToPanel)
    {
        CanClick = canClick;
        Code = code;
        DesStr = desc;
        GMController = gMController;
        CopyCodeToPanel = copyCodeToPanel;

        if (CanClick)
        {
            DesText.color = Color.red;
        }
        else
        {
            DesText.color = Color.black;
        }

        DesText.text = DesStr;
    }
  
    /// <summary>
    /// CanClick only sets the colour; clicks run either way.
    /// </summary>
    public void OnClick()
    {
        if(string.IsNullOrEmpty(Code) == false)
        {
            if (CopyCodeToPanel)
            {
                GMController.mDebuggerController.OnGMFromCodeList(Code);
            }
            else
            {
                GMController.OnParas(Code);
            }
        }
    }
}
