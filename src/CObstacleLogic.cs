/*
 * Spawns copies of obstacle templates at random intervals, taking templates from a shuffled queue,
 * and tweens each copy from its birth point to its end point, where it is destroyed. A separate
 * timer raises OnProgress every ProgressStepTime seconds. Both timer loops start when
 * Page.StartTellerIsDone arrives and start again on RestartGame. Stopping, pausing, resuming and
 * restarting act on every object tagged "Respawn" in the scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[ComponentDescription(Name = "Obstacle Object Logic")]
[UserComponent("ПАРАМЕТРЫ КОНТРОЛЛЕРА ПРЕПЯТСТВИЙ")]
public class CObstacleLogic : ComponentBase
{
    [System.Serializable]
    public class ObstacleObjectData
    {
        public GameObject Obj;
        public Transform BirthPoint;
        public Transform EndPoint;
    }

    [SerializeField]
    public List<ObstacleObjectData> Obstacles;

    [UserProperty("Скорость движения")]
    public float MoveSpeed;

    [UserProperty("Частота появления препятствий Max")]
    public float ObstacleFreqMax;

    [UserProperty("Частота появления препятствий Min")]
    public float ObstacleFreqMin;

    public float ProgressStepTime;

    /// <summary>
    /// Queue of indexes into Obstacles. The front index is spawned next, and an empty queue is
    /// refilled with every index and passed through Randomizer.PermutateList.
    /// </summary>
    List<int> m_indexesObstacle = new List<int>();
    /// <summary>
    /// Only the progress loop reads this flag; the birth loop ends only when its coroutines are
    /// stopped.
    /// </summary>
    bool m_gameStopped;

    public EventPoint OnProgress = new EventPoint();
    public EventPoint OnRestart = new EventPoint();

    private void Start()
    {
        for (int i = 0; i < Obstacles.Count; ++i)
        {
            m_indexesObstacle.Add(i);
        }
        m_indexesObstacle = Randomizer.PermutateList(m_indexesObstacle);
    }

    [GEvents.EventHandler]
    private void OnMashaHided(Page.StartTellerIsDone ev)
    {
        // The two loops run independently, each with its own wait.
        StartCoroutine(WaitForObstacleBirth());
        StartCoroutine(WaitForProgressStepTime());
    }

    void StopGame()
    {
        m_gameStopped = true;
        // Stops both loops, but obstacles already moving keep their tweens and finish their paths.
        StopAllCoroutines();
    }

    void StopGameWithRemoveObstacle()
    {
        m_gameStopped = true;
        StopAllCoroutines();

        GameObject[] respawnarray = GameObject.FindGameObjectsWithTag("Respawn");

        foreach (GameObject obj in respawnarray) { Destroy(obj); }
    }

    IEnumerator WaitForProgressStepTime()
    {
        // Each pass waits, raises OnProgress, then starts a fresh coroutine instead of looping, so
        // clearing the chain needs StopAllCoroutines or the stopped flag.
        yield return new WaitForSeconds(ProgressStepTime);

        if (!m_gameStopped)
        {
            OnProgress.Raise(gameObject);
            StartCoroutine(WaitForProgressStepTime());
        }
    }

    IEnumerator WaitForObstacleBirth()
    {
        // Float Random.Range picks a gap between Min and Max; e.g. Min 1 and Max 3 give a wait of
        // 1 to 3 seconds before each spawn.
        float time = Random.Range(ObstacleFreqMin, ObstacleFreqMax);
        yield return new WaitForSeconds(time);
        
        ObstacleMove();
            
        // This chain never checks m_gameStopped and keeps spawning until the coroutines are
        // stopped.
        StartCoroutine(WaitForObstacleBirth());
    }

    void ObstacleMove()
    {
        ObstacleObjectData data = Obstacles[m_indexesObstacle[0]];
        GameObject obstacle;
        // The copy starts at the birth point with the template's rotation, and SetActive(true)
        // makes it active even when the template object is not.
        obstacle = (GameObject)Instantiate(data.Obj, data.BirthPoint.position, data.Obj.transform.rotation);
        obstacle.SetActive(true);
        
        // The speed is MoveSpeed times 1050; e.g. MoveSpeed 0.5 gives 525 units per second. On
        // arrival iTween calls OnObstacleMoveComplete on this object and passes it the obstacle.
        iTween.MoveTo(obstacle, Utils.Hash(
            "position", data.EndPoint, "speed", MoveSpeed * 1050, "easetype", iTween.EaseType.linear, 
            "oncomplete", "OnObstacleMoveComplete", 
            "force_ignore_physics", true, "oncompletetarget", gameObject, "oncompleteparams", obstacle));

        // The front index is removed only after spawning, and the queue is refilled once the last
        // index is used.
        m_indexesObstacle.RemoveAt(0);

        if (m_indexesObstacle.Count == 0)
        {
            for (int i = 0; i < Obstacles.Count; ++i)
            {
                m_indexesObstacle.Add(i);
            }
            m_indexesObstacle = Randomizer.PermutateList(m_indexesObstacle);
        }
    }

    void OnObstacleMoveComplete (GameObject sender)
    {
        Destroy(sender);
    }

    void StopMoving()
    {
        // Pauses the tweens of tagged objects and ends both loops. ResumeMoving starts the loops
        // fresh, so a partly elapsed wait starts again from the beginning.
        StopAllCoroutines();

        GameObject[] respawnarray = GameObject.FindGameObjectsWithTag("Respawn");

        foreach (GameObject obj in respawnarray) { iTween.Pause(obj); }
    }

    void ResumeMoving()
    {
        GameObject[] respawnarray = GameObject.FindGameObjectsWithTag("Respawn");

        foreach (GameObject obj in respawnarray) { iTween.Resume(obj); }

        StartCoroutine(WaitForObstacleBirth());
        StartCoroutine(WaitForProgressStepTime());
    }

    [GEvents.EventHandler]
    void OnRestartGame(ActionRestartGame.RestartGame ev)
    {
        // OnRestart is raised before any cleanup, so its listeners still see the old obstacles.
        OnRestart.Raise(gameObject);

        StopAllCoroutines();
        // Clearing the flag lets the progress loop keep going after a restart.
        m_gameStopped = false;

        GameObject[] respawnarray = GameObject.FindGameObjectsWithTag("Respawn");

        foreach (var item in respawnarray) { Destroy(item); }

        // The queue is rebuilt so the new round gets a fresh order.
        m_indexesObstacle.Clear();

        for (int i = 0; i < Obstacles.Count; ++i)
        {
            m_indexesObstacle.Add(i);
        }
        m_indexesObstacle = Randomizer.PermutateList(m_indexesObstacle);

        StartCoroutine(WaitForObstacleBirth());
        StartCoroutine(WaitForProgressStepTime());
    }
}
