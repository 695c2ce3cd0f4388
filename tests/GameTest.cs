/*
 * Sets up each test by capturing console output into Out, clearing the remote, resetting the
 * engine and starting a GameServer on a port the system picks. The game is pointed at that port
 * through environment variables, and the host then starts in simulated time. Helpers run command
 * lines, step frames until a condition holds, and read Text or Image sprites by object path.
 * Dispose stops the server and gives back the console. Tests share static state (Console.Out,
 * environment variables, Main.instance), so parallel runs are turned off.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The host's scenes and commands with the game server stand-in on a free port of 127.0.0.1.
public abstract class GameTest : IDisposable
{
    /// <summary>
    /// Port 0 lets the system choose; Server.Port is read only after Start.
    /// </summary>
    protected GameServer Server = new GameServer(0);
    protected StringWriter Out = new StringWriter();
    TextWriter _Console = Console.Out;

    protected GameTest()
    {
        Console.SetOut(Out);
        TCP.ClearRemote();
        EngineHost.Reset();
        Server.Start();
        Environment.SetEnvironmentVariable("GAME_SERVER_HOST", "127.0.0.1");
        Environment.SetEnvironmentVariable("GAME_SERVER_PORT", Server.Port.ToString());
        // With RealTime off, time advances only through Wait, Frame and the commands, so each run
        // is repeatable.
        GameHost.RealTime = false;
        GameHost.Start();
        GameHost.Wait(0.1f);
    }

    public void Dispose()
    {
        TCP.ClearRemote();
        Server.Stop();
        Console.SetOut(_Console);
    }

    protected static void Run(params string[] lines)
    {
        foreach (string line in lines) {
            GameHost.Execute(line);
        }
    }

    protected static bool Until(Func<bool> done, float seconds = 30)
    {
        // Each pass advances EngineHost.FrameTime of simulated time, so the default 30 s allows
        // about 30 / FrameTime frames; the check after the loop counts a condition met on the last
        // frame.
        for (float t = 0; t < seconds; t += EngineHost.FrameTime) {
            if (done()) {
                return true;
            }
            GameHost.Frame();
        }
        return done();
    }

    protected static string Scene { get { return SceneManager.GetActiveScene().name; } }

    protected static string Text(string path)
    {
        GameObject go = GameObject.Find(path);
        // Null when no object has that path; an object without a Text component throws.
        return go == null ? null : go.GetComponent<Text>().text;
    }

    protected static string Sprite(string path)
    {
        // Unlike Text, this throws when the object or its Image is not found.
        return GameObject.Find(path).GetComponent<Image>().sprite.name;
    }

    // Every battle spell at the top level, so that each cast succeeds.
    protected static void MasterBattleSpells(User user)
    {
        foreach (int spell in user.move_control) {
            // Raises the learn entry of each move_control spell on the current wand to level 10.
            user.GetLearn(user.cur_wand, spell).lv = 10;
        }
    }

    protected static User Login()
    {
        Run("click Login/Cons0/PlayNow");
        // Login is done only when the wand scene has its Control object; the wait after it lets
        // that scene settle before the user is read.
        Assert.True(Until(() => Scene == "wand" && GameObject.Find("Control") != null));
        GameHost.Wait(0.1f);
        return Main.instance._User;
    }
}
