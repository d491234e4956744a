/*
 * Clones a GameObject, returning null instead of cloning when the source is null or destroyed.
 */
using UnityEngine;

public static class GameObject_Instantiate{
	public static GameObject Instantiate( this GameObject _this)
	{
		if( _this == null)
			return null;
		GameObject newObj = GameObject.Instantiate(_this) as GameObject;
		return newObj;
	}

	public static GameObject Instantiate( this GameObject _this, Vector3 position, Quaternion rotation)
	{
		if( _this == null)
			return null;
		GameObject newObj = _this.Instantiate();
        // Reuses the parameterless overload, then writes position and rotation as local values on
        // the clone after it is created.
        newObj.transform.localPosition = position;
        newObj.transform.localRotation = rotation;
		return newObj;
	}


}
