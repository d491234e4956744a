/*
 * Opens the settings popup and tracks whether the settings view or the news view is current.
 * OnSetting shows the panel, OnNews hides it, and asking for the current view again does nothing.
 */
using UnityEngine;

public class SettingController : UIPopWindow
{
    public SettingPanel settingPanel;
        
    private ShowingStatus _showingStatus;

    protected override void OnOpened(object arg)
    {
        base.OnOpened(arg);
        settingPanel.gameObject.SetActive(true);
        // Reset to None so the OnSetting call below is never skipped when the popup reopens.
        _showingStatus = ShowingStatus.None;

        settingPanel.Init();
        OnSetting();
    }

    void OnSetting()
    {
        if(_showingStatus == ShowingStatus.Setting)
        {
            return;
        }
        _showingStatus = ShowingStatus.Setting;
        settingPanel.Show();
    }

    void OnNews()
    {
        if(_showingStatus == ShowingStatus.News)
        {
            return;
        }
        _showingStatus = ShowingStatus.News;
        settingPanel.Hide();
    }

    enum ShowingStatus
    {
        None,
        Setting,
        News,
    }
}
