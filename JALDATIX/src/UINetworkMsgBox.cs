/*
 * Message box variant whose OnOpened repeats the base title and content setup. It then puts the
 * whole btnText on the first button, with no '|' split and the localized OK text as default, and
 * forces that button active.
 */
using JALDATIX;
using UnityEngine;
using UnityEngine.UI;

public class UINetworkMsgBox : UIMsgBox
{
    protected override void OnOpened(object arg)
    {
        base.OnOpened(arg);

        this.m_arg = arg as UIMsgBoxArg;

        txtContent.text = m_arg.content;

        if (txtTitle != null)
        {
            if (string.IsNullOrEmpty(m_arg.title))
            {
                m_arg.title = Localization.L(EnumTextKey.ui_common_title_notice);
            }
            txtTitle.text = m_arg.title;
        }

        if (buttons.Length > 0)
        {
            if (string.IsNullOrEmpty(m_arg.btnText))
            {
                // The default label is stored back into the argument, as the title is.
                m_arg.btnText = Localization.L(EnumTextKey.common_ok);
            }
            UIUtils.SetButtonText(buttons[0], m_arg.btnText);
            UIUtils.SetActive(buttons[0], true);
        }
    }
}
