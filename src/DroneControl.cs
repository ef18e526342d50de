/*
 * Flies the local player's drone from four input axes each frame, either by moving the transform
 * directly with gravity off, or by pushing it with relative thrust while steering through torque
 * or a directly set rotation. On its first frame as the local player it looks up the scene's
 * RaceControl and UIHub and registers itself with them, so checkpoint hits and UI buttons reach
 * this instance. A win reported through WinRace only sets a flag. The next Update turns that flag
 * into a server command, which broadcasts the win screen to every client.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;




public class DroneControl : NetworkBehaviour {

    /// <summary>
    /// Tilt multipliers turn a tilt value into degrees of visible or physical body tilt, in both
    /// the direct-move and set-rotation paths.
    /// </summary>
    public float tilt_lr_mult = 4f;
    public float tilt_fr_mult = 4f;
    public float turn_mult = 2f;
    public float trust_mult = 1f;
    /// <summary>
    /// Baseline upward thrust added every frame whatever the throttle, so a neutral stick still
    /// pushes up by this amount.
    /// </summary>
    public float intital_trust = 9.8f;
    public Vector3 Trust;
    /// <summary>
    /// Yaw in degrees, built up from the Turn axis and wrapped back into roughly 0 to 360.
    /// </summary>
    public float rotation_angle;
    /// <summary>
    /// When true, tilt input is integrated over time into acc_lr_tilt and acc_fr_tilt, so the drone
    /// keeps its tilt after the stick returns to centre.
    /// </summary>
    public bool accumulate_tilt;
    public float acc_lr_tilt;
    public float acc_fr_tilt;
    public float acc_tilt_lr_mult = 4f;
    public float acc_tilt_fr_mult = 4f;
    public bool ApplyTorgue;
    public float TorgueMult = 1f;
    public bool DirectMove;
    public float DirectMoveSpeed = 5f;
    public float DirectMoveRiseSpeed = 2f;
    public RaceControl iRaceControl;
    public UIHub iUIHub;
    
    /// <summary>
    /// While false, Update still does its one-time lookups but reads no input and moves nothing.
    /// </summary>
    public bool Active = false;

    private Rigidbody lRigidbody;
    /// <summary>
    /// Set by WinRace and cleared by Update, which sends the win command on the next frame.
    /// </summary>
    private bool RaceWin = false;




    private void Start()
    {
        lRigidbody = GetComponent<Rigidbody>();
    }

    
    private void Update()
    {
        // Copies of other players' drones skip both the setup and the input handling.
        if (!isLocalPlayer)
            return;

        // One-time lookup that needs scene objects named "RaceControl" and "UI"; if either is
        // missing, GetComponent is called on null and throws.
        if (iRaceControl == null)
        {
            iRaceControl = GameObject.Find("RaceControl").GetComponent<RaceControl>();
            iRaceControl.iPlayer = GetComponent<Player>();
            iRaceControl.iDroneControl = GetComponent<DroneControl>();

            iUIHub = GameObject.Find("UI").GetComponent<UIHub>();
            iUIHub.Drone = GetComponent<DroneControl>();
        }

        if (!Active)
            return;


        float vertical_move = Input.GetAxis("Throttle");
        float horizontal_move = Input.GetAxis("Turn");
        float lr_tilt = Input.GetAxis("Tilt_LR");
        float fr_tilt = Input.GetAxis("Tilt_FR");

        // Example: throttle 0.5 with trust_mult 1 and the default 9.8 baseline gives (0, 10.3, 0).
        Trust = Vector3.up * vertical_move * trust_mult;
        Trust += Vector3.up * intital_trust; 

        // Wraps by a single 360 step, so 361 becomes 1 and -2 becomes 358; exactly 360 is left as
        // is.
        rotation_angle += horizontal_move * turn_mult;
        if (rotation_angle > 360)
        {
            rotation_angle -= 360;
        }
        if (rotation_angle < 0)
        {
            rotation_angle += 360;
        }

        if (accumulate_tilt)
        {
            // Scaled by Time.deltaTime, so the accumulated angle grows per second and wraps into
            // -180..180, e.g. 179 plus 2 becomes -179.
            acc_lr_tilt += lr_tilt * acc_tilt_lr_mult * Time.deltaTime;
            acc_fr_tilt += fr_tilt * acc_tilt_fr_mult * Time.deltaTime;
            if (acc_lr_tilt > 180)
            {
                acc_lr_tilt -= 360;
            }
            if (acc_lr_tilt < -180)
            {
                acc_lr_tilt += 360;
            }
            if (acc_fr_tilt > 180)
            {
                acc_fr_tilt -= 360;
            }
            if (acc_fr_tilt < -180)
            {
                acc_fr_tilt += 360;
            }

            lr_tilt = acc_lr_tilt;
            fr_tilt = acc_fr_tilt;
        }

        


        
        if (DirectMove)
        {
            // Gravity is switched off because the position is written directly every frame.
            lRigidbody.useGravity = false;
            // The offset is rotated by yaw only, so stick directions follow the heading; the
            // vertical part is -vertical_move times rise speed, which is opposite to the Throttle
            // axis sign. Example: lr_tilt 1, speed 5, deltaTime 0.02 gives 0.1 units sideways.
            transform.position += Quaternion.Euler(0, rotation_angle, 0) *
                new Vector3(lr_tilt * DirectMoveSpeed * Time.deltaTime, -vertical_move * DirectMoveRiseSpeed * Time.deltaTime, -fr_tilt * DirectMoveSpeed * Time.deltaTime);
            // Here the tilt is only visual, because the movement above does not depend on the
            // body's orientation.
            transform.localEulerAngles = new Vector3(-fr_tilt * tilt_fr_mult, rotation_angle, lr_tilt * tilt_lr_mult);


        }
        else 
        {

            // Thrust is applied in local space, so tilting the body redirects it sideways.
            lRigidbody.AddRelativeForce(Trust);

            lRigidbody.useGravity = true;

            if (ApplyTorgue)
            {
                // The local-space torque (pitch from fr, yaw from turn, roll from lr) is turned
                // into world space by the body's current rotation.
                lRigidbody.AddTorque(lRigidbody.rotation * new Vector3(-fr_tilt * TorgueMult, horizontal_move * TorgueMult, -lr_tilt * TorgueMult));
            }
            else 
            {
                // Yaw about world up, then roll about forward, then pitch about left; this
                // replaces whatever rotation physics produced.
                lRigidbody.rotation =
                    Quaternion.AngleAxis(rotation_angle, Vector3.up) *
                    Quaternion.AngleAxis(lr_tilt * tilt_lr_mult, Vector3.forward) *
                    Quaternion.AngleAxis(fr_tilt * tilt_fr_mult, Vector3.left);
            }


        }


        // Needs a Player component on the same object to supply the name and colour.
        if (RaceWin)
        {
            RaceWin = false;
            Player TempPlayer = GetComponent<Player>();
            CmdWinRace(TempPlayer.playerName, TempPlayer.playerColor);

        }


    }

    private void OnTriggerEnter(Collider collision)
    {
        // Only the owning client advances checkpoints; iRaceControl is filled by Update's first
        // local frame.
        if (isLocalPlayer)
        {
            iRaceControl.DroneCollision(collision.gameObject);
        }
    }

    public void SetEasyMode()
    {
        DirectMove = true;
        ApplyTorgue = false;
    }

    public void SetPhysicMode()
    {
        DirectMove = false;
        ApplyTorgue = true;
    }

    /// <summary>
    /// In both non-torque paths Update rewrites the rotation on the next frame from rotation_angle
    /// and tilt, so this reset lasts only in torque mode; the 2-unit lift always applies.
    /// </summary>
    public void FlipBack()
    {
        transform.localEulerAngles = new Vector3(0, 0, 0);
        transform.position += new Vector3(0, 2, 0);
    }

    public void WinRace()
    {
        RaceWin = true;
    }

    /// <summary>
    /// Runs on each client and shows the win button with the winner's name.
    /// </summary>
    [ClientRpc]
    private void Rpc_EnableWinScreen(string playerName, Color playerColor)
    {
        if (iUIHub == null)
        {
            iUIHub = GameObject.Find("UI").GetComponent<UIHub>();
        }
       
        iUIHub.WinButton.SetActive(true);
        iUIHub.WinButton.GetComponentInChildren<Text>().text = "Winner is " + playerName + " \n\nPress to go Lobby";
        Debug.Log("Rpc_EnableWinScreen");
    }

    
    /// <summary>
    /// Runs on the server for the sending client's drone and relays the win to every client.
    /// </summary>
    [Command]
    private void CmdWinRace(string playerName, Color playerColor)
    {
        Rpc_EnableWinScreen(playerName, playerColor);
    }
    



}
