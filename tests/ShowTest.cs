using System;
using System.IO;
using System.Reflection;
using Dorberen;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

// The engine stand-in is static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Combo.Tests
{
    /// <summary>Each test starts the example's program afresh on its menu scene.</summary>
    public abstract class ShowTest
    {
        protected ShowTest()
        {
            Player.Start();
        }

        protected static MicrogameSequencer sequencer { get { return Object.FindObjectOfType<MicrogameSequencer>(); } }

        protected static void Run(float seconds) { Host.Run(seconds, Player.FrameStep); }

        /// <summary>Plays lines as the player types them, each followed by its game time.</summary>
        protected static void Do(params string[] lines)
        {
            foreach (string line in lines) Run(Player.Do(line));
        }

        protected static void RunUntil(Func<bool> condition)
        {
            for (float t = 0f; !condition(); t += Player.FrameStep)
            {
                Assert.True(t < 60f, "timed out");
                Host.Step(Player.FrameStep);
            }
        }

        /// <summary>Runs until the next microgame's scene is loaded and the window is open on it; returns that game.</summary>
        protected static MicrogameData NextGame()
        {
            RunUntil(() => SceneManager.sceneCount == 1);
            RunUntil(() => SceneManager.sceneCount == 2 && !Get<Canvas>(sequencer, "_gameCanvas").enabled);
            return Get<MicrogameStatusUi>(sequencer, "_statusUi").GetActiveTile().lastData;
        }

        protected static void EndGame(bool isWin)
        {
            Object.FindObjectOfType<MicrogameInstance>().EndMicrogame(isWin);
        }

        protected static T Get<T>(object target, string field)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (info != null) return (T)info.GetValue(target);
            }
            throw new MissingFieldException(field);
        }

        /// <summary>What the action writes to standard output; captured holds it as it is written.</summary>
        protected static string Capture(Action action)
        {
            TextWriter console = Console.Out;
            captured = new StringWriter();
            Console.SetOut(captured);
            try { action(); }
            finally { Console.SetOut(console); }
            return captured.ToString();
        }

        protected static StringWriter captured;
    }
}
