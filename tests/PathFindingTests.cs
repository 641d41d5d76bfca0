/*
 * Tests AStar on a 5 x 5 grid. Grid's neighbour function lists the up to eight cells around a node
 * that are on the grid and not walled, each with z 0.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class PathFindingTests
{
    // a 5 x 5 grid whose cells neighbour the eight around them; walled cells are not neighbours
    static AStar Grid(HashSet<(int, int)> walls)
    {
        return new AStar(node =>
        {
            List<AStarNode> list = new List<AStarNode>();
            for (int dx = -1; dx <= 1; dx++)
            {
                for (int dy = -1; dy <= 1; dy++)
                {
                    int x = node.x + dx, y = node.y + dy;
                    if ((dx != 0 || dy != 0) && x >= 0 && x < 5 && y >= 0 && y < 5 && !walls.Contains((x, y)))
                    {
                        list.Add(new AStarNode(x, y, 0));
                    }
                }
            }
            return list;
        });
    }

    [Fact]
    public void ShortestPathGoesAroundTwoWallsTakingTheBetterRouteToAnOpenCell()
    {
        // Walls fill rows 0 and 1 of columns 1 and 3, so the path must cross row 2 at both; a
        // shortest one, 4 + 2√2, is (0,0)-(0,1)-(1,2)-(2,2)-(3,2)-(4,1)-(4,0).
        AStar astar = Grid(new HashSet<(int, int)> { (1, 0), (1, 1), (3, 0), (3, 1) });

        Assert.True(astar.FindPath(0, 0, 0, 4, 0, 0, out List<AStarNode> path));

        Assert.True(path[0].Equals(new AStarNode(0, 0, 0)));
        Assert.True(path[path.Count - 1].Equals(new AStarNode(4, 0, 0)));
        float length = 0;
        for (int i = 1; i < path.Count; i++)
        {
            // Each step is one cell, straight (1) or diagonal (about 1.41).
            Assert.InRange(path[i].DistanceTo(path[i - 1]), 1, 1.5f);
            length += path[i].DistanceTo(path[i - 1]);
        }
        Assert.Equal(4 + 2 * Mathf.Sqrt(2), length, 3);
    }

    [Fact]
    public void NoPathToAWalledInGoal()
    {
        // (3,0), (3,1) and (4,1) are all the goal's neighbours on the grid, so (4,0) cannot be
        // reached and path comes back null.
        AStar astar = Grid(new HashSet<(int, int)> { (3, 0), (3, 1), (4, 1) });

        Assert.False(astar.FindPath(0, 0, 0, 4, 0, 0, out List<AStarNode> path));
        Assert.Null(path);
    }
}
