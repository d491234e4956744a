using System.Collections.Generic;

namespace NewAStar
{
    /// <summary>
    /// InitMap copies which tiles can be walked from MapData; ResetMap re-reads them after the map
    /// editor has painted tiles. Search returns the tiles from start to goal, both included, or null
    /// when the goal cannot be reached. Every tile except Blocked can be walked; the start tile is
    /// always allowed, so a role standing on a blocked tile can still walk off it.
    /// </summary>
    public class SpatialAStar : Singleton<SpatialAStar>
    {
        /// <summary>
        /// Search state for one tile. g, f, closed and parent only count when searchId equals the
        /// current m_SearchId.
        /// </summary>
        class PathNode : IIndexedObject
        {
            public int x;
            public int y;
            public bool walkable;
            public int g;
            public int f;
            public int searchId;
            public bool closed;
            public PathNode parent;

            /// <summary>
            /// Slot in the open heap, or -1 while not in it.
            /// </summary>
            public int Index { get; set; }
        }

        /// <summary>
        /// Binary min-heap on f (then g, larger first, to prefer nodes nearer the goal); each node
        /// keeps its heap slot in Index so a better path can move it up in place.
        /// </summary>
        class OpenHeap
        {
            readonly List<PathNode> m_Items = new List<PathNode>();

            public int Count
            {
                get { return m_Items.Count; }
            }

            public void Clear()
            {
                m_Items.Clear();
            }

            public void Push(PathNode node)
            {
                node.Index = m_Items.Count;
                m_Items.Add(node);
                Up(node.Index);
            }

            public void Update(PathNode node)
            {
                // Only moves up, which is enough because a better path only lowers f.
                Up(node.Index);
            }

            /// <summary>
            /// Throws on an empty heap; Search checks Count first.
            /// </summary>
            public PathNode Pop()
            {
                PathNode top = m_Items[0];
                // The last item moves to the root and sinks. If the top was the only item the list
                // is now empty and nothing moves.
                PathNode last = m_Items[m_Items.Count - 1];
                m_Items.RemoveAt(m_Items.Count - 1);
                if (m_Items.Count > 0)
                {
                    m_Items[0] = last;
                    last.Index = 0;
                    Down(0);
                }
                top.Index = -1;
                return top;
            }

            bool Less(PathNode a, PathNode b)
            {
                if (a.f != b.f)
                {
                    return a.f < b.f;
                }
                // On equal f the larger g wins, e.g. f 10 g 7 before f 10 g 3.
                return a.g > b.g;
            }

            void Swap(int i, int j)
            {
                PathNode t = m_Items[i];
                m_Items[i] = m_Items[j];
                m_Items[j] = t;
                m_Items[i].Index = i;
                m_Items[j].Index = j;
            }

            void Up(int i)
            {
                while (i > 0)
                {
                    // Children i*2+1 and i*2+2 share this parent, e.g. slots 3 and 4 have parent
                    // 1.
                    int parent = (i - 1) / 2;
                    if (!Less(m_Items[i], m_Items[parent]))
                    {
                        break;
                    }
                    Swap(i, parent);
                    i = parent;
                }
            }

            void Down(int i)
            {
                int count = m_Items.Count;
                while (true)
                {
                    int left = i * 2 + 1;
                    int right = left + 1;
                    int best = i;
                    if (left < count && Less(m_Items[left], m_Items[best]))
                    {
                        best = left;
                    }
                    if (right < count && Less(m_Items[right], m_Items[best]))
                    {
                        best = right;
                    }
                    if (best == i)
                    {
                        break;
                    }
                    Swap(i, best);
                    i = best;
                }
            }
        }

        /// <summary>
        /// Four-way moves with no diagonals. Every step costs 1, so the Manhattan heuristic never
        /// overestimates.
        /// </summary>
        static readonly int[] DX = { 1, -1, 0, 0 };
        static readonly int[] DY = { 0, 0, 1, -1 };

        private PathNode[,] m_Nodes;
        private int m_Width;
        private int m_Height;
        /// <summary>
        /// New nodes hold searchId 0, and Search increments before use, so fresh nodes never count
        /// as seen.
        /// </summary>
        private int m_SearchId;
        private readonly OpenHeap m_Open = new OpenHeap();

        public void InitMap(MapData data)
        {
            // Null data gives a 0 by 0 grid; ReadStates then loops over nothing and every Search
            // returns null.
            m_Width = data != null ? data.mapWidth : 0;
            m_Height = data != null ? data.mapHeight : 0;
            m_Nodes = new PathNode[m_Width, m_Height];
            for (int x = 0; x < m_Width; x++)
            {
                for (int y = 0; y < m_Height; y++)
                {
                    m_Nodes[x, y] = new PathNode { x = x, y = y, Index = -1 };
                }
            }
            ReadStates(data);
        }

        public void ResetMap(MapData data)
        {
            // Same size keeps the nodes and only re-reads walkability; any other case rebuilds the
            // grid.
            if (m_Nodes == null || data == null || data.mapWidth != m_Width || data.mapHeight != m_Height)
            {
                InitMap(data);
                return;
            }
            ReadStates(data);
        }

        void ReadStates(MapData data)
        {
            for (int x = 0; x < m_Width; x++)
            {
                for (int y = 0; y < m_Height; y++)
                {
                    TileData tile = data.GetTile(x, y);
                    // A missing tile counts as blocked.
                    m_Nodes[x, y].walkable = tile != null && tile.state != TileState.Blocked;
                }
            }
        }

        public List<Tile2> Search(Tile2 start, Tile2 goal)
        {
            if (m_Nodes == null || !InGrid(start) || !InGrid(goal))
            {
                return null;
            }
            PathNode goalNode = m_Nodes[goal.x, goal.y];
            PathNode startNode = m_Nodes[start.x, start.y];
            // When goal equals start, the path is the single start tile even if that tile is
            // blocked.
            if (!goalNode.walkable && goalNode != startNode)
            {
                return null;
            }

            // A fresh search id marks which nodes hold values from this search, so the grid is never
            // cleared between searches.
            m_SearchId++;
            m_Open.Clear();
            // The start tile's walkable flag is never checked; it always enters the open heap.
            Touch(startNode);
            startNode.g = 0;
            startNode.f = Heuristic(startNode, goalNode);
            m_Open.Push(startNode);

            while (m_Open.Count > 0)
            {
                PathNode node = m_Open.Pop();
                // Testing the goal on pop rather than on push keeps the returned path shortest.
                if (node == goalNode)
                {
                    return BuildPath(node);
                }
                // With a consistent heuristic a closed node never gets a shorter path, so it is
                // skipped without being reopened.
                node.closed = true;

                for (int d = 0; d < 4; d++)
                {
                    int nx = node.x + DX[d];
                    int ny = node.y + DY[d];
                    if (nx < 0 || ny < 0 || nx >= m_Width || ny >= m_Height)
                    {
                        continue;
                    }
                    PathNode next = m_Nodes[nx, ny];
                    if (!next.walkable)
                    {
                        continue;
                    }
                    bool seen = next.searchId == m_SearchId;
                    if (seen && next.closed)
                    {
                        continue;
                    }
                    int g = node.g + 1;
                    // Touch discards values left on this node by an earlier search.
                    if (!seen)
                    {
                        Touch(next);
                        next.g = g;
                        next.f = g + Heuristic(next, goalNode);
                        next.parent = node;
                        m_Open.Push(next);
                    }
                    else if (g < next.g)
                    {
                        next.g = g;
                        next.f = g + Heuristic(next, goalNode);
                        next.parent = node;
                        m_Open.Update(next);
                    }
                }
            }
            // The open heap ran out without reaching the goal.
            return null;
        }

        bool InGrid(Tile2 tile)
        {
            return tile.x >= 0 && tile.y >= 0 && tile.x < m_Width && tile.y < m_Height;
        }

        void Touch(PathNode node)
        {
            node.searchId = m_SearchId;
            node.closed = false;
            node.parent = null;
            node.Index = -1;
        }

        static int Heuristic(PathNode a, PathNode b)
        {
            int dx = a.x - b.x;
            int dy = a.y - b.y;
            // Manhattan distance, e.g. (2,5) to (6,3) gives 4 + 2 = 6.
            return (dx < 0 ? -dx : dx) + (dy < 0 ? -dy : dy);
        }

        static List<Tile2> BuildPath(PathNode end)
        {
            List<Tile2> path = new List<Tile2>();
            // The start's parent was cleared by Touch, which ends the walk.
            for (PathNode n = end; n != null; n = n.parent)
            {
                path.Add(new Tile2(n.x, n.y));
            }
            path.Reverse();
            return path;
        }
    }
}
