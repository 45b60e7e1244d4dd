/*
 * Drives the title, settings, controls, server list, singleplayer and pause menus through Play's
 * text commands and checks the results on the live Unity objects. Most tests start a master and
 * server when they need one, then the client with Title; Register logs carl in through Multiplayer
 * and Localhost. Players reads the master's server list to get the server's own view of joins,
 * quits and disconnects. Restarts are checked by launching a second client in the same data folder
 * and reading its screen.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class MenuTests
{
    /// <summary>
    /// Null when no menu is open; as a Unity object it then tests false, which the pause test
    /// relies on.
    /// </summary>
    static Menu Current()
    {
        return Scene.gameMan.UI.currentMenu;
    }

    /// <summary>The player count the master lists for the one server.</summary>
    static int Players()
    {
        // Blocks the test thread, sleeping 10 ms between checks, until the request ends. An empty
        // body gives -1, so a condition such as Players() == 0 stays false instead of throwing.
        // Otherwise the two leading strings are skipped and the next byte is the count.
        using (WWW www = new WWW(Scene.WebURL("servers")))
        {
            while (!www.isDone)
                Thread.Sleep(10);
            if (www.bytes.Length == 0)
                return -1;
            BinaryReader reader = new BinaryReader(new MemoryStream(www.bytes));
            reader.ReadString();
            reader.ReadString();
            return reader.ReadByte();
        }
    }

    static void Title(Play play)
    {
        play.Client();
        Assert.True(Play.Until(() => Current() is MainMenu), "main menu" + play);
    }

    static void Register()
    {
        // Creates the account carl with password secret, which also puts carl in game; callers
        // then wait for the server to count him.
        Play.Do("click Multiplayer");
        Play.Do("click Localhost");
        Play.Do("click Register");
        Play.Do("type Username carl");
        Play.Do("type Password secret");
        Play.Do("click Confirm");
    }

    [Fact]
    public void SettingsAreSavedOnConfirmShownAfterARestartAndANonNumberIsRefused()
    {
        using (Play play = new Play())
        {
            Title(play);
            Play.Do("click Settings");
            Play.Do("type Sensitivity 5");
            Play.Do("type Volume 0.8");
            Play.Do("click Fog");
            Play.Do("click Bloom");
            Play.Do("click 800 | 600 | Windowed");
            Play.Do("click Set");
            // The single non-interactable resolution button is the current one; its label showing
            // 800 proves the list was rebuilt after Set, not only that the screen changed.
            Assert.True(Play.Until(() => Screen.width == 800 && Object.FindObjectsOfType<ClResolutionButton>()
                .Single(b => !b.button.interactable).widthLabel.text == "800"), "resolution set, list refilled" + play);
            Play.Do("click Confirm");
            Assert.IsType<MainMenu>(Current());
            Play.Do("click Settings");
            // Text that does not parse as a number is refused, so sensitivity and volume keep the
            // 5 and 0.8 confirmed just before.
            Play.Do("type Sensitivity fast");
            Play.Do("type Volume loud");
            Play.Do("click Confirm");
            Assert.Equal(5f, Scene.gameMan.sensitivity);
            Assert.Equal(0.8f, AudioListener.volume);

            // A restart: the client again, in the same data folder.
            Child restarted = play.OtherClient("client");
            // The second client reads the settings saved on Confirm from the shared data folder;
            // Singleplayer on its screen means it reached the title.
            Assert.True(restarted.Shows("Singleplayer"), "main menu" + play);
            restarted.Send("click Settings");
            Assert.True(restarted.Shows("Sensitivity: \"5\"") && restarted.Shows("Volume: \"0.8\"") && restarted.Shows("Fog: off")
                && restarted.Shows("Bloom: on"), "saved values shown" + play);
        }
    }

    [Fact]
    public void ControlsAreRemappedButNeverToMouse0RestoredAndKeptAcrossARestart()
    {
        using (Play play = new Play())
        {
            Title(play);
            Play.Do("click Controls");
            // True when any control row pairs this function label with this key label, written as
            // a KeyCode name such as Space or J.
            Func<string, string, bool> shown = (function, key) => Object.FindObjectsOfType<ClControlButton>()
                .Any(b => b.functionLabel.text == function && b.keyLabel.text == key);
            Assert.Equal(Scene.gameMan.keyInput.Length, Object.FindObjectsOfType<ClControlButton>().Length);
            Assert.All(Scene.gameMan.keyInput, k => Assert.True(shown(k.functionName, k.key.ToString())));

            Play.Do("click Jump");
            Play.Do("click Remap");
            // Mouse0 must not be accepted as the new key: the panel stays open until J, and only
            // then closes with Jump bound to J.
            Play.Do("key Mouse0 tap");
            Play.Do("key J tap");
            Assert.True(Play.Until(() => shown("Jump", "J") && !Object.FindObjectsOfType<RemapPanel>().Any()), "J bound, not Mouse0" + play);
            // Reload is rebound to K before Set Default on Jump, proving that resetting one row
            // leaves the other rows as they are.
            Play.Do("click Reload");
            Play.Do("click Remap");
            Play.Do("key K tap");
            Play.Do("click Jump");
            Play.Do("click Set Default");
            Assert.True(Play.Until(() => shown("Jump", "Space") && shown("Reload", "K")), "one row back to its default" + play);
            Play.Do("click Defaults");
            Assert.True(Play.Until(() => shown("Reload", "R")), "all back to the defaults" + play);

            Play.Do("click Jump");
            Play.Do("click Remap");
            Play.Do("key J tap");
            // Confirm saves the bindings; the restarted client must show Jump on J, while the
            // untouched Reload stays on R.
            Play.Do("click Confirm");
            Child restarted = play.OtherClient("client");
            Assert.True(restarted.Shows("Singleplayer"), "main menu" + play);
            restarted.Send("click Controls");
            Assert.True(restarted.Shows("Jump | J") && restarted.Shows("Reload | R"), "kept across a restart" + play);
        }
    }

    [Fact]
    public void CreditsGoesBackToTheMainMenuAndQuitEndsTheProgramClosingItsConnection()
    {
        using (Play play = new Play())
        {
            play.Master();
            play.Server();
            Title(play);
            Play.Do("click Credits");
            Assert.Equal(typeof(SubMenu), Current().GetType());
            Play.Do("click Back");
            Assert.IsType<MainMenu>(Current());
            Play.Do("click Quit");
            Assert.True(Engine.hasQuit);

            // In game, the quit's OnApplicationQuit shuts the transport: the server sees the player leave.
            Title(play);
            // Title starts the client again after the first quit, and registering puts carl in
            // game, so this time the quit has a connection to close.
            Register();
            Assert.True(Play.Until(() => Players() == 1), "in game" + play);
            Play.Do("quit");
            Assert.True(Engine.hasQuit);
            Assert.True(Play.Until(() => Players() == 0), "the server removed the player" + play);
        }
    }

    [Fact]
    public void TheServerListShowsEachServerRefreshesAndAnUnreachableServerReturnsToTheTitle()
    {
        using (Play play = new Play())
        {
            play.Master();
            Child server = play.Server();
            Title(play);
            Play.Do("click Multiplayer");
            // Each row becomes name, players, max and whether the ping is under 500; with one
            // server running that is Server, 0, 32 and True, so exactly Server032True.
            Func<bool> listed = () => Object.FindObjectsOfType<ClServerButton>().Select(b => b.serverNameLabel.text + b.playersLabel.text
                + b.maxLabel.text + (int.Parse(b.pingLabel.text) < 500)).SequenceEqual(new[] { "Server032True" });
            Assert.True(Play.Until(listed), "name, players, max and ping" + play);
            Play.Do("click Refresh");
            Assert.Empty(Object.FindObjectsOfType<ClServerButton>());
            Assert.True(Play.Until(listed), "listed again" + play);

            // The server is gone but its row stays; joining it must fail and lead back to the
            // title.
            server.process.Kill();
            server.process.WaitForExit();
            Play.Do("click Server");
            Play.Do("click Join");
            Assert.True(Play.Until(() => Current() is MainMenu), "back at the title" + play);
        }
    }

    [Fact]
    public void TheServerListIsSortedByPing()
    {
        using (Play play = new Play())
        {
            Title(play);
            Play.Do("click Multiplayer");
            Transform content = Current().transform.Find("Content");
            foreach (int ping in new[] { 300, 20, 100, 500 })
            {
                ClServerButton row = Object.Instantiate(Scene.prefabs.Find("ClServerButton").gameObject, content, false).GetComponent<ClServerButton>();
                row.Initialize(new ServerInfo(Scene.gameMan, content, "S", "::ffff:127.0.0.1", 0, 32) { ping = ping });
            }
            // Child order under Content is the shown order, so rows added as 300, 20, 100, 500
            // must read 20, 100, 300, 500.
            Assert.Equal(new[] { "20", "100", "300", "500" }, content.Cast<Transform>().Select(t => t.GetComponent<ClServerButton>().pingLabel.text));
        }
    }

    [Fact]
    public void SingleplayerStartsAnUnlistedServerAndConnectsToItAfterThreeSeconds()
    {
        using (Play play = new Play())
        {
            play.Master();
            Title(play);
            // The singleplayer server gets its own data folder under the test's; finally clears
            // the variable so later processes do not inherit it.
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(play.data, "singleplayer"));
            Stopwatch clock = Stopwatch.StartNew();
            Play.Do("click Singleplayer");
            try
            {
                Assert.True(Play.Until(() => Current() is LoginMenu, 20), "login menu" + play);
                // The connection is made no sooner than three seconds after the click.
                Assert.InRange(clock.Elapsed.TotalSeconds, 3, 20);
                Assert.DoesNotContain("Server listed", play.output.ToString());
            }
            finally
            {
                // The started server is this process's only Host child; others' processes may end meanwhile.
                foreach (Process server in Process.GetProcessesByName("Host"))
                    try
                    {
                        // The fourth field of /proc/<pid>/stat is the parent process id, so only
                        // Host processes started by this test process are killed. IOException
                        // covers one that ended between the listing and the read.
                        if (File.ReadAllText("/proc/" + server.Id + "/stat").Split(' ')[3] == Environment.ProcessId.ToString())
                            server.Kill();
                    }
                    catch (IOException)
                    {
                    }
                Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", null);
            }
        }
    }

    [Fact]
    public void PauseOpensWithEscapeAndSuicidesDisconnectsOrOpensSettingsAndControls()
    {
        using (Play play = new Play())
        {
            play.Master();
            play.Server();
            Title(play);
            Register();
            Assert.True(Play.Until(() => Play.Shows("Welcome to Server") && Players() == 1), "in game" + play);
            Play.Do("click Close");

            Play.Do("key Escape tap");
            Assert.IsType<PauseMenu>(Current());
            Play.Do("key Escape tap");
            Assert.False(Current());
            Play.Do("key Escape tap");
            Play.Do("click Settings");
            Assert.IsType<SettingsMenu>(Current());
            // Back from Settings or Controls closes the menu entirely instead of returning to
            // pause, hence an Escape before each later click.
            Play.Do("click Back");
            Play.Do("key Escape tap");
            Play.Do("click Controls");
            Assert.IsType<ControlsMenu>(Current());
            Play.Do("click Back");
            Assert.False(Current());

            Play.Do("key Escape tap");
            Play.Do("click Suicide");
            // The local player dies only once the server's health update arrives, so this waits on
            // the client's player state.
            Assert.True(Play.Until(() => Scene.gameMan.clNetMan.myPlayer.IsDead()), "the server's UpdateHealth" + play);
            Play.Do("key Escape tap");
            Play.Do("click Disconnect");
            Assert.True(Play.Until(() => Current() is MainMenu && Players() == 0), "title, player removed" + play);
        }
    }
}
