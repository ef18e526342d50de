/*
 * Each test rebuilds the scene with Host.Build, drives it with the same text commands the console
 * host accepts, and then asserts on the static Host fields and scene objects. Since deltaTime is
 * fixed at 0.02, the expected times and angles follow from frame counts. xUnit runs the tests of
 * one class one after another, which these shared statics need.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// One class: the scene is shared state, so its tests run one after another.
public class RaceTests
{
    static Player Drone(string name) => GameObject.Find("Drone " + name).GetComponent<Player>();

    static string Lights(int checkpoint) =>
        string.Join(" ", Host.race.Checkpoints[checkpoint].GetComponentsInChildren<MeshRenderer>().Select(r => r.material.name));

    [Fact]
    public void EasyModeMovesTheDroneAlongItsHeading()
    {
        Host.Build("Ann");
        Host.Do("frames 1", "click OnClickEasy", "axis Turn 1", "frames 10", "axis Turn 0", "axis Tilt_LR 1", "frames 10");

        // Ten frames of Turn 1 give 20 degrees, 2 per frame; the next ten frames of Tilt_LR then
        // move the drone one unit from (0, 1, 0) along that heading, to (cos 20°, 1, -sin 20°).
        Assert.Equal(20, Host.drone.rotation_angle, 3);
        Assert.False(Host.drone.GetComponent<Rigidbody>().useGravity);
        Vector3 position = Host.drone.transform.position;
        Assert.Equal(MathF.Cos(20 * MathF.PI / 180), position.x, 3);
        Assert.Equal(1, position.y, 3);
        Assert.Equal(-MathF.Sin(20 * MathF.PI / 180), position.z, 3);
    }

    [Fact]
    public void DefaultModeTiltsTheBodyAndPushesThrustAlongIt()
    {
        Host.Build("Ann");
        Host.Do("axis Tilt_FR 1", "axis Throttle 1", "frames 2");

        Rigidbody body = Host.drone.GetComponent<Rigidbody>();
        Assert.True(body.useGravity);
        // A quaternion holds half its angle, so an x part of -sin 2° means a 4° tilt after two
        // frames, and the 10.8 thrust splits by cos and sin of 4° between y and -z.
        Assert.Equal(-MathF.Sin(2 * MathF.PI / 180), body.rotation.x, 4);
        Assert.Equal(10.8f * MathF.Cos(4 * MathF.PI / 180), body.force.y, 3);
        Assert.Equal(-10.8f * MathF.Sin(4 * MathF.PI / 180), body.force.z, 3);
    }

    [Fact]
    public void PhysicsModeTurnsByTorqueAndFlipBackLevelsAndLifts()
    {
        Host.Build("Ann");
        Host.Do("frames 1", "click OnClickPhysics", "axis Tilt_LR 1", "axis Turn 1", "axis Tilt_FR 1", "frames 1");
        Rigidbody body = Host.drone.GetComponent<Rigidbody>();
        // Each input at 1 adds a unit of torque; these are one frame's sums, because Frame clears
        // them.
        Assert.Equal(new Vector3(-1, 1, -1), body.torque);
        Assert.Equal(new Vector3(0, 9.8f, 0), body.force);

        Host.Do("click OnClickEasy", "frames 1", "click OnClickFlid");
        Assert.Equal(new Quaternion(0, 0, 0, 1), body.rotation);
        // The flip leaves the body level and lifts it 2 units, from the start height 1 to 3.
        Assert.Equal(3, Host.drone.transform.position.y, 3);
    }

    [Fact]
    public void HeadingWrapsAndAccumulatedTiltStaysSigned()
    {
        Host.Build("Ann");
        Host.drone.accumulate_tilt = true;
        Host.Do("axis Turn 1", "frames 181");
        // 181 frames at 2° per frame give 362°, which wraps to 2; two frames of Turn -1 then give
        // -2, which wraps to 358, and Tilt_LR -1 adds -0.08 per frame.
        Assert.Equal(2, Host.drone.rotation_angle, 3);

        Host.Do("axis Turn -1", "axis Tilt_LR -1", "frames 2");
        Assert.Equal(358, Host.drone.rotation_angle, 3);
        Assert.Equal(-0.16f, Host.drone.acc_lr_tilt, 3);
    }

    [Fact]
    public void OnlyTheActiveCheckpointCountsAndTheLastEndsALap()
    {
        Host.Build("Ann");
        Assert.Equal("HoopActive BallActive", Lights(0));
        Assert.Equal("HoopPassive BallPassive", Lights(1));

        // Checkpoint1 is not active yet, so hitting it changes nothing.
        Host.Do("frames 10", "hit Checkpoint1");
        Assert.Equal(0, Host.race.CheckpointIndex);
        Host.Do("hit Checkpoint0");
        Assert.Equal("HoopPassive BallPassive", Lights(0));
        Assert.Equal("HoopActive BallActive", Lights(1));

        Host.Do("hit Checkpoint1", "hit Checkpoint2");
        Assert.Equal(2, Host.race.laps);
        Assert.Equal(0, Host.race.LapTime);
        // The lap ends at 10 × 0.02 = 0.2 s, because the hits run without frames between them, so
        // that is the best lap and the lap time restarts at 0.
        Assert.Equal(0.2f, Host.race.BestLap, 3);
        Assert.Equal("HoopActive BallActive", Lights(0));
    }

    [Fact]
    public void InfoScreenShowsLapAndRaceTime()
    {
        Host.Build("Ann");
        Host.Do("frames 10", "hit Checkpoint0", "frames 5");
        // 15 frames give 0.30 s for both times; passing the first checkpoint does not restart the
        // lap time.
        Assert.Equal("Lap Time: 00.30\nRace Time: 00.30\nCheckpoint Index: 01\nLaps Left: 3", Host.race.InfoScreen.text);
    }

    [Fact]
    public void PassingTheLastCheckpointWithNoLapsLeftWinsTheRace()
    {
        Host.Build("Ann");
        Host.Do("frames 1");
        for (int lap = 0; lap < 3; lap++)
        {
            Host.Do("hit Checkpoint0", "hit Checkpoint1", "hit Checkpoint2");
        }
        // The win shows only after a frame runs, and the race time stays fixed once it has.
        Assert.False(Host.ui.WinButton.activeSelf);

        Host.Do("frames 1");
        float raceTime = Host.race.RaceTime;
        Host.Do("frames 5");
        Assert.Equal(raceTime, Host.race.RaceTime);
        Assert.True(Host.ui.WinButton.activeSelf);
        Assert.Equal("Winner is Ann \n\nPress to go Lobby", Host.ui.WinButton.GetComponentInChildren<Text>().text);
    }

    [Fact]
    public void WinnerButtonReturnsClientAndServerToTheLobby()
    {
        Host.Build("Ann");
        Host.Do("click OnClickWinner");
        Assert.Equal("Lobby", Host.lobby.networkSceneName);

        // Reset so the server path must set the scene name again on its own.
        Host.lobby.networkSceneName = "Game";
        Host.ui.isClient = false;
        Host.Do("click OnClickWinner");
        Assert.Equal("Lobby", Host.lobby.networkSceneName);
    }

    [Fact]
    public void EscapeQuitsTheGame()
    {
        Host.Build("Ann");
        Host.Run(new StringReader("key Escape\nframes 1\naxis Turn 1\nframes 5\n"));
        Assert.True(Host.quit);
        // The frame after Escape sets quit, so Run reads no more lines; the Turn axis is never set
        // and the heading stays 0.
        Assert.Equal(0, Host.drone.rotation_angle);
    }

    [Fact]
    public void GamePlayersTakeTheirLobbyNameAndColour()
    {
        Host.Build("Ann", "Bob");
        Player bob = Drone("Bob");
        Assert.Equal("Bob", bob.GetComponentInChildren<Text>().text);
        // Bob is index 1 in Build, so his colour is (1/2, 0, 1 - 1/2).
        Assert.Equal(new Color(0.5f, 0, 0.5f), bob.GetComponentInChildren<Text>().color);
    }

    [Fact]
    public void LocalPlayerCarriesTheCameraTargetAndRemoteHidesItsUnderCam()
    {
        Host.Build("Ann", "Bob");
        Assert.Same(Drone("Bob"), Host.race.iPlayer);
        Assert.False(Drone("Bob").UnderCam.activeSelf);
        Assert.True(Drone("Ann").UnderCam.activeSelf);

        Host.Do("frames 1", "click OnClickEasy", "axis Tilt_FR 1", "frames 5");
        // The camera target follows the local drone, and the drone has moved off the spawn point.
        Assert.Equal(Host.drone.transform.position, GameObject.Find("CameraTarget").transform.position);
        Assert.NotEqual(new Vector3(0, 1, 0), Host.drone.transform.position);
    }

    [Fact]
    public void BroadcastJoinsTheSenderAndStopsDiscoveryOnce()
    {
        Host.Build("Ann", "Bob");
        MyNetworkDiscovery discovery = Host.lobby.GetComponent<MyNetworkDiscovery>();
        Host.Do("broadcast 127.0.0.1 game");
        Assert.Equal("127.0.0.1", Host.lobby.networkAddress);
        Assert.True(Host.lobby.clientStarted);

        Host.Do("frames 1");
        Assert.False(discovery.running);
        discovery.running = true;
        // Discovery stops on the first frame after the broadcast and only then; when restarted, it
        // keeps running.
        Host.Do("frames 1");
        Assert.True(discovery.running);
    }

    [Fact]
    public void DyingDisablesThePlayerAndRespawnsItAtTheStart()
    {
        Host.Build("Ann");
        string toggles = "";
        foreach (string name in new[] { "onToggleShared", "onToggleLocal" })
        {
            // The toggle fields are private, so they are read by reflection; each call appends "+"
            // for on and "-" for off.
            ToggleEvent toggle = (ToggleEvent)typeof(Player).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Drone("Ann"));
            toggle.AddListener(on => toggles += on ? "+" : "-");
        }
        // Hidden here so the test can see that dying shows the main camera again.
        Camera.main.gameObject.SetActive(false);
        Host.Do("frames 1", "click OnClickFlid", "die");
        Assert.Equal("--", toggles);
        Assert.True(Camera.main.gameObject.activeSelf);

        Host.Do("frames 240");
        Assert.Equal(3, Host.drone.transform.position.y, 3);
        Host.Do("frames 20");
        // The drone stays at the flipped height 3 until 240 frames (4.8 s) after death and is back
        // at the spawn height 1 by 260 frames (5.2 s), with both toggles on again.
        Assert.Equal(1, Host.drone.transform.position.y, 3);
        Assert.Equal("--++", toggles);
    }
}
