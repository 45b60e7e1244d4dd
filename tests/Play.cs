using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs the game as a player would: child processes (the master/web stand-in, servers) started like the
/// README says, each on its own ports and data folder, and this process as the client, driven through the
/// console commands and stepped frame by frame.
/// </summary>
sealed partial class Play : IDisposable
{
    static readonly System.Random random = new System.Random();
    readonly List<Child> children = new List<Child>();
    public readonly int port = random.Next(10000, 32000) / 4 * 4;
    public readonly string data = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid());
    public readonly StringBuilder output = new StringBuilder();

    public Play()
    {
        Environment.SetEnvironmentVariable("GAME_SERVER_PORT", port.ToString());
        Environment.SetEnvironmentVariable("GAME_MASTER_PORT", (port + 1).ToString());
        Environment.SetEnvironmentVariable("GAME_WEB_PORT", (port + 2).ToString());
        Scene.serverPort = port;
        Scene.masterPort = port + 1;
        Scene.webPort = port + 2;
    }

    public Child Start(string program, string arguments, string folder)
    {
        ProcessStartInfo info = new ProcessStartInfo(Path.Combine(AppContext.BaseDirectory, program), arguments)
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true
        };
        info.Environment["UNITY_PERSISTENT_DATA_PATH"] = Path.Combine(data, folder);
        Child child = new Child { process = Process.Start(info) };
        child.process.OutputDataReceived += (s, e) => child.Print(e.Data, output);
        child.process.ErrorDataReceived += (s, e) => child.Print(e.Data, output);
        child.process.BeginOutputReadLine();
        child.process.BeginErrorReadLine();
        children.Add(child);
        return child;
    }

    public void Master()
    {
        Start("MasterServer", (port + 1) + " " + (port + 2) + " \"Hello from the news\" 1.0", "master").Printed("Master server on port");
    }

    static byte[] Fetch(string url)
    {
        using (WWW www = new WWW(url))
        {
            while (!www.isDone)
                Thread.Sleep(10);
            return www.bytes;
        }
    }

    /// <summary>A dedicated server; with the master running, it returns once the server is listed.</summary>
    public Child Server(bool listed = true)
    {
        Child server = Start("Host", "-batchmode", "server");
        if (listed)
            Until(() => Fetch(Scene.WebURL("servers")).Length > 0, 30);
        return server;
    }

    /// <summary>Another client, a child process driven through its console.</summary>
    public Child OtherClient(string folder)
    {
        return Start("Host", "", folder);
    }

    public void Client(string folder = "client")
    {
        Application.persistentDataPath = Path.Combine(data, folder);
        Engine.Load(Scene.Build);
    }

    /// <summary>Steps frames in real time until the condition holds; false after the timeout.</summary>
    public static bool Until(Func<bool> condition, float seconds = 15)
    {
        Stopwatch clock = Stopwatch.StartNew();
        do
        {
            Engine.Step();
            if (condition())
                return true;
            Thread.Sleep(5);
        }
        while (clock.Elapsed.TotalSeconds < seconds);
        return false;
    }

    public static void Do(string command)
    {
        ConsoleDevice.Execute(command);
        Engine.Step();
    }

    /// <summary>Whether a Text on screen holds this.</summary>
    public static bool Shows(string text)
    {
        return UnityEngine.Object.FindObjectsOfType<Text>().Any(t => t.isActiveAndEnabled && t.text != null && t.text.Contains(text));
    }

    /// <summary>What the children printed and what the client shows, for a failing check.</summary>
    public override string ToString()
    {
        StringWriter screen = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(screen);
        ConsoleDevice.Execute("show");
        Console.SetOut(console);
        // Where carl's client sees each player and bot, and how they stand, and each car, and who drives it.
        string players = Scene.gameMan && Scene.gameMan.clNetMan ? string.Concat(Scene.gameMan.clNetMan.entities.OfType<ShMovable>().Where(m => m.isActiveAndEnabled).Select(m => m.name + " "
            + (m is ShPlayer p ? p.username + " " + p.GetPosition() + " " + p.GetStance() : m.GetPosition() + " " + (m is ShVehicle v && v.GetDriver() ? v.GetDriver().username : "-")) + "\n")) : "";
        lock (output)
            return "\n--- screen:\n" + screen + "--- players:\n" + players + "--- children:\n" + output;
    }

    public void Dispose()
    {
        // The keys a failed test left down would stay down in the next test, in this same process.
        foreach (string key in new[] { "W", "A", "S", "D" })
            Do("key " + key + " up");
        foreach (Child child in children)
        {
            if (!child.process.HasExited)
                child.process.Kill(true);
            child.process.WaitForExit();
        }
    }
}

/// <summary>A child process: its console input, and what it printed.</summary>
sealed class Child
{
    public Process process;
    readonly StringBuilder printed = new StringBuilder();

    public void Print(string line, StringBuilder all)
    {
        lock (printed)
            printed.AppendLine(line);
        lock (all)
            all.AppendLine(line);
    }

    public void Send(string command)
    {
        process.StandardInput.WriteLine(command);
    }

    /// <summary>Whether it printed this since the last call that found something, stepping this client meanwhile.</summary>
    public bool Printed(string text, float seconds = 15)
    {
        return Play.Until(() => Has(text), seconds);
    }

    bool Has(string text)
    {
        lock (printed)
        {
            int at = printed.ToString().IndexOf(text, StringComparison.Ordinal);
            if (at >= 0)
                printed.Remove(0, at + text.Length);
            return at >= 0;
        }
    }

    /// <summary>Whether its screen (the console's show) comes to hold this.</summary>
    public bool Shows(string text, float seconds = 15)
    {
        float next = 0;
        return Play.Until(() =>
        {
            if (Time.realtimeSinceStartup >= next)
            {
                next = Time.realtimeSinceStartup + 0.5f;
                Send("show");
            }
            return Has(text);
        }, seconds);
    }
}
