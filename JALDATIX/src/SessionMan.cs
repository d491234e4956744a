using JALDATIX;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 用来标记各种本次运行过程中需要的状态
/// </summary>
public class SessionMan:Singleton<SessionMan>
{
    /// <summary>
    /// Session-only state that is never persisted. Values are always true, so presence of the key
    /// is the flag.
    /// </summary>
    private Dictionary<string, bool> _activityPoped = null; // 记录本次启动已经在activity被提示过的商品
	
	private Dictionary<string, bool> marks;

	public SessionMan()
	{
        _activityPoped = new Dictionary<string, bool>();
		marks = new Dictionary<string, bool> ();
	}


	/// <summary>
	/// Clears both sets, so every activity and mark counts as unseen again.
	/// </summary>
	public void reload(){
		_activityPoped.Clear ();
		marks.Clear ();
	}
  #region _activityPoped  
    /// <summary>
    /// 查询商品blockID是否已经提示过
    /// </summary>
    /// <param name="activityInstanceId"></param>
    public bool isActivityPopForInstanceId(string activityInstanceId)
    {
        // A null id throws, as Dictionary rejects null keys.
        return _activityPoped.ContainsKey(activityInstanceId);
    }
    /// <summary>
    /// 记录商品blockID已经提示
    /// </summary>
    /// <param name="activityInstanceId"></param>
    public void setActivityPopForInstanceId(string activityInstanceId)
    {
        _activityPoped[activityInstanceId] = true;
    }
	#endregion

	#region mark

	/// <summary>
	/// 判断某事是否已经发生，比如说xxxLottery进入过商店页面，不用写这么多变量区分。
	/// </summary>
	/// <returns><c>true</c>, if mark was hased, <c>false</c> otherwise.</returns>
	/// <param name="markName">Mark name.</param>
	public bool hasMark(string markName){
		return marks.ContainsKey (markName);
	}

	public void mark(string markName )
	{
		// Marking twice is harmless, because the indexer overwrites the entry.
		marks [markName] = true;
	}

	#endregion 
}
