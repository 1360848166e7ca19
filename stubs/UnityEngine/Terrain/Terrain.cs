// Stand-in for UnityEngine.Terrain and TerrainData: a terrain's size and its splat map (alphamaps), held as set.
namespace UnityEngine
{
    public class Terrain : Behaviour
    {
        public TerrainData terrainData { get; set; }
    }

    /// <summary>Alphamaps are alphamapResolution square; the number of layers is that of the maps last set.</summary>
    public class TerrainData : Object
    {
        float[,,] _maps = new float[16, 16, 0];

        public Vector3 size { get; set; } = new Vector3(1000f, 600f, 1000f);

        public int alphamapResolution
        {
            get => _maps.GetLength(0);
            set => _maps = new float[value, value, alphamapLayers];
        }

        public int alphamapWidth => _maps.GetLength(1);
        public int alphamapHeight => _maps.GetLength(0);
        public int alphamapLayers => _maps.GetLength(2);

        /// <summary>Weights as [z, x, layer] for the block starting at (x, y).</summary>
        public float[,,] GetAlphamaps(int x, int y, int width, int height)
        {
            var block = new float[height, width, alphamapLayers];
            for (int j = 0; j < height; j++)
                for (int i = 0; i < width; i++)
                    for (int l = 0; l < alphamapLayers; l++)
                        block[j, i, l] = _maps[y + j, x + i, l];
            return block;
        }

        public void SetAlphamaps(int x, int y, float[,,] map)
        {
            if (map.GetLength(2) != alphamapLayers) _maps = new float[alphamapResolution, alphamapResolution, map.GetLength(2)];
            for (int j = 0; j < map.GetLength(0); j++)
                for (int i = 0; i < map.GetLength(1); i++)
                    for (int l = 0; l < map.GetLength(2); l++)
                        _maps[y + j, x + i, l] = map[j, i, l];
        }
    }
}
