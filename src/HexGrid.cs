/*
 * Computes centres of an X by Y grid of pointy-top hexagons, with odd rows shifted half a cell,
 * offset by BottomLeft. GenerateGrid sets the spacing fields that HexOffset reads, so HexOffset is
 * only valid after it runs.
 */
using System.Collections.Generic;
using UnityEngine;

public class HexGrid : MonoBehaviour
{
    public Transform SpawnThis;
    public int X = 5;
    public int Y = 5;
    public float Radius = 0.5f;
    public bool UseAsInnerCircleRadius = true;
    public Vector3 BottomLeft = new Vector3();
    private float _offsetX;
    private float _offsetY;

    void Start()
    {
        GenerateGrid();
    }

    // Generate a empty hex grid
    public List<Vector3> GenerateGrid()
    {
        // Formula here calculates for the inner circle radius
        // calculate from inner_circle to circle radius
        float circle_radius = (!UseAsInnerCircleRadius) ? Radius : Radius / (Mathf.Sqrt(3) / 2);
        
        // Calculate offsets based on circle radius
        _offsetX = circle_radius * Mathf.Sqrt(3);
        // An inner radius r becomes corner radius R = r/(√3/2); columns are then √3·R apart and
        // rows 1.5·R apart, so Radius 0.5 gives R ≈ 0.577, column spacing 1.0 and row spacing
        // about 0.866.
        _offsetY = circle_radius * 3 / 2;

        List<Vector3> Grids = new List<Vector3>();
        for(int i = 0; i < X; ++i)
        {
            for(int j = 0; j < Y; ++j)
            {
                Vector2 Offset = HexOffset(i, j);

                // Converts vector2 offset to vector3 worldspace based
                Vector3 Position = new Vector3(Offset.x, Offset.y, 0);
                Position.x += BottomLeft.x;
                Position.y += BottomLeft.y;
                // BottomLeft.z and this object's position are not applied; every point has z 0.
                Grids.Add(Position);
            }
        }
        return Grids;
    }

    void OnDrawGizmosSelected()
    {
        float circle_radius = (!UseAsInnerCircleRadius) ? Radius : Radius / (Mathf.Sqrt(3) / 2);

        Gizmos.color = new Color(0, 1, 0, .5f);
        Gizmos.DrawSphere(transform.position, circle_radius);
    }

    Vector2 HexOffset(int x, int y)
    {
        Vector2 Offset = Vector2.zero;
        // Odd rows shift right by half a column, e.g. cell (0,1) sits at x 0.5·offsetX.
        if(y%2 == 0)
        {
            Offset.x = x * _offsetX;
            Offset.y = y * _offsetY;
        }
        else
        {
            Offset.x = (x + 0.5f) * _offsetX;
            Offset.y = y * _offsetY;
        }
        return Offset;
    }
}
