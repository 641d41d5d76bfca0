using System.Collections.Generic;
using Xunit;

public class PathFindingTests
{
    // a 5 x 5 grid; walled cells are not neighbours
    static AStar Grid(HashSet<(int, int)> walls)
    {
        return new AStar(node =>
        {
            List<AStarNode> list = new List<AStarNode>();
            foreach ((int dx, int dy) in new[] { (1, 0), (-1, 0), (0, 1), (0, -1) })
            {
                int x = node.x + dx, y = node.y + dy;
                if (x >= 0 && x < 5 && y >= 0 && y < 5 && !walls.Contains((x, y)))
                {
                    list.Add(new AStarNode(x, y, 0));
                }
            }
            return list;
        });
    }

    [Fact]
    public void ShortestPathGoesAroundAWall()
    {
        AStar astar = Grid(new HashSet<(int, int)> { (2, 0), (2, 1), (2, 2), (2, 3) });

        Assert.True(astar.FindPath(0, 0, 0, 4, 0, 0, out List<AStarNode> path));

        Assert.Equal(13, path.Count);
        Assert.True(path[0].Equals(new AStarNode(0, 0, 0)));
        Assert.True(path[12].Equals(new AStarNode(4, 0, 0)));
        Assert.Contains(path, n => n.Equals(new AStarNode(2, 4, 0)));
        for (int i = 1; i < path.Count; i++)
        {
            Assert.Equal(1f, path[i].DistanceTo(path[i - 1]));
        }
    }

    [Fact]
    public void NoPathToAWalledInGoal()
    {
        AStar astar = Grid(new HashSet<(int, int)> { (3, 0), (3, 1), (4, 1) });

        Assert.False(astar.FindPath(0, 0, 0, 4, 0, 0, out List<AStarNode> path));
        Assert.Null(path);
    }
}
