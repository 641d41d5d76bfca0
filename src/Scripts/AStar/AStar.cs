/*
 * Finds a path between two integer grid points with A* search, letting the caller decide
 * connectivity through the GetNeighbors delegate passed to the constructor. FindPath keeps an open
 * list sorted by f (g + h) and takes its head each step. It records in cameFrom the node each
 * neighbour was last improved from, and GetPath walks that map backwards from the goal to build
 * the route. Nodes are matched by coordinates, not by object identity, so the neighbour callback
 * may return fresh AStarNode instances.
 */
using System.Collections.Generic;
using UnityEngine;

public class AStar
{
    /// <summary>
    /// Returns the nodes reachable from the given node; the search reads only their coordinates and
    /// writes their g, h and f scores.
    /// </summary>
    public delegate List<AStarNode> GetNeighbors(AStarNode node);
    private GetNeighbors getNeighbors;

    public AStar(GetNeighbors _getNeighbors)
    {
        getNeighbors = _getNeighbors;
    }

    /// <summary>
    /// Returns true with list running from the start point to the end point inclusive, or false
    /// with list null once the open list is empty. If the start equals the end, the result is a
    /// single node.
    /// </summary>
    public bool FindPath(int x0, int y0, int z0, int x1, int y1, int z1, out List<AStarNode> list)
    {
        List<AStarNode> closedSet = new List<AStarNode>();
        List<AStarNode> openSet = new List<AStarNode>();
        Dictionary<AStarNode, AStarNode> cameFrom = new Dictionary<AStarNode, AStarNode>();

        AStarNode startNode = new AStarNode(x0, y0, z0);
        AStarNode endNode = new AStarNode(x1, y1, z1);
        startNode.h = startNode.DistanceTo(endNode);
        startNode.Update();
        openSet.Add(startNode);

        while (openSet.Count > 0)
        {
            // The open list is re-sorted after every score change, so index 0 holds the lowest f.
            AStarNode current = openSet[0];
            if (current.Equals(endNode))
            {
                list = GetPath(cameFrom, endNode);
                return true;
            }
            openSet.RemoveAt(0);
            closedSet.Add(current);
            closedSet.Sort();

            List<AStarNode> neighbors = getNeighbors(current);
            for (int i = 0; i < neighbors.Count; i++)
            {
                AStarNode neighbor = neighbors[i];
                // Contains uses coordinate equality, so a point already expanded is skipped even
                // when it arrives as a new object.
                if (closedSet.Contains(neighbor))
                    continue;

                // Step cost is the straight-line distance, for example 1 between axis neighbours
                // and about 1.414 between diagonal neighbours in one plane.
                float tentativeGScore = current.g + current.DistanceTo(neighbor);

                bool bNeighborIsBetter = false;
                if (!openSet.Contains(neighbor))
                {
                    openSet.Add(neighbor);
                    // h is set only when the point first enters the open list; later improvements
                    // change only g on the stored copy.
                    neighbor.h = neighbor.DistanceTo(endNode);
                    bNeighborIsBetter = true;
                }
                else if (tentativeGScore < openSet.Find(item => item.Equals(neighbor)).g)
                {
                    bNeighborIsBetter = true;
                }

                if (bNeighborIsBetter)
                {
                    // Looks up the stored copy rather than using neighbor, because on an
                    // improvement the list holds an earlier object with the same coordinates.
                    AStarNode equivalentNeighbor = openSet.Find(item => item.Equals(neighbor));
                    equivalentNeighbor.g = tentativeGScore;
                    equivalentNeighbor.Update();
                    openSet.Sort();

                    // The key matches by coordinates, so a later improvement overwrites the
                    // earlier parent.
                    cameFrom[neighbor] = current;
                }
            }
        }
        list = null;
        return false;
    }

    /// <summary>
    /// Recurses through the parent chain before appending current, so the list comes out start
    /// first. The start point has no entry and ends the recursion.
    /// </summary>
    public List<AStarNode> GetPath(Dictionary<AStarNode, AStarNode> cameFrom, AStarNode current)
    {
        if (cameFrom.ContainsKey(current))
        {
            List<AStarNode> p = GetPath(cameFrom, cameFrom[current]);
            p.Add(current);
            return p;
        }
        List<AStarNode> newPath = new List<AStarNode>();
        newPath.Add(current);
        return newPath;
    }
}
