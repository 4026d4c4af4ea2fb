/*
 * Places Count copies of a prefab under this object, each on a different random cell of the grid
 * from the HexGrid on the same object. Generate clears old children first and relies on the
 * HexGrid fetched in Awake.
 */
using System.Collections.Generic;
using UnityEngine;

public class GardenGenerator : MonoBehaviour 
{
    public Transform ValidityChecker;
    public GameObject Prefab;
    public int Count;

    public int NumberOfColums;
    public int NumberOfRows;
    public float Spacing;
    public float MinSpacing;

    // X is right, Y is top, Z is forward
    public Vector3 TopRightPosition;
    public Vector3 BottomLeftPosition;

    private HexGrid _hexGrid;

    void Awake()
    {
        _hexGrid = GetComponent<HexGrid>();
    }

    public void Generate()
    {
        Clear();

        // Generate hex grids
        List<Vector3> Grids = _hexGrid.GenerateGrid();

        // Generate objects
        for(int i = 0; i < Count; ++i)
        {
            int RandomIndex = Random.Range(0, Grids.Count);
            Vector3 SpawnPosition = Grids[RandomIndex];
            // Removing the used cell keeps two objects from sharing a position.
            Grids.Remove(SpawnPosition);
            Instantiate(Prefab, SpawnPosition, Quaternion.identity, transform);
        }
    }

    private void Clear()
    {
        foreach(Transform Child in transform)
        {
            // Destroy is deferred, so old children linger until the frame ends.
            Destroy(Child.gameObject);
        }
    }

    void OnDrawGizmosSelected()
    {
        // Sums absolute x values, so BottomLeft.x -3 and TopRight.x 5 give width 8, centred on
        // this object.
        float HorizontalDistance = Mathf.Abs(BottomLeftPosition.x) + Mathf.Abs(TopRightPosition.x);
        float VerticalDistance   = Mathf.Abs(BottomLeftPosition.y) + Mathf.Abs(TopRightPosition.y);
        
        Gizmos.color = new Color(1, 0, 0, .5f);
        Gizmos.DrawCube(transform.position, new Vector3(HorizontalDistance, VerticalDistance)); // z is depth
    }
}
