using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Nodes are strings. The first character stands for the root and is never read for position; each
/// following digit 0 to 3 picks a child. Level is the string length, so the root is level 1 and
/// leaves have length depth.
/// </summary>
public class QuadTree
{
    private Bounds rootAABB;
    private Dictionary<string, float> cache;
    private Queue<string> cachedIdents;
    private int maxCacheCount;
    private int depth;

    /// <param name="bounds">AABB of root node</param>
    /// <param name="treeDepth">maximum depth of the tree</param>
    public QuadTree(Bounds bounds, int treeDepth, int maxCached=1000)
    {
        rootAABB = bounds;
        cache = new Dictionary<string, float>(maxCached);
        cachedIdents = new Queue<string>(maxCached);
        maxCacheCount = maxCached;
        depth = treeDepth;
    }

    public string[] GetChildren(string ident)
    {
        // Children are built without checking IsLeaf, so callers must stop at leaves themselves.
        return new string[] 
        { 
            ident + '0', 
            ident + '1', 
            ident + '2', 
            ident + '3' 
        };
    }

    public string GetChild(string ident, int i)
    {
        return ident + i.ToString();
    }

    public bool IsLeaf(string ident)
    {
        return ident.Length == depth;
    }

    public int GetLevel(string ident)
    {
        return ident.Length;
    }

    /// <summary>
    /// Gets the square distance between the query point and a node.
    /// </summary>
    /// <returns>The square distance.</returns>
    /// <param name="ident">Node ident string</param>
    /// <param name="p">Query point</param>
    public float SqrDistance_deprec(string ident, Vector3 p)
    {
        // add or remove from cache
        if (!cache.ContainsKey(ident))
        {
            // if exceeds threshold, delete first
            if (cachedIdents.Count >= maxCacheCount)
                cache.Remove(cachedIdents.Dequeue());

            float val = GetAABB(ident).SqrDistance(p);
            // Eviction is first in, first out, not least recently used.
            cachedIdents.Enqueue(ident);
            cache.Add(ident, val);
        }

        return cache[ident];
    }

    /// <summary>
    /// Computes the distance each call; nothing is cached.
    /// </summary>
    public float SqrDistance(string ident, Vector3 p)
    {
        return GetAABB(ident).SqrDistance(p);
    }
    
    /// <summary>
    /// Gets the bounds of a node.
    /// </summary>
    /// <returns>The bounds of the node with the provided ident string.</returns>
    /// <param name="ident">Node identification string.</param>
    public Bounds GetAABB(string ident)
    {
        // Only size.x is used, so the root is treated as square in x and z. Every node keeps the
        // root's full height and center y.
        float size = rootAABB.size.x;
        // For example, root size 100 and ident "012" give 100 / 2^2 = 25. Offsets are 25 for '1'
        // and 12.5 for '2', so the center is root center x - 12.5, z - 12.5.
        float localSize = size / Mathf.Pow(2, ident.Length-1);
        float x = rootAABB.center.x;
        float z = rootAABB.center.z;
        float y = rootAABB.center.y;
        for(int i = 1; i < ident.Length; i++)
        {
            char c = ident[i];
            float offset = size * Mathf.Pow(0.5f, i + 1);
            // Quadrants: 0 is -x +z, 1 is -x -z, 2 is +x +z, and any other character is treated as
            // 3, +x -z.
            if(c == '0')
            {
                x -= offset;
                z += offset;
            }
            else if(c == '1')
            {
                x -= offset;
                z -= offset;                
            }
            else if(c == '2')
            {
                x += offset;
                z += offset;
            }
            else
            {
                x += offset;
                z -= offset;
            }
        }

        return new Bounds(new Vector3(x, y, z), new Vector3(localSize, rootAABB.size.y, localSize));
    }
}
