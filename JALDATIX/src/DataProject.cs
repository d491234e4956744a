/*
 * Serializable project settings: texture post-import ignore entries, plus Spine event settings
 * with a directory and separate waiter and customer lists of clip, event and duration entries.
 */
using System.Collections.Generic;


[System.Serializable]
public class ProjectConfig
{
  public List<string> texturePostImportIgnores = new List<string>();
  public SpineEventsConfig spineEvents = new SpineEventsConfig();
}

[System.Serializable]
public class SpineEventsConfig
{
  [System.Serializable]
  public class SpineEvent
  {
    public string clip = "";
    public string evt = "";
    public float duration = 0f;
  }

  public string dir = "";
  public List<SpineEvent> waiter = new List<SpineEvent>();
  public List<SpineEvent> customer = new List<SpineEvent>();
}
