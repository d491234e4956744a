/*
 * Describes one GM panel control, either a single button or an input row. Two factories each fill
 * only the fields that their GMUIType uses.
 */
using UnityEngine;
using UnityEngine.UI;

public class GMUIItem
{
    public Text               buttonLabel;

    public string             btnName;
    public string             btnName2;
    public string             placeText1;
    public string             placeText2;
    public GMUIType           type;
    public UnityEngine.Events.UnityAction       btnCallback;
    public UnityEngine.Events.UnityAction<string, string>  inputCallback1;
    public UnityEngine.Events.UnityAction<string, string>  inputCallback2;

    /// <summary>
    /// Leaves the input callbacks and placeholder texts null; only btnName and btnCallback carry
    /// data for BUTTON items.
    /// </summary>
    public static GMUIItem CreateButton(string btnName, UnityEngine.Events.UnityAction callback)
    {
        return new GMUIItem
        {
            btnName         = btnName,
            type            = GMUIType.BUTTON,
            btnCallback     = callback,
        };
    }

    /// <summary>
    /// btnName1 is stored in btnName, so both item types share that field. Each input callback
    /// receives two strings.
    /// </summary>
    public static GMUIItem CreateInput(string placeText1, string placeText2, string btnName1, string btnName2, UnityEngine.Events.UnityAction<string, string> callback1, UnityEngine.Events.UnityAction<string, string> callback2)
    {
        return new GMUIItem
        {
            placeText1  = placeText1,
            placeText2  = placeText2,
            btnName     = btnName1,
            btnName2    = btnName2,
            type        = GMUIType.INPUT_FIELD,
            inputCallback1=callback1,
            inputCallback2= callback2
        };
    }
}
