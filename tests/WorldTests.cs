/*
 * Tests the shared world end to end from the test's own client. Each test opens a Play and signs
 * in carl, who is driven by Play.Do. Where a second player is needed, it starts a child client for
 * dave and drives it by Send. Entities come from the client network manager's entity list. The
 * checks read positions, velocities, stances and rotations of the client-side ShPlayer objects.
 * The optional number given to Play.Until appears only where a step is given a different limit,
 * such as the long walk (20) or the speed settling (3).
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class WorldTests
{
    /// <summary>
    /// Returns the first entity of type T on the client. First throws if there is none, so the
    /// callers rely on the scene holding a door and an exit.
    /// </summary>
    static T Entity<T>() where T : ShEntity
    {
        return Scene.gameMan.clNetMan.entities.OfType<T>().First();
    }

    [Fact]
    public void OtherPlayersAppearAndLeaveAndEntitiesAreActiveOnlyInRange()
    {
        using (Play play = new Play())
        {
            ShPlayer carl = play.Carl();
            ShEntity door = Entity<ShDoor>();
            Assert.True(Play.Until(() => door.gameObject.activeSelf), "the door near the spawn is activated" + play);
            // The exit exists but stays inactive, so activation depends on range and not on
            // existence.
            Assert.False(Entity<ShExit>().gameObject.activeSelf);

            Child other = play.Dave();
            // dave is found by name on carl's client, and the reference is kept so his destruction
            // can be checked later.
            ShPlayer dave = Play.Player("dave");

            // Walking back, carl's sector leaves the door's range (sectors of 64, range 1) and comes back.
            Play.Do("key LeftShift down");
            Play.Do("key S down");
            Assert.True(Play.Until(() => !door.gameObject.activeSelf, 20), "the door deactivated" + play);
            // Players are not switched off by range: dave stays active while carl is past z -64.
            Assert.True(carl.GetPosition().z < -64 && dave.gameObject.activeSelf);
            Play.Do("key S up");
            Play.Do("key W down");
            Assert.True(Play.Until(() => door.gameObject.activeSelf), "the door activated again" + play);
            Assert.True(carl.GetPosition().z >= -64);
            Play.Do("key W up");
            Play.Do("key LeftShift up");

            other.Send("quit");
            // A destroyed Unity object compares equal to null, so !dave turns true once dave is
            // destroyed even though the reference is kept. The lookup by name must fail as well.
            Assert.True(Play.Until(() => !dave && !Play.Player("dave")), "dave destroyed when he leaves" + play);
        }
    }

    [Fact]
    public void WalkingMovesThePlayerOnTheServerFastAndSlowSetItsSpeedAndAJumpPastTheLimitIsCorrected()
    {
        using (Play play = new Play())
        {
            ShPlayer carl = play.Carl();
            Child other = play.Dave();
            ShPlayer dave = Play.Player("dave");

            // The start is read from carl's view of dave, so the walk is checked across the
            // network.
            float start = dave.GetPosition().z;
            other.Send("key W down");
            Assert.True(Play.Until(() => dave.GetPosition().z > start + 5), "dave walks on carl's screen" + play);
            other.Send("key W up");

            // Carl's own speed, walking back from where dave went: maxSpeed 6, fast 1.25 times, slow half.
            Play.Do("key S down");
            foreach (string mode in new[] { "", "LeftShift", "LeftAlt" })
            {
                // Expected speeds: 6 plain, 6 × 1.25 = 7.5 with LeftShift, and 6 × 0.5 = 3 with
                // LeftAlt.
                float speed = mode == "" ? 6 : mode == "LeftShift" ? 7.5f : 3;
                // Each modifier is held only for its own mode and released after it, so every
                // speed is measured alone.
                if (mode != "")
                    Play.Do("key " + mode + " down");
                // Walking back makes z negative, so velocity.z + speed is near 0 only when the
                // size matches, for example -7.5 + 7.5 = 0.
                Assert.True(Play.Until(() => Mathf.Abs(carl.positionRB.velocity.z + speed) < 0.05f, 3), mode + " speed " + carl.positionRB.velocity + play);
                if (mode != "")
                    Play.Do("key " + mode + " up");
            }
            Play.Do("key S up");
            Assert.True(Play.Until(() => carl.positionRB.velocity.magnitude < 0.01f), "carl stops" + play);

            // The client's position is taken within 10 m of the server's; farther, the server puts it back.
            Vector3 position = carl.GetPosition();
            carl.SetPosition(position + new Vector3(0, 0, 20));
            // A shift of 20 m is past the limit, so carl must come back to within 0.5 m of where
            // he stood.
            Assert.True(Play.Until(() => Vector3.Distance(carl.GetPosition(), position) < 0.5f), "UpdateHard puts carl back" + play);
        }
    }

    [Fact]
    public void AJumpAndACrouchAreSeenByTheOtherPlayer()
    {
        using (Play play = new Play())
        {
            play.Carl();
            Child other = play.Dave();
            ShPlayer dave = Play.Player("dave");

            other.Send("key Space tap");
            // A height above 0.5 counts as the jump, read from carl's view of dave.
            Assert.True(Play.Until(() => dave.GetPosition().y > 0.5f), "dave's jump" + play);
            other.Send("key LeftControl down");
            Assert.True(Play.Until(() => dave.GetStance() == StanceIndex.Crouch), "dave crouches" + play);
            other.Send("key LeftControl up");
            Assert.True(Play.Until(() => dave.GetStance() == StanceIndex.Stand), "dave stands" + play);
        }
    }

    [Fact]
    public void TheMouseTurnsTheViewWhileTheCursorIsLockedTheFreeCameraMovesAndF12SavesAScreenshot()
    {
        using (Play play = new Play())
        {
            ShPlayer carl = play.Carl();
            Child other = play.Dave();
            ShPlayer dave = Play.Player("dave");
            MainCamera camera = Scene.gameMan.mainCamera;

            // One frame at 2, times the default sensitivity 3: 6 degrees, body and view.
            Play.Do("axis \"Mouse X\" 2");
            Play.Do("axis \"Mouse X\" 0");
            // Both the networked rotation and the transform are checked, so body and view must
            // agree.
            Assert.Equal(6f, carl.GetRotation().eulerAngles.y, 0.01f);
            Assert.Equal(6f, carl.transform.eulerAngles.y, 0.01f);
            // Escape frees the cursor, so the same mouse input must leave the angle at 6. The
            // second Escape locks the cursor again.
            Play.Do("key Escape tap");
            Play.Do("axis \"Mouse X\" 2");
            Play.Do("axis \"Mouse X\" 0");
            Play.Do("key Escape tap");
            Assert.Equal(6f, carl.GetRotation().eulerAngles.y, 0.01f);

            other.Send("axis \"Mouse X\" 1");
            // DeltaAngle maps the yaw into -180..180, so a turn of more than 10 degrees in either
            // direction counts.
            Assert.True(Play.Until(() => Mathf.Abs(Mathf.DeltaAngle(0, dave.GetRotation().eulerAngles.y)) > 10), "dave turns on carl's screen" + play);
            other.Send("axis \"Mouse X\" 0");

            Play.Do("key C tap");
            // C detaches the camera from the player and leaves it with no parent, so the camera's
            // own movement can be tested.
            Assert.False(camera.onPlayer);
            Assert.Null(camera.worldCameraT.parent);
            float height = camera.worldCameraT.position.y;
            Play.Do("key UpArrow down");
            // This wait is not asserted. The check after the key is released decides the outcome.
            Play.Until(() => camera.worldCameraT.position.y > height + 1);
            Play.Do("key UpArrow up");
            Assert.True(camera.worldCameraT.position.y > height + 1, "the camera goes up" + play);
            Play.Do("key C tap");
            Assert.True(camera.onPlayer);
            Assert.Equal(carl.originT, camera.worldCameraT.parent);

            string dataPath = Application.dataPath;
            // dataPath is pointed at the play's folder so the screenshot lands there. The finally
            // block restores it even when the assert fails.
            Application.dataPath = play.data;
            try
            {
                Play.Do("key F12 tap");
                Assert.True(Play.Until(() => File.Exists(Path.Combine(play.data, "Screenshots", "0.png"))), "screenshot" + play);
            }
            finally
            {
                Application.dataPath = dataPath;
            }
        }
    }

    [Fact]
    public void AJoiningClientGetsTheServersTimeOfDayAndTimescale()
    {
        using (Play play = new Play())
        {
            play.Master();
            play.Server();
            // Admins.txt names carl before the client starts, and the admin panel steps below
            // depend on it.
            File.WriteAllText(Path.Combine(play.data, "server", "Admins.txt"), "carl");
            play.Client();
            play.Login();
            // A time past 730, against the check under 725 after leaving, shows the clock has run
            // and not just started.
            Assert.True(Play.Until(() => World.time > 730), "the clock runs" + play);

            // An admin stops time; after a new start of this client it comes back stopped at that time.
            Play.Do("key Tab tap");
            Play.Do("click Admin Panel");
            Play.Do("click Timescale");
            Play.Do("type Timescale 0");
            Play.Do("click Send Timescale");
            Assert.True(Play.Until(() => Time.timeScale == 0), "timescale 0" + play);
            float stopped = World.time;
            Play.Do("key Escape tap");
            Play.Do("click Disconnect");
            // Leaving resets the client to a time under 725 and timescale 1, so the values seen
            // after rejoining must come from the server.
            Assert.True(World.time < 725 && Time.timeScale == 1, "a new start" + play);
            Assert.True(Play.Until(() => File.Exists(Path.Combine(play.data, "server", "PlayerData", "carl.dat"))), "saved on leaving" + play);
            play.Login(false);
            Assert.Equal(0f, Time.timeScale);
            // The time is compared within 2 rather than exactly.
            Assert.Equal(stopped, World.time, 2f);
        }
    }
}
