/*
 * Splits the area seen by the main camera into a grid of rectangles and turns each one into a
 * caller-defined cell object. GenerateCells picks a layout by space type, and
 * BuildUniformSpaceCells tiles fixed-size cells over the bounds from GetDefaultCameraBounds. The
 * factory then maps each Rect to a T. Only UniformDiscreteSpace is handled; any other subtype, or
 * a null space, makes GenerateCells throw ArgumentException.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class DiscreteSpaceUtils
{
    public static Bounds GetDefaultCameraBounds(Camera cam)
    {
        // Near is close [to eye]. Far mean far [from eye] 
        // Think that z looking to eye by right hand coords system
        float nearZ = cam.transform.position.z + cam.nearClipPlane;
        float farZ = cam.transform.position.z + cam.farClipPlane;
        // Width comes from the orthographic height with a fixed 4:3 ratio rather than the camera's
        // own aspect; for example, orthographicSize 5 gives height 10 and width about 13.33.
        float aspect = 4.0f / 3.0f;
        float height = cam.orthographicSize * 2.0f;
        float width = aspect * height;

        // The center is the camera position moved along z by half the clip depth.
        var center = cam.transform.position +
                     new Vector3(0, 0, (farZ - nearZ) / 2.0f);

        var worldBounds = new Bounds(
            center,
            new Vector3(width, height, Mathf.Abs(farZ - nearZ))
        );
        
        return worldBounds;
    }
    
    public static List<T> GenerateCells<T>(DiscreteSpace space, Func<Rect, T> cellFactory)
    {
        var cells = new List<T>();
        
        if (space is UniformDiscreteSpace)
        {
            foreach (var cellRect in BuildUniformSpaceCells(space as UniformDiscreteSpace))
            {
                cells.Add(cellFactory(cellRect));
            }
        }
        else
        {
            throw new ArgumentException("Unsupported space type");
        }

        return cells;
    }

    private static IEnumerable<Rect> BuildUniformSpaceCells(UniformDiscreteSpace uniformSpace)
    {
        // Column and row counts round up, so the grid can overrun the bounds: a width of 13.33
        // with cells 2 wide gives 7 columns that reach 14.
        var worldBounds = GetDefaultCameraBounds(Camera.main);
        
        // Transform cameras world bounds to space bounds
        int cellsXCount = Mathf.CeilToInt(worldBounds.size.x / uniformSpace.UniformCellWidth);
        int cellsYCount = Mathf.CeilToInt(worldBounds.size.y / uniformSpace.UniformCellHeight);

        // Cells are produced lazily, row by row from the bottom-left corner of the bounds, each
        // row running left to right.
        float y = worldBounds.min.y;
        
        for (int j = 0; j < cellsYCount; ++j)
        {
            float x = worldBounds.min.x;
         
            for (int i = 0; i < cellsXCount; ++i)
            {
                var r = new Rect(x, y, uniformSpace.UniformCellWidth, uniformSpace.UniformCellHeight);
                x += uniformSpace.UniformCellWidth;
            
                yield return r;
            }

            y += uniformSpace.UniformCellHeight;
        }
        
        yield break;
    }
}

public abstract class DiscreteSpace
{

}

public class UniformDiscreteSpace : DiscreteSpace
{
    public float UniformCellWidth;
    public float UniformCellHeight;
}
