using System;
using UnityEngine;
using Xunit;

// One class: the scene is shared state, so its tests run one after another.
public class RaceTests
{
    [Fact]
    public void EasyModeMovesTheDroneAlongItsHeading()
    {
        Host.Build("Ann");
        Host.Do("frames 1");
        Host.Do("click OnClickEasy");
        Host.Do("axis Tilt_LR 1");
        Host.Do("axis Turn 1");
        Host.Do("frames 10");

        Assert.Equal(20, Host.drone.rotation_angle, 3);
        Assert.False(Host.drone.GetComponent<Rigidbody>().useGravity);
        float x = 0, z = 0;
        for (int frame = 1; frame <= 10; frame++)
        {
            x += MathF.Cos(2 * frame * MathF.PI / 180) * 0.1f;
            z -= MathF.Sin(2 * frame * MathF.PI / 180) * 0.1f;
        }
        Vector3 position = Host.drone.transform.position;
        Assert.Equal(x, position.x, 3);
        Assert.Equal(1, position.y, 3);
        Assert.Equal(z, position.z, 3);
    }
}
