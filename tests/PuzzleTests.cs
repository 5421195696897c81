/*
 * Builds a 2 × 2 CPuzzleGame of 100-unit cells under a fixed seed. It drags one cell to empty
 * space, then each misplaced cell onto the cell at its home, and checks the sounds, the swap and
 * done events and the final fade. PuzzleEvents records the game's GEvents notifications in the
 * order received.
 */
using UnityEngine;
using Xunit;

/// <summary>The puzzle: its picture cut into shuffled cells dragged into place.</summary>
public class PuzzleTests : PageTest
{
    /// <summary>
    /// The move happens in a held frame between press and release, so a drag takes three frames.
    /// </summary>
    static void Drag(Vector3 from, Vector3 to)
    {
        Press(from);
        EngineHost.SetMouse(to + new Vector3(512, 384), true);
        EngineHost.Step();
        Release(to);
    }

    [Fact]
    public void CellsDraggedOntoOthersSwapAndTheDonePuzzleFadesOut()
    {
        // The fixed seed makes the shuffle, and so the swaps the loop makes, the same on each run.
        Random.seed = 1;
        var hidden = Make("hidden", typeof(MeshRenderer));
        var go = Inactive("puzzle", typeof(CPuzzleGame), typeof(PuzzleEvents));
        var game = go.GetComponent<CPuzzleGame>();
        game.HideObjects = new[] { hidden };
        game.CellMaterial = game.BackMaterial = new Material("");
        game.CellWidth = game.CellHeight = 100;
        game.CellsXCount = game.CellsYCount = 2;
        game.CellPickedSound = Sound(go, "sound");
        game.CellSwappedSound = Sound(go, "sound");
        game.PuzzleDoneSound = Sound(go, "sound");
        var swapped = Attach(game.OnCellSwapped);
        var done = Attach(game.OnPuzzleDone);
        var events = go.GetComponent<PuzzleEvents>();
        go.SetActive(true);
        EngineHost.Step();

        Assert.Equal("init ", events.Got);
        Assert.True(hidden.renderer.enabled);
        var back = System.Array.Find((MeshRenderer[])Object.FindObjectsOfType(typeof(MeshRenderer)), r => r.sharedMaterial == game.BackMaterial).gameObject;
        var cells = (PuzzleCell[])Object.FindObjectsOfType(typeof(PuzzleCell));
        var texture = cells[0].renderer.material.mainTexture;
        // Two cells of 100 make a 200-wide picture, and each cell shows a quarter of it, scaled
        // 0.5 on both axes.
        Assert.Equal(200, texture.width);
        Assert.All(cells, c => Assert.True(c.renderer.material.mainTexture == texture && c.renderer.material.GetTextureScale("_MainTex") == new Vector2(0.5f, 0.5f)));

        var cell = cells[0];
        var at = cell.transform.position;
        Drag(at, new Vector3(300, 300));
        Assert.True(game.CellPickedSound.IsPlaying);
        EngineHost.Run(0.6f);
        // A drop on empty space returns the cell to where it was, with no swap sound.
        Assert.Equal(at, cell.transform.position);
        Assert.False(game.CellSwappedSound.IsPlaying);

        int swaps = 0;
        foreach (var c in cells)
        {
            // A cell's home comes from its texture offset: (0.5, 0.5) × 200 − (50, 50) = (50, 50),
            // and (0, 0) gives (-50, -50).
            var place = (Vector3)(c.renderer.material.GetTextureOffset("_MainTex") * 200) - new Vector3(50, 50);
            var from = c.transform.position;
            var other = System.Array.Find(cells, o => o.transform.position == place);
            // Cells already home are skipped; otherwise the two cells trade places.
            if (other != c)
            {
                Drag(from, place);
                Assert.True(game.CellSwappedSound.IsPlaying);
                EngineHost.Run(0.6f);
                Assert.Equal(place, c.transform.position);
                Assert.Equal(from, other.transform.position);
                Assert.Equal(++swaps, swapped.Count);
            }
        }
        Assert.False(back.activeSelf);
        Assert.True(game.PuzzleDoneSound.IsPlaying);
        // Right after the last swap the cells are mid-fade. A second later all are transparent and
        // the done event has fired once.
        Assert.InRange(cell.renderer.material.color.a, 0.5f, 0.99f);
        Assert.Equal(0, done.Count);
        EngineHost.Run(1);
        Assert.All(cells, c => Assert.Equal(0, c.renderer.material.color.a));
        Assert.Equal(1, done.Count);
        Assert.Equal("init done", events.Got);
    }
}

public class PuzzleEvents : MonoBehaviour
{
    /// <summary>
    /// Gets "init " then "done", so the final string also shows their order.
    /// </summary>
    public string Got = "";

    [GEvents.EventHandler]
    void Initialized(CPuzzleGame.PuzzleInitialized e) { Got += "init "; }

    [GEvents.EventHandler]
    void Done(CPuzzleGame.PuzzleDone e) { Got += "done"; }
}
