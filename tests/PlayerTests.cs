/*
 * Drives the player from Scenes.MakePlayer by raising stub input actions and letting frames pass,
 * then checks position, pawn state, camera child and cursor. xUnit builds a new instance per test,
 * and SceneTest's constructor clears the scene before the player is made.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

public class PlayerTests : SceneTest
{
    readonly PlayerController player;

    public PlayerTests()
    {
        player = Scenes.MakePlayer();
    }

    void Input(string action, InputActionPhase phase, object value, int frames)
    {
        InputAction.Raise(action, phase, value);
        Scenes.Frames(frames);
    }

    [Fact]
    public void MovementWalksForwardAndResetPutsThePlayerAtTheStart()
    {
        Scenes.Frames(1);
        Input("Movement", InputActionPhase.Performed, new Vector2(0, 1), 25);
        Assert.Equal(PawnState.Walking, (PawnState)player.GetPawnState());
        Assert.Equal(0, player.transform.position.x);
        // 25 frames at the stub's 0.02 s are 0.5 s, so 2.5 is the distance at 5 units per second.
        Assert.InRange(player.transform.position.z, 1f, 25 * 0.02f * 5);

        Input("reset", InputActionPhase.Performed, null, 0);
        // Reset acts on raising alone, with no frame, and the stub compares exactly.
        Assert.Equal(new Vector3(-4.28f, 8.16f, -9.99f), player.transform.position);
    }

    [Fact]
    public void MovementStopsWhenTheInputReturnsToZero()
    {
        Scenes.Frames(1);
        Input("Movement", InputActionPhase.Performed, new Vector2(1, 0), 25);
        Input("Movement", InputActionPhase.Performed, Vector2.zero, 60);
        float stopped = player.transform.position.x;
        Scenes.Frames(10);
        Assert.Equal(PawnState.Idle, (PawnState)player.GetPawnState());
        Assert.True(stopped > 1);
        // Ten more frames move it less than about 0.001, so it has come to rest.
        Assert.Equal(stopped, player.transform.position.x, 3);
    }

    [Fact]
    public void SprintOnlyOnTheGround()
    {
        Scenes.Frames(1);
        Input("Movement", InputActionPhase.Performed, new Vector2(0, 1), 25);
        float walked = player.transform.position.z;
        Input("Sprint", InputActionPhase.Started, null, 25);
        Assert.Equal(PawnState.Sprint, (PawnState)player.GetPawnState());
        // More than 2.5 in 25 frames is faster than walking's bound of 5 per second.
        Assert.True(player.transform.position.z - walked > 25 * 0.02f * 5);

        Input("Jump", InputActionPhase.Performed, null, 5);
        Assert.Equal(PawnState.Walking, (PawnState)player.GetPawnState());
    }

    [Fact]
    public void JumpLiftsFromTheGroundOnlyAndGravityBringsItBack()
    {
        Scenes.Frames(1);
        Input("Jump", InputActionPhase.Performed, null, 10);
        Assert.True(player.transform.position.y > 0.5f);

        Input("Jump", InputActionPhase.Performed, null, 0);
        float highest = 0;
        for (int i = 0; i < 60; i++)
        {
            Scenes.Frames(1);
            highest = System.Math.Max(highest, player.transform.position.y);
        }
        // The second jump is raised in the air; a peak of at most 1.8 shows it added no lift, and
        // the stub's ground at 0 ends the fall.
        Assert.InRange(highest, 1f, 1.8f);
        Assert.Equal(0, player.transform.position.y);
    }

    [Fact]
    public void LookPitchesTheCameraWithinNinetyDegreesAndYawsThePawn()
    {
        Transform camera = player.transform.children[0];
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
        Scenes.Frames(1);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.False(Cursor.visible);

        Input("CameraMovement", InputActionPhase.Performed, new Vector2(90, 50), 0);
        Assert.Equal(0, Vector3.Distance(player.transform.forward, new Vector3(0.7071f, 0, 0.7071f)), 3);
        // Look needs no frame, half a degree per unit: 90 yaws 45 degrees, forward (sin 45, 0, cos
        // 45), and 50 pitches 25, sin 25 = 0.4226.
        Assert.Equal(0.4226f, camera.forward.y, 3);

        Time.deltaTime = 0.01f;
        Input("CameraMovement", InputActionPhase.Performed, new Vector2(90, 0), 0);
        Time.deltaTime = 0.02f;
        // Halving deltaTime still adds 45 degrees, bringing forward to x = 1, so look does not
        // scale by frame time.
        Assert.Equal(1, player.transform.forward.x, 4);

        Input("CameraMovement", InputActionPhase.Performed, new Vector2(0, 1000), 0);
        // 1000 would be 500 degrees; pitch stops at 90, straight up, and at -90 down.
        Assert.Equal(1, camera.forward.y, 4);
        Input("CameraMovement", InputActionPhase.Performed, new Vector2(0, -1000), 0);
        Assert.Equal(-1, camera.forward.y, 4);
    }
}
