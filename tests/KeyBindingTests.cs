/*
 * Remaps the jump key on an inactive GameMan, then checks both sides of the binding: a fresh
 * KeyInput reads the saved key back, and a tap on J makes GetKeyDown(Jump) true for exactly one
 * step.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class KeyBindingTests
{
    [Fact]
    public void ARemappedKeyIsSavedAndDrivesTheGameKey()
    {
        // A new folder for each run, so a key saved by an earlier run cannot pass the GetPrefKey
        // check.
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid());
        GameMan gameMan = null;
        Engine.Load(() =>
        {
            GameObject holder = new GameObject("GameMan");
            holder.SetActive(false);
            gameMan = holder.AddComponent<GameMan>();
        });

        gameMan.keyInput[(int)Key.Jump].SetKey(KeyCode.J);
        KeyCode saved;
        Assert.True(new KeyInput(Key.Jump, "Jump", false, true).GetPrefKey(out saved));
        Assert.Equal(KeyCode.J, saved);

        ConsoleDevice.Execute("key J tap");
        Engine.Step(0.02f);
        Assert.True(gameMan.GetKeyDown(Key.Jump));
        Assert.False(gameMan.GetKeyDown(Key.Forward));
        Engine.Step(0.02f);
        Assert.False(gameMan.GetKeyDown(Key.Jump));
    }
}
