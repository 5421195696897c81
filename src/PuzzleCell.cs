/*
 * A puzzle cell that is both drag source and drop target. Dropping one cell on another swaps their
 * CellIndex values and bind positions, then tweens both to their new spots; a drag that ends
 * without a swap tweens the cell back to its bind position. BeginCellSwap is sent as the swap
 * starts and CellSwapped only after both tweens finish, so CPuzzleGame checks the layout with the
 * cells settled. Start takes the bind position from wherever the cell stands.
 */
using UnityEngine;
using System;

public class PuzzleCell : MonoBehaviour, IDragDestination, IDragSource
{
    Vector3 m_bindPosition;

    public int CellIndex;

    IDragSource IDragSource.StartDrag()
    {
        return this;
    }

    void IDragSource.DragPerformed(IDragDestination dst)
    {
    }

    void IDragSource.DragStoped()
    {
        Action emptyAction = () => { };

        MoveToBindPos(emptyAction);
    }

    bool IDragDestination.AcceptDrag(IDragSource source)
    {
        return (source is PuzzleCell);
    }

    bool IDragDestination.PerformDrag(IDragSource source)
    {
        PuzzleCell otherCell = source as PuzzleCell;

        // Swap cell
        int ci = otherCell.CellIndex;

        otherCell.CellIndex = CellIndex;
        CellIndex = ci;

        // Swap position
        var pos = otherCell.m_bindPosition;

        otherCell.m_bindPosition = m_bindPosition;
        m_bindPosition = pos;
        
        // Each finished tween decrements counter once, so whichever of the two moves ends second
        // raises CellSwapped.
        int counter = 2;
        Action OnSwapCompleted = delegate()
        {
            if (--counter == 0)
            {
                GEvents.ActionEvent<CPuzzleGame.CellSwapped>.Call(new CPuzzleGame.CellSwapped() { Cell1 = otherCell, Cell2 = this});
            }
        };

        GEvents.ActionEvent<CPuzzleGame.BeginCellSwap>.Call(new CPuzzleGame.BeginCellSwap() { Cell1 = otherCell, Cell2 = this});

        otherCell.MoveToBindPos(OnSwapCompleted);
        MoveToBindPos(OnSwapCompleted);
        
        return true;
    }

    protected Vector3 BindPosition
    {
        get
        {
            return m_bindPosition;
        }
    }

    void Start()
    {
        m_bindPosition = transform.position;
    }

    /// <summary>
    /// Raises NotifyCellPicked, which CPuzzleGame answers by playing the pick sound.
    /// </summary>
    void Touched()
    {
        GEvents.ActionEvent<CPuzzleGame.NotifyCellPicked>.Call(new CPuzzleGame.NotifyCellPicked() { Cell = this});
    }

    void MoveToBindPos(Action callback)
    {
        iTween.MoveTo(
            gameObject,
            Utils.Hash(
                "position", m_bindPosition, 
                "time", 0.5f,
                "oncomplete", "iTweenDone",
                "oncompletetarget", gameObject,
                "oncompleteparams", callback
            )
        );
    }

    /// <summary>
    /// iTween calls this by name when the 0.5 s move ends and passes the oncompleteparams value,
    /// which runs the callback given to MoveToBindPos.
    /// </summary>
    private void iTweenDone(Action callback)
    {
        callback();
    }
}
