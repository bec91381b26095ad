/*
 * Builds at Start a four-vertex quad that runs rayWidth along local x and rayDirection scaled by
 * rayHeight away from the base, coloured startCol at the base and endCol at the far edge. It
 * renders the quad on a new child object that shares this object's layer, and it destroys the mesh
 * along with the component.
 */
using UnityEngine;

public class LightRay : MonoBehaviour
{
    public float Width { get {return rayWidth;} }

    Mesh mesh;

    [SerializeField]
    float rayHeight;
    [SerializeField]
    Vector3 rayDirection;
    [SerializeField]
    float rayWidth;
    [SerializeField]
    Color startCol;
    [SerializeField]
    Color endCol;

    [SerializeField]
    Material lightShaftMat;
    [SerializeField]
    bool instancedMat = false;

    Vector3[] verts = new Vector3[4];
    int[] indices = new int[6];
    Color[] colors = new Color[4];

    void Start( )
    {
        // verts[0] stays at the origin. For example, width 2, direction (0,1,0) and height 5 give
        // (0,0), (2,0), (0,5) and (2,5).
        verts[1].x = rayWidth;
        verts[2] = rayDirection * rayHeight;
        verts[3] = rayDirection * rayHeight;
        verts[3].x += rayWidth;

        // The two triangles 0-1-3 and 3-2-0 together cover the quad.
        indices[0] = 0;
        indices[1] = 1;
        indices[2] = 3;
        indices[3] = 3;
        indices[4] = 2;
        indices[5] = 0;

        colors[0] = startCol;
        colors[1] = startCol;
        colors[2] = endCol;
        colors[3] = endCol;

        mesh = new Mesh( );
        mesh.Clear( );
        mesh.vertices = verts;
        mesh.triangles = indices;
        mesh.colors = colors;
        mesh.RecalculateBounds( );
        mesh.RecalculateNormals( );

        GameObject go = new GameObject( );
        go.layer = gameObject.layer;
        go.transform.SetParent( transform, false ); //false is to keep relative scaling

        MeshFilter filter = go.AddComponent<MeshFilter>( );
        filter.mesh = mesh;
        MeshRenderer renderer = go.AddComponent<MeshRenderer>( );

        // instancedMat gives this ray its own material to change independently; otherwise every
        // ray shares lightShaftMat.
        if ( instancedMat ) {
            renderer.material = GameObject.Instantiate( lightShaftMat );
        } else {
            renderer.sharedMaterial = lightShaftMat;
        }
    }

    void OnDestroy( )
    {
        Destroy( mesh );
    }

}
