// The start: plays the engine's part of starting the game. It builds the scene in code (Scene.Build),
// then runs the frame loop until Application.Quit, with the console as screen, keyboard and mouse.
// The command line is the game's: -batchmode makes the dedicated server, -batchmode -singleplayer the
// singleplayer server (UI.Start decides). The setting UNITY_PERSISTENT_DATA_PATH names the data folder.
using System;
using UnityEngine;

static class Program
{
    static void Main()
    {
        // The singleplayer server is a child of the client and shares its console: only the client reads it.
        if (!Environment.CommandLine.Contains(Scene.singleplayerArgument))
            ConsoleDevice.ReadStandardInput();
        Engine.Run(Scene.Build);
    }
}
