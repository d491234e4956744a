using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A table file is a bare JSON array of row objects, [{"id":1,...},{"id":2,...}], whose keys are
/// the row class's serialized (public) field names. JsonUtility needs an object at the top, so the
/// array is read and written wrapped as {"items":[...]}.
/// </summary>
public static class JsonHelper
{
    [Serializable]
    private class Wrapper<T>
    {
        public List<T> items;
    }

    /// <summary>
    /// The rows of a JSON array; an empty list for empty text.
    /// </summary>
    public static List<T> FromListJson<T>(string json)
    {
        if (json == null)
        {
            return new List<T>();
        }
        json = json.Trim().TrimStart('\uFEFF').Trim();
        if (json.Length == 0)
        {
            return new List<T>();
        }
        Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>("{\"items\":" + json + "}");
        return wrapper != null && wrapper.items != null ? wrapper.items : new List<T>();
    }

    /// <summary>
    /// The list as a JSON array in the same form FromListJson reads; a null list gives "[]".
    /// </summary>
    public static string ToListJson<T>(List<T> list)
    {
        var wrapper = new Wrapper<T> { items = list ?? new List<T>() };
        string json = JsonUtility.ToJson(wrapper);
        int start = json.IndexOf('[');
        int end = json.LastIndexOf(']');
        return start >= 0 && end > start ? json.Substring(start, end - start + 1) : "[]";
    }
}
