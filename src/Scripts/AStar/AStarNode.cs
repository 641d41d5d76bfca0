/*
 * Holds a grid point for the A* search together with its scores: g is the cost so far, h is the
 * straight-line estimate to the goal, and f is their sum. Nodes compare by f for sorting and are
 * equal when their coordinates match.
 */
using UnityEngine;

public class AStarNode : System.IComparable<AStarNode>, System.IEquatable<AStarNode>
{
    public int x, y, z;
    public float f, g, h;

    public AStarNode(int _x, int _y, int _z)
    {
        x = _x;
        y = _y;
        z = _z;
        f = g = h = 0;
    }

    public void SetDistanceAndUpdate(AStarNode node)
    {
        h = DistanceTo(node);
        Update();
    }

    public float DistanceTo(AStarNode node)
    {
        // Squares are summed as ints before the square root; for example, from (0,0,0) to (1,2,2)
        // gives sqrt(9) = 3.
        return Mathf.Sqrt((x - node.x) * (x - node.x) + (y - node.y) * (y - node.y) + (z - node.z) * (z - node.z));
    }

    /// <summary>
    /// Must be called after g or h changes, because sorting reads f and f is not recomputed
    /// anywhere else.
    /// </summary>
    public void Update()
    {
        f = g + h;
    }

    public override string ToString()
    {
        return "[ " + x + " " + y + " " + z + " ] f " + f + " g " + g + " h " + h;
    }

    public bool Equals(AStarNode n)
    {
        return x == n.x && y == n.y && z == n.z;
    }

    public override int GetHashCode()
    {
        // Hashes the same three coordinates Equals compares, so equal nodes hash alike as
        // dictionary keys.
        return ("" + x + " " + y + " " + z).GetHashCode();
    }

    public int CompareTo(AStarNode other)
    {
        return f.CompareTo(other.f);
    }
}
