// Plays the engine's part for src/: builds the scene, runs frames and feeds typed input.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Prototype.NetworkLobby;

public static class Host
{
    /// <summary>
    /// Set by the Application.quitting handler registered below; Run stops reading lines and a
    /// running "frames" command stops early once it is true, and Build clears it.
    /// </summary>
    public static bool quit;
    public static DroneControl drone;
    public static RaceControl race;
    public static UIHub ui;
    public static LobbyManager lobby;

    static Host()
    {
        // Registered once per process, so a quit raised from any later scene built by Build still
        // sets the flag.
        Application.quitting += () => quit = true;
    }

    public static void Main(string[] args)
    {
        // With no arguments, a single local player named "Player" is built.
        Build(args.Length > 0 ? args : new[] { "Player" });
        foreach (Player player in GameObject.scene.Select(g => g.GetComponent<Player>()).Where(p => p != null))
        {
            // The drone object has no Text of its own, so this finds the one on its "Name" child.
            Text label = player.GetComponentInChildren<Text>();
            Console.WriteLine($"{player.gameObject.name}: label {label.text}, colour {label.color}, UnderCam shows: {player.UnderCam.activeSelf}");
        }
        Run(Console.In);
    }

    public static void Run(TextReader input)
    {
        string line;
        // Once quit is set, the remaining input lines are not read at all.
        while (!quit && (line = input.ReadLine()) != null)
        {
            try
            {
                Do(line);
            }
            catch (Exception e)
            {
                // Methods reached by reflection throw wrapped in a TargetInvocationException, so
                // the inner message is the useful one; an error does not end the loop and the
                // state is still printed.
                Console.WriteLine("Error: " + (e.InnerException ?? e).Message);
            }
            Rigidbody body = drone.GetComponent<Rigidbody>();
            // Force and torque are the sums from the last frame only, because Frame clears them
            // before running anything.
            Console.WriteLine($"position {drone.transform.position} rotation {drone.transform.rotation} force {body.force} torque {body.torque}");
            Console.WriteLine(race.InfoScreen.text);
            if (ui.WinButton.activeSelf)
            {
                Console.WriteLine(ui.WinButton.GetComponentInChildren<Text>().text);
            }
        }
    }

    static GameObject Make(string name, GameObject parent = null)
    {
        GameObject made = new GameObject(name);
        made.transform.parent = parent?.transform;
        return made;
    }

    // The first name is the local player, the others remote.
    public static void Build(params string[] names)
    {
        // All engine state is static, so it is cleared here to give each Build, and so each test,
        // a fresh scene.
        GameObject.scene.Clear();
        MonoBehaviour.invoked.Clear();
        Input.keysDown.Clear();
        foreach (string axis in new[] { "Throttle", "Turn", "Tilt_LR", "Tilt_FR" })
        {
            // The stub's GetAxis throws for an axis missing from the dictionary, and the "axis"
            // command accepts only names already present.
            Input.axes[axis] = 0;
        }
        Time.time = 0;
        quit = false;

        Make("Main Camera").AddComponent<Camera>();
        Make("CameraTarget");
        GameObject manager = Make("LobbyManager");
        lobby = manager.AddComponent<LobbyManager>();
        manager.AddComponent<PlayerHook>();
        manager.AddComponent<MyNetworkDiscovery>().running = true;
        GameObject start = Make("StartPosition");
        // Every drone spawns here, since the stub's GetStartPosition always returns the first
        // entry.
        start.transform.position = new Vector3(0, 1, 0);
        lobby.startPositions.Add(start.transform);

        GameObject uiObject = Make("UI");
        ui = uiObject.AddComponent<UIHub>();
        ui.isClient = true;
        ui.WinButton = Make("WinButton", uiObject);
        Make("WinText", ui.WinButton).AddComponent<Text>();
        // Hidden until the game shows it; Run prints its text only while it is active.
        ui.WinButton.SetActive(false);

        GameObject raceObject = Make("RaceControl");
        race = raceObject.AddComponent<RaceControl>();
        race.InfoScreen = Make("InfoScreen", raceObject).AddComponent<Text>();
        foreach (string material in new[] { "HoopActive", "HoopPassive", "BallActive", "BallPassive" })
        {
            // Set by reflection, so RaceControl must have public fields with exactly these names.
            typeof(RaceControl).GetField(material).SetValue(race, new Material { name = material });
        }
        race.Checkpoints = new GameObject[3];
        for (int i = 0; i < race.Checkpoints.Length; i++)
        {
            GameObject checkpoint = race.Checkpoints[i] = Make("Checkpoint" + i);
            checkpoint.AddComponent<Collider>();
            // Hoop is created before Ball, and children are found in creation order, which is why
            // the tests read the lights as "Hoop... Ball...".
            Make("Hoop", checkpoint).AddComponent<MeshRenderer>().material = race.HoopPassive;
            Make("Ball", checkpoint).AddComponent<MeshRenderer>().material = race.BallPassive;
        }

        for (int i = 0; i < names.Length; i++)
        {
            LobbyPlayer lobbyPlayer = Make("LobbyPlayer " + names[i]).AddComponent<LobbyPlayer>();
            lobbyPlayer.playerName = names[i];
            // Index 0 gives (1, 0, 0); index 1 gives (0.5, 0, 0.5).
            lobbyPlayer.playerColor = new Color(1f / (i + 1), 0, 1 - 1f / (i + 1));

            GameObject droneObject = Make("Drone " + names[i]);
            droneObject.AddComponent<Rigidbody>();
            Make("Name", droneObject).AddComponent<Text>();
            Player player = droneObject.AddComponent<Player>();
            player.UnderCam = Make("UnderCam", droneObject);
            DroneControl control = droneObject.AddComponent<DroneControl>();
            control.Active = true;
            player.isLocalPlayer = control.isLocalPlayer = i == 0;
            droneObject.transform.position = lobby.GetStartPosition().position;
            // The stub forwards this to the first LobbyHook on the manager object, so it relies on
            // PlayerHook having been added there first.
            lobby.OnLobbyServerSceneLoadedForPlayer(lobbyPlayer.gameObject, droneObject);
            player.OnStartClient();
            if (i == 0)
            {
                drone = control;
            }
        }
        // Start is sent once, after every object exists, so any component can find the others in
        // its Start.
        Each("Start");
    }

    static void Each(string message)
    {
        // The snapshot keeps the loop valid if a handler creates objects; those objects and
        // inactive ones get no message this time.
        foreach (GameObject g in GameObject.scene.ToArray().Where(g => g.activeSelf))
        {
            g.SendMessage(message);
        }
    }

    public static void Frame()
    {
        // Time moves first, so a call put off by Invoke runs at the start of the first frame whose
        // time reaches its due time, before Update.
        Time.time += Time.deltaTime;
        Rigidbody body = drone.GetComponent<Rigidbody>();
        body.force = body.torque = default;
        // FindAll takes a copy, so an Invoke made by one of these calls waits at least until the
        // next frame.
        foreach (var call in MonoBehaviour.invoked.FindAll(c => c.time <= Time.time))
        {
            MonoBehaviour.invoked.Remove(call);
            GameObject.Call(call.target, call.methodName);
        }
        Each("Update");
        Each("LateUpdate");
        // A "key" command therefore counts as pressed for exactly one frame.
        Input.keysDown.Clear();
    }

    public static void Do(params string[] lines)
    {
        foreach (string line in lines)
        {
            Command(line);
        }
    }

    static void Command(string line)
    {
        // The appended "" makes word[1] exist for one-word lines; a missing number becomes
        // int.Parse("") or float.Parse(""), which throws and is reported by Run.
        string[] word = line.Split(' ', StringSplitOptions.RemoveEmptyEntries).Append("").ToArray();
        switch (word[0])
        {
            case "axis" when Input.axes.ContainsKey(word[1]):
                Input.axes[word[1]] = float.Parse(word[2]);
                break;
            case "key":
                // Enum.Parse throws for any name other than the KeyCode members, of which only
                // Escape exists here.
                Input.keysDown.Add(Enum.Parse<KeyCode>(word[1]));
                break;
            case "frames":
                for (int n = int.Parse(word[1]); n > 0 && !quit; n--)
                {
                    Frame();
                }
                break;
            case "hit" when race.Checkpoints.FirstOrDefault(c => c.name == word[1]) is GameObject checkpoint:
                // Simulates the local drone flying through that checkpoint by sending
                // OnTriggerEnter to every component on the drone.
                drone.gameObject.SendMessage("OnTriggerEnter", checkpoint.GetComponent<Collider>());
                break;
            // GetMethod(string) sees only public methods, so any other name falls to the
            // unknown-command message.
            case "click" when typeof(UIHub).GetMethod(word[1]) != null:
                ui.gameObject.SendMessage(word[1]);
                break;
            case "broadcast":
                lobby.GetComponent<MyNetworkDiscovery>().OnReceivedBroadcast(word[1], word[2]);
                break;
            case "die":
                drone.GetComponent<Player>().Die();
                break;
            default:
                Console.WriteLine("Unknown command or name: " + line);
                break;
        }
    }
}
