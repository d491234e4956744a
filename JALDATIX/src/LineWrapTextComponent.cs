/*
 * Stops full-width punctuation from starting a wrapped line of a UI Text. Whenever the Text's
 * vertices are marked dirty, WrapLine lays out the current string, finds the first line that opens
 * with one of the listed marks, and inserts a newline earlier so that the preceding character
 * moves down with it.
 */
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
[ExecuteInEditMode]
public class LineWrapTextComponent : MonoBehaviour
{
    /// <summary>
    /// Regex alternation of the full-width marks that must not begin a line.
    /// </summary>
    readonly string markList = @"(\！|\？|\，|\。|\》|\）|\：|\』|\」|\、|\；)";    
    StringBuilder textStr;
    Text textComp;
    void Awake()
    {
        textComp = GetComponent<Text>();        
        if (textComp != null)
            textComp.RegisterDirtyVerticesCallback(WrapLine);        
    }
    void OnDestroy()
    {       
        if (textComp != null)            
            textComp.UnregisterDirtyVerticesCallback(WrapLine);        
    }
    void WrapLine()
    {
        TextGenerationSettings settings = textComp.GetGenerationSettings(textComp.rectTransform.rect.size);        
        textComp.cachedTextGenerator.Populate(textComp.text, settings);        
        textStr = new StringBuilder(textComp.text);        
        var lines = textComp.cachedTextGenerator.lines;        
        int nextLine = -1;        
        for (int i = 1; i < lines.Count; i++)        
        {            
            var line = lines[i];            
            if (Regex.IsMatch(textComp.text[line.startCharIdx].ToString(), markList))            
            {                
                nextLine = line.startCharIdx - 1;                
                var nextLinfo = lines[i - 1];                
                // Matches one character plus the trailing run of color tags and marks that ends
                // the previous line. Example: if that line ends "好</color>" and the next line
                // starts "，", the match is "好</color>", of length 9, so the break is placed 9
                // characters before the mark.
                var pattern = @".(</color>|<color=#\w{6}>|" + markList + ")+$";                
                var matchs = Regex.Matches(textComp.text.Substring(nextLinfo.startCharIdx, line.startCharIdx - nextLinfo.startCharIdx), pattern);                
                // With no match, nextLine keeps startCharIdx - 1, so the newline still goes in
                // just before the previous line's last character.
                if (matchs.Count <= 0)                    
                    break;                
                var length = matchs[0].ToString().Length;                
                nextLine = lines[i].startCharIdx - length;                
                break;            
            }        
        }        
        if (nextLine >= 0)        
        {            
            textStr.Insert(nextLine, '\n');            
            // Setting text marks the vertices dirty again, so WrapLine runs on the new string and
            // can handle a later offending line.
            textComp.text = textStr.ToString();        
        }    
    }
}
