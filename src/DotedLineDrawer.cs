/*
 * Draws a dotted line between two points using pooled quad objects parented to this component.
 * SetLine first releases the previous dots through ClearLine, then steps from the start point. For
 * each dot it takes an object from GetDotObject and sizes and tints it with a caller-supplied
 * function of the dot's fractional distance along the line; DefaultLine builds such a function.
 * Released dots are deactivated and kept for reuse rather than destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DotedLineDrawer : MonoBehaviour
{
    public struct DotParam
    {
        public float DotSize;
        public Color DotColor;
    }

    public Material DotMaterial;
    public Texture DotTexture;
    public float SpaceBetweenDots = 5;

    public Color DotColor = Color.white;
    public Color DotBorderColor = Color.black;
    public float DotBorderWidth = 0.25f;

    Stack<GameObject> m_freeDots = new Stack<GameObject>();
    List<GameObject> m_usedDots = new List<GameObject>();

    Material m_mtl;
    Mesh m_mesh;

    Vector3 m_lastPoint1 = Vector3.zero;
    Vector3 m_lastPoint2 = Vector3.zero;

    private void Awake()
    {
        // When no texture is assigned, one is generated at startup from the dot and border colors.
        if (DotTexture == null)
        {
            DotTexture = Tools.TextureGenerator.CreateRadialTextureWithBorder(64, DotColor, DotBorderWidth, DotBorderColor, true, false);
        }
        
        m_mtl = new Material(DotMaterial);
        m_mtl.mainTexture = DotTexture;
        m_mesh = GeomUtils.CreatePlaneMesh(1.0f, 1.0f);
    }

    private GameObject GetDotObject()
    {
        GameObject obj = null;

        if (m_freeDots.Count == 0)
        {
            obj = new GameObject("dot", typeof(MeshFilter), typeof(MeshRenderer));

            obj.transform.parent = this.transform;

            obj.GetComponent<MeshFilter>().mesh = m_mesh;
            // Reading renderer.material gives each renderer its own material instance, so the
            // color set on one dot in SetDot leaves the other dots unchanged.
            obj.renderer.material = DotMaterial;

            if (DotTexture != null)
            {
                obj.renderer.material.mainTexture = DotTexture;
            }
        }
        else
        {
            obj = m_freeDots.Pop();
        }

        obj.SetActive(true);

        m_usedDots.Add(obj);

        return obj;
    }

    public void ClearLine()
    {
        foreach (var codeDot in m_usedDots)
        {
            codeDot.SetActive(false);
            m_freeDots.Push(codeDot);
        }

        m_usedDots.Clear();

        // Resetting the remembered endpoints makes the next SetLine redraw instead of returning
        // early for the same points.
        m_lastPoint1 = m_lastPoint2 = Vector3.zero;
    }

    private void SetDot(GameObject o, float sz, Color c)
    {
        o.transform.localScale = new Vector3(sz, sz, 1);			
        o.renderer.material.color = c;
    }

    /// <summary>
    /// The returned function maps a fractional distance d (0 at the start, 1 at the end) to a dot
    /// that shrinks and fades toward the end. With maxSize 40 and minSize 10, d 0.5 gives size 20
    /// and alpha 0.5, while d 0 gives size 40 with alpha capped at 0.9.
    /// </summary>
    public static Func<float, DotParam> DefaultLine(float minSize, float maxSize, Color c)
    {
        var df = new Func<float, DotParam>(
            (d) =>
            {
                // Make more transparent component with increasing distance
                float srv = 1.0f - d;

                // Make bigger dot with decreasing distance
                float size = maxSize * srv;

                if (size < minSize) 
                    size = minSize;

                if (srv > 0.9f) 
                    srv = 0.9f;

                var cc = c;
                cc.a = srv;

                return new DotParam {DotSize = size, DotColor = cc};
            }
        );

        return df;
    }

    public void SetLine(Vector3 pos1, Vector3 pos2, Func<float, DotParam> dotData)
    {
        // Do not update static line with same params
        if (m_lastPoint1 == pos1 && m_lastPoint2 == pos2) return;

        ClearLine();

        m_lastPoint1 = pos1;
        m_lastPoint2 = pos2;

        var n = pos2 - pos1;
        float mn = n.magnitude;
        var dn = n.normalized;

        var curPos = pos1;

        float md = 0;

        do 
        {
            var dotObj = this.GetDotObject();

            dotObj.transform.position = curPos;

            md = (curPos - pos1).magnitude;

            var dotPar = dotData(md/mn);

            float dotSize = dotPar.DotSize;

            // Sizes below 10 are raised to 10, both for the dot's scale and for the step length.
            if (dotSize < 10 ) dotSize = 10;
             
            SetDot(dotObj, dotSize, dotPar.DotColor);

            // Each step advances by the dot size plus the spacing. With size 10 and spacing 5 on a
            // line of length 100, dots land at 0, 15, … 90, and the next position, 105, ends the
            // loop, giving 7 dots. The do-while always places a dot at pos1.
            curPos = curPos + dn * (dotSize + SpaceBetweenDots);

        } 
        while (md < mn && (curPos - pos1).magnitude <= mn);
    }
}
