/*
 * Instantiates fishCount copies of the prefab on a cube grid at area when the scene starts.
 */
using UnityEngine;

public class FishSpawnTest : MonoBehaviour
{
    public GameObject fishPrefab;
    public int fishCount;

    public Vector3 area;
    void Start()
    {
        SpawnEntities(fishPrefab, fishCount, 1, area);
    }

    void SpawnEntities(GameObject prefab, int count, float spacing, Vector3 startPosition)
    {
        // Calculate the number of objects per row, column, and depth (cube root of total count).
        int objectsPerSide = Mathf.CeilToInt(Mathf.Pow(count, 1.0f / 3.0f));

        // The index i counts placed objects and stops all three loops at count. For 10 objects,
        // each side holds 3: the first x-layer takes 9, and the tenth starts the next layer.
        for (int i = 0, x = 0; x < objectsPerSide && i < count; x++)
        {
            for (int y = 0; y < objectsPerSide && i < count; y++)
            {
                for (int z = 0; z < objectsPerSide && i < count; i++, z++)
                {
                    Vector3 pos = startPosition + new Vector3(x * spacing, y * spacing, z * spacing);
                    GameObject.Instantiate(prefab, pos, Quaternion.identity);
                }
            }
        }
    }

}
