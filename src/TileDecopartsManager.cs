/*
 * A singleton registry that maps grid coordinates to IceRink objects, with at most one per
 * coordinate; UpdateIceRink replaces any existing entry, and GetIceRink returns null for
 * coordinates with no entry.
 */
using UnityEngine;
using System.Collections.Generic;

public class TileDecopartsManager : Singleton<TileDecopartsManager>
{
    [SerializeField]
    Dictionary<Vector2Int, IceRink> m_IceRinks = new Dictionary<Vector2Int, IceRink>();


    protected override void Initialize()
    {

    }

    public void UpdateIceRink(Vector2Int coord, IceRink iceRink)
    {
        if (m_IceRinks.ContainsKey(coord))
        {
            m_IceRinks.Remove(coord);
        }

        m_IceRinks.Add(coord, iceRink);
    }

    /// <summary>
    /// Removes by coordinate only; the iceRink argument is not compared, so whatever is stored at
    /// that coordinate is removed.
    /// </summary>
    public void UnregisterIceRink(Vector2Int coord, IceRink iceRink)
    {
        if (!m_IceRinks.ContainsKey(coord))
        {
            return;
        }

        m_IceRinks.Remove(coord);
    }

    public IceRink GetIceRink(Vector2Int coord)
    {
        if (m_IceRinks.ContainsKey(coord))
        {
            return m_IceRinks[coord];
        }

        return null;
    }
}
