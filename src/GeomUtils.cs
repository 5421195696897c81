/*
 * Builds a four-vertex quad mesh of the given size in the XY plane, centred on the origin.
 */
using UnityEngine;

public static class GeomUtils
{
    //--------------------------------------------------------------------------
    // a quad centred on the origin, facing the camera, uv 0..1
    public static Mesh  CreatePlaneMesh( float width, float height )
    {
        // These are half sizes; for example, a width of 4 puts the corners at x = -2 and x = 2.
        float  w = width / 2f;
        float  h = height / 2f;

        var  mesh = new Mesh();
        mesh.vertices = new [] { new Vector3( -w, -h, 0 ), new Vector3( w, -h, 0 ), new Vector3( w, h, 0 ), new Vector3( -w, h, 0 ) };
        mesh.uv = new [] { new Vector2( 0, 0 ), new Vector2( 1, 0 ), new Vector2( 1, 1 ), new Vector2( 0, 1 ) };
        // The two triangles, 0-3-2 and 0-2-1, run clockwise when seen from -z, which Unity draws
        // as front faces, so a camera looking along +z sees the quad.
        mesh.triangles = new [] { 0, 3, 2, 0, 2, 1 };
        return mesh;
    }
}
