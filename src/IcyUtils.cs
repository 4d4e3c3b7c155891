/*
 * Extension helpers: picking vector components, per-component scaling, taking list items out while
 * returning them, finding a PlayerObject among the first two players, an order-free inclusive
 * range test and a check for an all-zero colour.
 */
using System.Collections.Generic;
using UnityEngine;

public static class IcyUtils {

    public static Vector2 xy(this Vector3 value)
    {
        return new Vector2(value.x, value.y);
    }

    public static Vector2 yz(this Vector3 value)
    {
        return new Vector2(value.y, value.z);
    }

    public static Vector2 xz(this Vector3 value)
    {
        return new Vector2(value.x, value.z);
    }

    public static Vector3 asVec3(this Vector2 value, float zVal = 0)
    {
        return new Vector3(value.x, value.y, zVal);
    }

    public static Vector3 ScaleVec(this Vector3 value, Vector3 rhs)
    {
        value.x *= rhs.x;
        value.y *= rhs.y;
        value.z *= rhs.z;
        return value;
    }

	/// <summary>
	/// Takes the last item; on an empty list the indexer throws before anything is removed.
	/// </summary>
	public static T Pop<T>(this List<T> list)
	{
		T t = list[list.Count - 1];
		list.RemoveAt(list.Count - 1);
		return t;
	}

    public static T GetAndRemove<T>(this List<T> list, int index)
    {
        T t = list[index];
        list.RemoveAt(index);
        return t;
    }

    /// <summary>
    /// Compares only against players[0] and players[1], which must both exist, and returns null if
    /// neither matches.
    /// </summary>
    public static PlayerObject GetPlayerScript(this GameObject obj)
    {
        if(PlayerObject.players[0].gameObject == obj)
        {
            return PlayerObject.players[0];
        }
        if(PlayerObject.players[1].gameObject == obj)
        {
            return PlayerObject.players[1];
        }
        return null;
    }

    public static PlayerObject GetPlayerScript(this Collision2D obj)
    {
        if (PlayerObject.players[0].gameObject == obj.gameObject)
        {
            return PlayerObject.players[0];
        }
        if (PlayerObject.players[1].gameObject == obj.gameObject)
        {
            return PlayerObject.players[1];
        }
        return null;
    }

    /// <summary>
    /// Inclusive, and accepts bounds in either order: both 5.InRange(10, 1) and 5.InRange(1, 10)
    /// are true.
    /// </summary>
    public static bool InRange(this int val, int min, int max)
    {
        return (val <= max && val >= min || val <= min && val >= max);
    }

    /// <summary>
    /// True only when all four channels are exactly zero.
    /// </summary>
    public static bool IsEmpty(this Color col)
    {
        return col.r == 0f && col.g == 0f && col.b == 0f && col.a == 0f;
    }
}
