/*
 * Builds a swap puzzle from a snapshot of the scene. At Start, a temporary orthographic camera at
 * this object's position renders the area in front of it into a texture, with HideObjects'
 * renderers turned off. A grid of CellsXCount by CellsYCount cells is then made, each showing its
 * slice of that texture, and the cells are shuffled onto one another's slots. PuzzleCell objects
 * report picks and swaps through GEvents. This component plays sounds for them, and after each
 * completed swap it checks whether every cell is back in its own slot. When all are, the cells
 * fade out and OnPuzzleDone and PuzzleDone fire.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(AutoSubscriber))]
public class CPuzzleGame : ComponentBase
{
    /// <summary>
    /// Raised by PuzzleCell only after both swapped cells have finished moving.
    /// </summary>
    public class CellSwapped : GEvents.ActionEvent<CellSwapped>
    {
        public PuzzleCell Cell1;
        public PuzzleCell Cell2;
    }

    /// <summary>
    /// Raised by PuzzleCell when a swap starts, before the cells move.
    /// </summary>
    public class BeginCellSwap : GEvents.ActionEvent<BeginCellSwap>
    {
        public PuzzleCell Cell1;
        public PuzzleCell Cell2;
    }

    public class NotifyCellPicked : GEvents.ActionEvent<NotifyCellPicked>
    {
        public PuzzleCell Cell;
    }

    [GEvents.EventDescription(HandlerRequirement = GEvents.HandlerRequirementType.NotRequired)]
    public class PuzzleInitialized : GEvents.ActionEvent<PuzzleInitialized>
    {
    }

    [GEvents.EventDescription(HandlerRequirement = GEvents.HandlerRequirementType.NotRequired)]
    public class PuzzleDone : GEvents.ActionEvent<PuzzleDone>
    {
    }

    public GameObject[] HideObjects;
    public Material CellMaterial;
    public Material BackMaterial;
    
    public float CellWidth = 250;
    public float CellHeight = 250;
    
    public int CellsXCount = 4;
    public int CellsYCount = 2;

    public float Depth = 1500;

    public EventPoint OnCellSwapped = new EventPoint();
    public EventPoint OnPuzzleDone = new EventPoint();

    public SoundSource2 CellPickedSound;
    public SoundSource2 CellSwappedSound;
    public SoundSource2 PuzzleDoneSound;

    public float FadeoutTime = 1;

    GameObject m_backOfPuzzle;
    Texture2D m_texture;
    /// <summary>
    /// Cells in grid order: entry i is the cell whose image slice belongs in slot i, and its
    /// CellIndex is the slot it now occupies, so the puzzle is solved when every entry's CellIndex
    /// equals its own index.
    /// </summary>
    PuzzleCell[] m_correctArray;

    void Start()
    {
        GameObject tmp = new GameObject("Temp Camera", typeof(Camera));
        Camera cam = tmp.camera;

        cam.orthographic = true;
        cam.nearClipPlane = 0.25f;
        cam.farClipPlane = Depth;
        // A new GameObject has identity rotation, so the camera looks along +z. This matches the
        // gizmo box that reaches Depth units forward from this object.
        cam.transform.position = transform.position;

        // The texture is the whole grid in pixels; e.g. 4 by 2 cells of 250 give 1000 by 500.
        int w = Mathf.CeilToInt(CellWidth * CellsXCount);
        int h = Mathf.CeilToInt(CellHeight * CellsYCount);

        RenderTexture rt = RenderTexture.GetTemporary(w, h, 1, RenderTextureFormat.Default);
        
        cam.targetTexture = rt;
        // Half the height as orthographic size gives one world unit per pixel; e.g. height 500
        // gives size 250 and a view 500 units tall and, at the 2:1 aspect, 1000 wide, matching the
        // grid.
        cam.orthographicSize = rt.height / 2;

        // These renderers are off only for this single render, so they are left out of the
        // captured image and turned back on right after.
        foreach (var obj in HideObjects)
        {
            foreach (var r in obj.GetComponentsInChildren<Renderer>())
            {
                r.enabled = false;
            }
        }

        cam.Render();

        m_texture = new Texture2D(rt.width, rt.height, TextureFormat.RGB24, false);
        
        var lastActiveRT = RenderTexture.active;
        // ReadPixels copies from the active RenderTexture, so rt is made active for the copy and
        // the previous target is restored afterwards.
        RenderTexture.active = rt;
        
        m_texture.ReadPixels(new Rect(0, 0, w, h), 0, 0);
        m_texture.Apply();
        
        RenderTexture.active = lastActiveRT;

        foreach (var obj in HideObjects)
        {
            foreach (var r in obj.GetComponentsInChildren<Renderer>())
            {
                r.enabled = true;
            }
        }

        // m_texture now holds its own copy of the pixels, so the camera and the temporary texture
        // can be released.
        Destroy(tmp);
        RenderTexture.ReleaseTemporary(rt);

        GenerateObjects();
        GEvents.ActionEvent<PuzzleInitialized>.Call();
    }

    void GenerateObjects()
    {
        m_backOfPuzzle = new GameObject("Back Of Puzzle", typeof(MeshRenderer), typeof(MeshFilter));
        // The back plane is the full grid size and sits at z 1, while the cells sit at z 0.
        m_backOfPuzzle.transform.position = new Vector3(transform.position.x, transform.position.y, 1);
        
        m_backOfPuzzle.GetComponent<MeshFilter>().mesh = GeomUtils.CreatePlaneMesh(CellsXCount * CellWidth, CellsYCount * CellHeight);
        m_backOfPuzzle.renderer.sharedMaterial = BackMaterial;
        
        Mesh cellMesh = GeomUtils.CreatePlaneMesh(CellWidth, CellHeight);
        cellMesh.uv2 = cellMesh.uv1;

        {
            // startX and startY are the centres of the first cell; e.g. x 0 with 4 cells of 250
            // gives centres at -375, -125, 125 and 375.
            float startX = transform.position.x - (CellsXCount - 1) * CellWidth / 2;
            float startY = transform.position.y - (CellsYCount - 1) * CellHeight / 2;

            m_correctArray = new PuzzleCell[CellsXCount * CellsYCount];
            Vector3[] correctCellPositions = new Vector3[m_correctArray.Length];

            for (int y = 0; y < CellsYCount; y++)
            {
                float x = startX;
                for (int i = 0; i < CellsXCount; i++)
                {
                    var go = new GameObject(string.Format("Cell {0}-{1}", i, y), typeof(MeshRenderer), typeof(MeshFilter), typeof(BoxCollider), typeof(PuzzleCell));
                    go.transform.position = new Vector3(x, startY, 0);

                    go.GetComponent<MeshFilter>().sharedMesh = cellMesh;
                    go.GetComponent<BoxCollider>().size = new Vector3(CellWidth, CellHeight, 1);

                    var pc = go.GetComponent<PuzzleCell>();

                    // Slots are row-major; e.g. column 2 of row 1 in a 4-wide grid is slot 6. Rows
                    // go up in y as startY grows.
                    pc.CellIndex = y * CellsXCount + i;
                    m_correctArray[pc.CellIndex] = pc;
                    correctCellPositions[pc.CellIndex] = go.transform.position;
                    
                    // Each cell gets its own material copy, so each cell can have its own texture
                    // offset.
                    var cellMat = new Material(CellMaterial);
                    cellMat.SetTexture("_MainTex", m_texture);

                    float divX = 1.0f / CellsXCount;
                    float divY = 1.0f / CellsYCount;

                    // Each cell shows one grid-sized share of the texture; e.g. column 2, row 1 of
                    // a 4 by 2 grid shows u 0.5 to 0.75 and v 0.5 to 1.
                    cellMat.SetTextureScale("_MainTex", new Vector2(divX, divY));
                    cellMat.SetTextureOffset("_MainTex", new Vector2(divX * i, divY * y));
                    
                    go.renderer.material = cellMat;

                    x += CellWidth;
                }
            
                startY += CellHeight;
            }

            var newArray = RandomizeCells(m_correctArray.Length);

            for (int i = 0; i < m_correctArray.Length; i++)
            {
                var cell = m_correctArray[i];

                int cellIdx = newArray[i];

                // Each cell keeps its entry in m_correctArray but moves to slot newArray[i].
                // PuzzleCell's own Start later stores this shuffled position as its bind position.
                cell.CellIndex = cellIdx;
                cell.transform.position = correctCellPositions[cellIdx];
            }
        }
    }

    /// <summary>
    /// Builds a permutation of 0 to count-1. For each slot it makes up to five random draws for an
    /// index that differs from the slot and is not yet used. If all five fail, it takes the lowest
    /// unused index, which can be the slot itself. Because one index is used per slot, an unused
    /// index always remains. E.g. with count 2, if slot 0 draws 0 five times, the fallback gives 0
    /// and that cell stays in place, and slot 1 then gets 1, so the grid starts solved.
    /// </summary>
    static int[] RandomizeCells(int count)
    {
        int[] ret = new int[count];
        List<int> used = new List<int>();

        int maxAttemptsCount = 5;

        Func<int> getAnyUnusedIndex = () =>
        {
            int idx = 0;

            for (; idx < count; idx++)
            {
                if (!used.Contains(idx))
                {
                    break;
                }
            }

            return idx;
        };
            
        Func<int, int> getNextRandIndex = (id) =>
        {
            int attempts = maxAttemptsCount;
            int idx;
            bool found = false;

            do
            {
                idx = UnityEngine.Random.Range(0, count);

                if (idx == id || used.Contains(idx))
                {
                    attempts--;
                }
                else
                {
                    found = true;
                }
            }
            while (attempts > 0 && !found);

            if (!found)
            {
                idx = getAnyUnusedIndex();
            }

            used.Add(idx);

            return idx;
        };

        for (int i = 0; i < ret.Length; i++)
        {
            ret[i] = getNextRandIndex(i);
        }

        return ret;
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawWireCube(transform.position + new Vector3(0, 0, Depth / 2), new Vector3(CellWidth * CellsXCount, CellHeight * CellsYCount, Depth));
    }

    IEnumerator Finalize_Routine()
    {
        // Hides the back plane, then each frame lowers the alpha of every cell's material colour
        // in step with the remaining time. E.g. FadeoutTime 1 and 0.25 s elapsed give alpha 0.75.
        // t is clamped at 0, so the last frame sets alpha to exactly 0 before the loop ends.
        PuzzleDoneSound.Play();

        m_backOfPuzzle.SetActive(false);

        float t = FadeoutTime;

        do
        {
            t -= Time.deltaTime;
            
            if (t < 0)
            {
                t = 0;
            }

            float prog = t / FadeoutTime;
            
            foreach (var cell in m_correctArray)
            {
                var c = cell.renderer.material.color;
                c.a = prog;

                cell.renderer.material.color = c;
            }

            yield return null;
        }
        while (t > 0);

        // Both completion signals fire only after the fade has finished.
        OnPuzzleDone.Raise(gameObject);
        GEvents.ActionEvent<PuzzleDone>.Call();
    }

    [GEvents.EventHandler]
    void HandleCellSwapped(CellSwapped ev)
    {
        // OnCellSwapped is raised for every completed swap, before the solved check.
        OnCellSwapped.Raise(gameObject);

        bool hasMisplacedCell = false;

        // The scan stops at the first cell that is not in its own slot.
        for (int i = 0; i < m_correctArray.Length; i++)
        {
            if (m_correctArray[i].CellIndex != i)
            {
                hasMisplacedCell = true;
                break;
            }
        }

        if (!hasMisplacedCell)
        {
            StartCoroutine(Finalize_Routine());
        }
    }

    [GEvents.EventHandler]
    void HandleNotifyCellPicked(NotifyCellPicked ev)
    {
        CellPickedSound.Play();
    }

    [GEvents.EventHandler]
    void HandleBeginCellSwap(BeginCellSwap ev)
    {
        CellSwappedSound.Play();
    }
}
