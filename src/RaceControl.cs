/*
 * Runs the local player's race over an ordered array of checkpoint objects. Only the current
 * checkpoint gets the active materials. DroneCollision, called from the drone's trigger, advances
 * only when the expected checkpoint is hit, and wrapping past the last one completes a lap. Update
 * adds to the lap and race timers and shows them while the race runs. When the laps run out it
 * calls the drone's WinRace.
 */
using UnityEngine;

using UnityEngine.UI;

using UnityEngine.Networking;


public class RaceControl : NetworkBehaviour
{

    public GameObject[] Checkpoints;
    public float LapTime;
    public float BestLap;
    public float RaceTime;
    public Material HoopActive;
    public Material BallActive;
    public Material HoopPassive;
    public Material BallPassive;
    public GameObject NextWaypoint;
    /// <summary>
    /// Must be a valid index into Checkpoints at Start; an empty array throws there.
    /// </summary>
    public int CheckpointIndex;
    /// <summary>
    /// Decremented on each completed lap; at the default of 3 the third wrap wins the race.
    /// </summary>
    public int laps = 3;
    public Text InfoScreen;
    public bool RaceOngoing = false;
    public float TimeToStart = 5f;
    public bool RaceEnd = false;
    public Player iPlayer;
    public UIHub iUIHub;
    public DroneControl iDroneControl;
    public bool RaceWin = false;

    private void Start()
    {
        foreach (GameObject checkpoint in Checkpoints)
        {
            ChangeMaterial(checkpoint, HoopPassive, BallPassive);
        }
        ChangeMaterial(Checkpoints[CheckpointIndex], HoopActive, BallActive);
        NextWaypoint = Checkpoints[CheckpointIndex];
        RaceOngoing = true;

    }

    private void Update()
    {
       

        if (!RaceOngoing)
        {

        }
        else
        {
            // Timers shown with two decimals, e.g. 7.456 prints as "07.46".
            LapTime +=  Time.deltaTime;
            RaceTime +=  Time.deltaTime;

            InfoScreen.text = "Lap Time: " + LapTime.ToString("00.00") + "\nRace Time: " + RaceTime.ToString("00.00") + "\nCheckpoint Index: " + CheckpointIndex.ToString("00") + "\nLaps Left: " + laps.ToString("0");
            // Once RaceWin is set, the timers stop from the next frame and the text keeps its last
            // values.
            if (RaceWin)
            {
                RaceOngoing = false;
            }
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }
    }

    /// <summary>
    /// Finds targets by material name, so the assigned materials must themselves contain "Hoop" or
    /// "Ball" in their names, or later calls will not swap them again.
    /// </summary>
    void ChangeMaterial(GameObject target, Material Hoop, Material Ball)
    {
        MeshRenderer[] materialTargets = target.GetComponentsInChildren<MeshRenderer>();

        foreach (MeshRenderer targetMesh in materialTargets)
        {
            if (targetMesh.material.name.Contains("Hoop"))
            {
                targetMesh.material = Hoop;
            }
            if (targetMesh.material.name.Contains("Ball"))
            {
                targetMesh.material = Ball;
            }
        }
    }

    public void DroneCollision(GameObject HitTo)
    {
        
       
        // Matches by reference, so the collider's own GameObject must be the array entry itself;
        // hits on other checkpoints are ignored.
        if (HitTo == Checkpoints[CheckpointIndex])
        {

            ChangeMaterial(Checkpoints[CheckpointIndex], HoopPassive, BallPassive);

            CheckpointIndex++;
            if (CheckpointIndex < Checkpoints.Length)
            {
                ChangeMaterial(Checkpoints[CheckpointIndex], HoopActive, BallActive);
            }
            else
            {
                // Example with 4 checkpoints: hitting index 3 makes it 4, which wraps to 0, and
                // laps drops from 3 to 2.
                CheckpointIndex = 0;
                laps--;
                if (laps > 0)
                {
                    ChangeMaterial(Checkpoints[CheckpointIndex], HoopActive, BallActive);
                    // BestLap 0 means not yet set; the final lap never updates BestLap because
                    // that happens only while laps > 0.
                    if (BestLap == 0 || BestLap > LapTime)
                    {
                        BestLap = LapTime;
                    }
                    LapTime = 0;
                }
                else
                {
                    RaceWin = true;
                    Debug.Log("Win Race");
                    iDroneControl.WinRace();
                    Debug.Log("Win Race sent to server");


                }
            }

          

        }
    }

}
