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
sealed class Play : IDisposable
{
    static readonly System.Random random = new System.Random();
    readonly List<Process> children = new List<Process>();
    public readonly int port = random.Next(20000, 60000) / 4 * 4;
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

    public Process Start(string program, string arguments, string folder)
    {
        ProcessStartInfo info = new ProcessStartInfo(Path.Combine(AppContext.BaseDirectory, program), arguments)
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true
        };
        info.Environment["UNITY_PERSISTENT_DATA_PATH"] = Path.Combine(data, folder);
        Process process = Process.Start(info);
        process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
        process.ErrorDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
        children.Add(process);
        return process;
    }

    public void Master()
    {
        Start("MasterServer", (port + 1) + " " + (port + 2) + " \"Hello from the news\" 1.0", "master");
        Until(() => Fetch(Scene.WebURL("version")).Length > 0);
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
    public void Server(bool listed = true)
    {
        Start("Host", "-batchmode", "server");
        if (listed)
            Until(() => Fetch(Scene.WebURL("servers")).Length > 0, 30);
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
        while (clock.Elapsed.TotalSeconds < seconds)
        {
            Engine.Step();
            if (condition())
                return true;
            Thread.Sleep(5);
        }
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
        lock (output)
            return "\n--- screen:\n" + screen + "--- children:\n" + output;
    }

    public void Dispose()
    {
        foreach (Process child in children)
        {
            if (!child.HasExited)
                child.Kill(true);
            child.WaitForExit();
        }
    }
}
