/*
 * Init caches globals table row 0, which V then returns.
 */
using JALDATIX.Framework;

public class Globals : Singleton<Globals>
{
  private TableGlobals m_Globals;

  public void Init()
  {
    m_Globals = TableManager.GetGlobalsByIndex(0);
  }

  public TableGlobals V { get { return m_Globals; } }
}
