/*
 * Schedules wolf appearances: after the story finishes, and again on each NextRogue call or game
 * restart, it waits WolfSpawnPeriod and then spawns either the far wolf at a random tree or the
 * near wolf sliding to TargetMoveNear. Each spawn waits for another NextRogue call before the next
 * one, and FearMode and GameComplete cancel any pending spawn. m_wolfType is -1 while no kind is
 * chosen.
 */
using UnityEngine;
using System.Collections;

[ComponentDescription(Name = "Rogue Controller", WorkingScene = "scene-06")]
public class RogueController : ComponentBase 
{
    public GameObject RogueFar;
    public GameObject RogueNear;

    public Transform TargetMoveNear;
    public Transform[] TreeSpawnPoint;
    public float WolfSpawnPeriod;
    public float NearMoveSpeed;
 
	public EventPoint OnFear = new EventPoint();
    private int m_wolfType = -1;

    [GEvents.EventHandler]
    void OnMashaHided(Page.StartTellerIsDone ev)
    {
        StartCoroutine(WaitForWolfPeriod());
    }

    void FearMode()
    {
        m_wolfType = -1;
        StopAllCoroutines();

        OnFear.Raise(gameObject);
    }
 
    void GameComplete()
    { 
        m_wolfType = -1;
        StopAllCoroutines();
    }

    void NextRogue()
    {
        m_wolfType = -1;
        StartCoroutine(WaitForWolfPeriod());
    }

    IEnumerator WaitForWolfPeriod()
    {
        yield return new WaitForSeconds(WolfSpawnPeriod);
        // Rounding a float in 0..1 yields 0 or 1, which picks the wolf kind.
        m_wolfType = Mathf.RoundToInt(Random.Range(0.0f, 1.0f));

        switch (m_wolfType)
        {
            case 0:
                // Rounding a float in 0..Length-1 gives a valid index; with three points the
                // result is 0, 1 or 2. The far wolf is sent Spawn(false) to appear at once, and
                // the near one is sent Spawn(true) to wait out its delay.
                Vector3 spawnPoint = TreeSpawnPoint[Mathf.RoundToInt(Random.Range(0.0f, TreeSpawnPoint.Length - 1))].position;
                RogueFar.transform.position = spawnPoint;
                RogueFar.SendMessage("Spawn", false);
                break;
            case 1:
                iTween.MoveTo(RogueNear, Utils.Hash("position", TargetMoveNear.position, 
                                              "speed", NearMoveSpeed*1050.0f,
                                              "easetype", iTween.EaseType.linear,
                                              "force_ignore_physics", true));
                RogueNear.SendMessage("Spawn", true);
                break;
        }
    }

    [GEvents.EventHandler]
    void OnRestartGame(ActionRestartGame.RestartGame ev)
    {
        m_wolfType = -1;
        StartCoroutine(WaitForWolfPeriod());
    }
}
