/*
 * Base for moving characters. It holds the renderer and a tile path, and Position reads and writes
 * the renderer's transform while keeping its sorting order in step. FindPath fills path through
 * the A* search, and WalkStep moves along that path at Speed tiles per second, turning the
 * renderer toward each move through WalkTo.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Role {

	public RoleRenderer renderer = null;

	public float walkingTime=0;

	public virtual float Speed
	{
		get
		{
			return 0;
		}
	}

	public List<Tile2> path = new List<Tile2>();
	public virtual void Update(float dt)
	{

	}


	/// <summary>
	/// With no renderer, reading gives zero and writing is ignored.
	/// </summary>
	public Vector3 Position {
		get{ 
			if (!renderer)
				return Vector3.zero;
			return renderer.transform.position;
		}
		set{ 
			if (renderer) {
				renderer.transform.position = value;
				SortedOrder = LevelManager.Instance.GetMap().GetOrderByPosition(value);
			}
		}
	}

	public virtual int SortedOrder
    {
        set
        {
			if(renderer != null)
            {
				renderer.SortedOrder = value;
            }
        }
    }

	public virtual void Pause()
    {
        if(renderer != null)
        {
			renderer.Pause();
        }
    }

	public virtual void Resume()
    {
		if (renderer != null)
		{
			renderer.Resume();
		}
	}

	public void InitPosition (Tile2 tile)
	{
		Vector3 pos = LevelManager.Instance.GetPostionByTile (tile);

		this.Position = pos;
	}

	/// <summary>
	/// Horizontal movement wins over vertical. With no change in either, the role faces Left.
	/// </summary>
	public void WalkTo(Vector3  pos)
	{
		if (renderer)
		{
			Vector3 curPos = Position;
			MapDirection dir = MapDirection.Left;
			if (pos.x < curPos.x)
			{
				dir = MapDirection.Left;
			}
			else
			if (pos.x > curPos.x)
			{
				dir = MapDirection.Right;
			}
			else
			if (pos.y > curPos.y)
			{
				dir = MapDirection.Up;
			}
			else
			if (pos.y < curPos.y)
			{
				dir = MapDirection.Down;
			}
			renderer.Walk(dir);

			this.Position = pos;
		}
	}


	/// <summary>
	/// steps is the number of tiles covered so far. On a 4-tile path at speed 2, 0.75 seconds gives
	/// 1.5, halfway between path[1] and path[2]. Once steps passes 3, the role snaps to the last
	/// tile and true is returned; path is not cleared.
	/// </summary>
	public virtual bool WalkStep(float dt)
	{
		bool ret = false;
		Map map = LevelManager.Instance.GetMap ();
		if (path != null && path.Count > 0)
		{
			walkingTime += dt;
			float steps = walkingTime*Speed;
			if (steps > path.Count-1)
			{
				Tile2 tilepoint = path[path.Count - 1];
				WalkTo(map.GetPostionByTile(tilepoint));
				walkingTime = 0;
				ret = true;
			}
			else
			if (steps>=0)
			{
				Tile2 tilepoint1 = path[Mathf.FloorToInt(steps)];
				Tile2 tilepoint2 = path[Mathf.CeilToInt(steps)];
				Vector3 cur;
				Vector3 t1 = map.GetPostionByTile(tilepoint1);
				Vector3 t2 = map.GetPostionByTile(tilepoint2);
				cur = Vector3.Lerp(t1, t2, steps - Mathf.Floor(steps));
				WalkTo(cur);
			}
			else
			{
                Debug.LogError("RoleWalkingState Error: steps = " + steps);
            }
		}

		return ret;
	}

	public virtual bool FindPath (Vector3 endPoint)
	{
		Tile2 goalTile =  LevelManager.Instance.GetTileByPosition (endPoint);
		return FindPath(goalTile);
	}

	public virtual bool FindPath(Tile2 endPoint)
	{
		path = new List<Tile2> ();//寻路的结果

		Tile2 startTile = LevelManager.Instance.GetTileByPosition(Position);

		// A failed search leaves path null. The error is logged only when start and goal differ in
		// both x and y.
		path = Singleton<NewAStar.SpatialAStar>.Instance.Search(startTile, endPoint);
		if (path == null)
		{
			if (startTile.x != endPoint.x && startTile.y != endPoint.y) { Debug.LogErrorFormat("Error: can NOT reached.from[{0}] to [{1}]", startTile, endPoint); }
			return false;
		}

		return true;
	}

	public  virtual bool FindPath(List<Tile2> endPoints)
	{		
		path = new List<Tile2> ();//寻路的结果
		// Keeps the search with the fewest tiles; a path of 999 or more tiles is never chosen, and
		// path stays an empty list when nothing is found.
		int min = 999;
		Tile2 startTile = LevelManager.Instance.GetTileByPosition(Position);

		Tile2 goTile = Tile2.zero;


		for (int i = 0; i < endPoints.Count; i++) {
			var rlt = Singleton<NewAStar.SpatialAStar>.Instance.Search(startTile, endPoints[i]);


			if (rlt != null && rlt.Count < min) {
				goTile = endPoints [i];
				min = rlt.Count;
				path = rlt;
			}
		}
		if (path == null || path.Count <= 0)
		{
			if (startTile.x != goTile.x && startTile.y != goTile.y) { Debug.LogErrorFormat("Error: can NOT reached.from[{0}] to [{1}]", startTile, goTile); }
			return false;
		}

		return true;
	}

	public virtual bool OnTouchBegan(Vector3 worldPosition)
	{if(renderer == null)
        {
			return false;
		}
		return renderer.OnTouchBegan(worldPosition);
	}

	public virtual  bool OnTouchEnded(Vector3 worldPosition,bool alreadyHit)
	{if(renderer == null)
        {
			return false;
		}
		return renderer.OnTouchEnded(worldPosition, alreadyHit);
	}
}
