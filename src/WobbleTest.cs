/*
 * Each frame, sets every vertex height to a sine of its x position plus the time since the level
 * loaded, then hands the changed mesh to the MeshCollider so collisions follow the wobble.
 */
using System.Collections.Generic;
using UnityEngine;

public class WobbleTest : MonoBehaviour
{
    Mesh myMesh;

    // Start is called before the first frame update
    void Start()
    {
        myMesh = GetComponent<MeshFilter>().mesh;
        myMesh.MarkDynamic();
    }

    // Update is called once per frame
    void Update()
    {
        CalculateChange();
    }


    void CalculateChange()
    {

        List<Vector3> myVertices = new List<Vector3>();

        myVertices.AddRange(myMesh.vertices);

        int count = 0;
        foreach(Vector3 v in myVertices.ToArray())
        {
            myVertices[count] = new Vector3(v.x, Mathf.Sin(v.x + Time.timeSinceLevelLoad), v.z);
            count++;
        }

        myMesh.SetVertices(myVertices);
        GetComponent<MeshCollider>().sharedMesh = myMesh;
    }
}
