/*
 * Holds an editable array of positions treated as a closed loop. It offers lookups by index, by
 * wrap-around successor and by the point nearest a position. Indexes are not range-checked apart
 * from the wrap at the end.
 */
using UnityEngine;

[AddComponentMenu("ElnoTec/Utilities/Path")]
[ExecuteInEditMode]
[NTExposedClass("Path")]
public class NTPath : MonoBehaviour
{
    [NTExposedArrayProperty]
    public Vector3[] Points;

    public int Size
    {
        get
        {
            return this.Points.Length;
        }
    }
    
    // Use this for initialization
    void Start() 
    {

    }
    
    void Update() 
    {
    }

    public Vector3 GetPoint(int index)
    {
        return this.Points[index];
    }

    public Vector3 GetNextPoint(int index)
    {
        // Wraps past the end: with 4 points, GetNextPoint(3) returns Points[0].
        return this.Points[index+1 >= this.Points.Length ? 0 : index+1];
    }

    public int GetClosetPointIndex(Vector3 position)
    {
        int index = 0;
        float shortestDistance = Vector3.Distance(this.Points[0], position);
        for (int i=1; i<this.Points.Length; ++i)
        {
            float distance = Vector3.Distance(this.Points[i], position);
            // A strict less-than keeps the earliest index when distances tie.
            if (distance < shortestDistance)
            {
                index = i;
                shortestDistance = distance;
            }
        }

        return index;
    }
}
