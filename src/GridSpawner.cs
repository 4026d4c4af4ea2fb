/*
 * Lays copies of a transform on a square lattice, keeps those inside a circle, jitters them and
 * parents them here; runs at Start and whenever the update flag is set.
 */
using UnityEngine;

public class GridSpawner : MonoBehaviour
{
    // Spawn object via instantiate grid spawner 
    // Instead of wave spawner

    // Grid spawner will destroy any object 
    // in the scene upon generate.
    // 
    // Make sure to only use children based spawning!

    public bool update;
    public Transform spawnTransform;

    public float minSpacing;
    public float spacing;

    public int numColumns;

    private void Start()
    {
        Generate();
    }

    private void Update()
    {
        if(update)
        {
            Generate();
            update = false;
        }
    }

    void Generate()
    {
        // Clean up first
        foreach(Transform child in transform)
        {
            Destroy(child.gameObject);
        }

        // The lattice spans spacing * numColumns, so with spacing 1 and numColumns 4 the circle
        // has centre (2,2) and radius 2.
        float half_distance = (spacing * numColumns)*0.5f;
        Vector3 middle = new Vector3(half_distance, half_distance, 0.0f);
        if(spawnTransform != null)
        {
            for(int i = 0; i < numColumns; ++i)
            {
                for(int j = 0; j < numColumns; ++j)
                {
                    Vector3 Position = new Vector3(i*spacing, j*spacing, 0.0f);
                    // Keeps points inside the circle: (0,0) is 2.83 away and skipped, (0,2) is
                    // exactly 2 away and kept.
                    if(Vector3.Distance(Position, middle) <= half_distance)
                    {
                        // Randomize position
                        float rand_x = (Random.value*2-1.0f) * (spacing - minSpacing) * 0.5f;
                        float rand_y = (Random.value*2-1.0f) * (spacing - minSpacing) * 0.5f;
                        Vector3 RandomPosition = new Vector3(rand_x, rand_y, 0);

                        // Instantiate
                        Transform GridSpawn = Instantiate<Transform>(spawnTransform, Position + RandomPosition, Quaternion.identity);
                        // Parenting keeps world position, so points ignore this object's position.
                        GridSpawn.parent = transform;
                    }
                }
            }
        }
        
    }

    void OnGUI()
    {
        GUI.Label(new Rect(10, 10, 100, 20), "minSpacing: " + minSpacing);
        GUI.Label(new Rect(10, 30, 100, 20), "spacing: " + spacing);
        GUI.Label(new Rect(10, 50, 100, 20), "numColumns: " + numColumns);
    }
}
