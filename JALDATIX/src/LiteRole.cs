/*
 * Moves a role in a straight line rather than along a grid path. Each FindPath overload records
 * the start, end and duration, and WalkStep interpolates between them using the time walked.
 */
using UnityEngine;
using System.Collections.Generic;

public class LiteRole : Role {

	protected float walkDuration = 0;
	protected Vector3  walkBegan = Vector3.zero;
	protected Vector3  walkEnded = Vector3.zero;

	/// <summary>
	/// A zero duration finishes on the first step. On arrival the role snaps to the end, the timer
	/// resets and true is returned.
	/// </summary>
	public override bool WalkStep(float dt)
	{
		bool ret = false;
		walkingTime += dt;
		if (walkingTime >= walkDuration)
		{
			WalkTo(walkEnded);
			walkingTime = 0;
			ret = true;
		}
		else
		{
			if (walkDuration > 0)
            {
				Vector3 cur = Vector3.Lerp(walkBegan, walkEnded, walkingTime/walkDuration);
				WalkTo(cur);
            }
		}

		return ret;
	}

	public override bool FindPath (Vector3 endPoint)
	{
		Vector3 startPos = Position;

		float dis = Mathf.Pow (endPoint.x - startPos.x, 2) + Mathf.Pow (endPoint.y - startPos.y, 2);

		walkBegan = Position;
		walkEnded = endPoint;
		dis = Mathf.Sqrt (dis);
		// Dividing by Speed times tile width makes Speed tiles per second: a distance of 3 tiles
		// at speed 1.5 takes 2 seconds. The tile overloads measure in tiles and divide by Speed
		// directly.
		walkDuration = dis / (Speed * LevelManager.Instance.GetTileSize().x);
		return true;
	}

	public override bool FindPath(Tile2 endPoint)
	{
		Tile2 startPos = LevelManager.Instance.GetTileByPosition (Position);

		Tile2 go = endPoint;

		float dis = Mathf.Pow (endPoint.x - startPos.x, 2) + Mathf.Pow (endPoint.y - startPos.y, 2);

		walkBegan = Position;
		walkEnded = LevelManager.Instance.GetPostionByTile (go);
		dis = Mathf.Sqrt (dis);
		walkDuration =  dis/Speed;

		return true;
	}

	/// <summary>
	/// Picks the nearest tile by straight-line distance, with the first one winning ties. It
	/// returns false when the walk would last 0.01 seconds or less, meaning the role is already
	/// there.
	/// </summary>
	public  override bool FindPath(List<Tile2> endPoints)
	{
		Tile2 startPos =  LevelManager.Instance.GetTileByPosition (Position);

		Tile2 go = startPos;
		float min = 0;
		for (int i = 0; i < endPoints.Count; i++) {
			float dis = Mathf.Pow (endPoints [i].x - startPos.x, 2) + Mathf.Pow (endPoints [i].y - startPos.y, 2);
			if (i == 0 || dis < min) {
				go = endPoints [i];
				min = dis;
			}
		}

		walkBegan = Position;
		walkEnded = LevelManager.Instance.GetPostionByTile (go);
		min = Mathf.Sqrt (min);
		walkDuration =  min/Speed;

		if (walkDuration > 0.01f)
			return true;
		return false;
	}
}
