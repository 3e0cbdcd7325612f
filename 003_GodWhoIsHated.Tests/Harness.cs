using System;
using System.Collections.Concurrent;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Threading;
using Auxiliary;
using GodWhoIsHated;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GodWhoIsHated.Tests
{
    /// <summary>
    /// The game with its protected frame steps opened to the tests.
    /// </summary>
    public class TestGame : GodWhoIsHatedGame
    {
        public void DrawFrame(float seconds) => Draw(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(seconds)));
        public void UpdateFrame() => Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1 / 60.0)));
        public void Restart() => LoadContent();
    }

    /// <summary>
    /// One game for the whole run, made and driven on one thread of its own; saves go to a
    /// fresh folder. A frame feeds Root the keyboard and mouse state, runs the current phase as
    /// Root.Update does, then draws as the game does.
    /// </summary>
    public abstract class GameTest
    {
        public static readonly string SaveRoot = Directory.CreateTempSubdirectory("god").FullName;
        static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        protected static TestGame Game;
        static Exception startError;

        static GameTest()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateDirectory(Path.Combine(SaveRoot, "config")).FullName);
            // The thread must not touch this class's statics while this constructor runs.
            var ready = new ManualResetEventSlim();
            var queue = work;
            TestGame game = null;
            Exception error = null;
            new Thread(() =>
            {
                try { game = new TestGame(); game.RunOneFrame(); }
                catch (Exception e) { error = e; }
                ready.Set();
                foreach (var action in queue.GetConsumingEnumerable()) action();
            }) { IsBackground = true }.Start();
            ready.Wait();
            Game = game;
            startError = error;
        }

        protected static void Run(Action test)
        {
            if (startError != null) ExceptionDispatchInfo.Capture(startError).Throw();
            Exception error = null;
            var done = new ManualResetEventSlim();
            work.Add(() => { try { test(); } catch (Exception e) { error = e; } done.Set(); });
            done.Wait();
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
        }

        protected static void Frame(Keys[] keys = null, int x = 0, int y = 0, bool press = false, float seconds = 0.1f)
        {
            Root.Keyboard_OldState = Root.Keyboard_NewState;
            Root.Keyboard_NewState = new KeyboardState(keys ?? new Keys[0]);
            Root.Mouse_OldState = Root.Mouse_NewState;
            Root.Mouse_NewState = new MouseState(x, y, 0, press ? ButtonState.Pressed : ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);
            GamePhase phase = Root.CurrentPhase;
            if (!phase.Initialized)
                phase.Initialize(Game);
            phase.Update(Game, seconds);
            Game.DrawFrame(seconds);
        }

        /// <summary>A key pressed for one frame and released.</summary>
        protected static void Press(params Keys[] keys)
        {
            Frame(keys);
            Frame();
        }

        /// <summary>Moves the mouse over (x, y), clicks, and lets the doors close and open.</summary>
        protected static void Click(int x, int y)
        {
            Frame(x: x, y: y);
            Frame(x: x, y: y, press: true);
            Frame(x: x, y: y);
            Settle();
        }

        /// <summary>Runs frames until no door transition is under way.</summary>
        protected static void Settle()
        {
            for (int i = 0; i < 50 && ((GodGamePhase)Root.CurrentPhase).DoorsActive; i++)
            {
                ((GodGamePhase)Root.CurrentPhase).WaitingEndsOn = DateTime.MinValue;
                Frame();
            }
        }

        protected static Agent Truck(InGamePhase m, float x, float speed)
        {
            Agent truck = new Agent(AgentType.Truck, new Vector2(x, Root.ScreenHeight - 200 - m.TRUCKHEIGHT), m.TRUCKWIDTH, m.TRUCKHEIGHT, new Vector2(speed, 0));
            m.Level.Agents.Add(truck);
            return truck;
        }

        /// <summary>Ends the countdown, plays the tower's fall and goes through the doors.</summary>
        protected static void Win(InGamePhase m)
        {
            m.Level.SecondsRemaining = 0;
            for (int i = 0; i < 20 && m.TowerDestroyMode < 8; i++)
            {
                m.NextTickWhen = DateTime.MinValue;
                Frame();
            }
            m.EndGameWhen = DateTime.MinValue;
            Frame();
            Settle();
        }

        /// <summary>A new player on the main menu, as after a start.</summary>
        protected static void MainMenu()
        {
            Game.Player = new PlayerObject();
            Root.CurrentPhase = new MenuGamePhase();
            Frame();
        }

        /// <summary>Goes from the main menu to the mission of the given level with the powers bought.</summary>
        protected static InGamePhase Mission(int level)
        {
            MainMenu();
            Click(800, 455);
            Game.Player.MaximumLevelAccessible = level;
            Click(200, 265 + 60 * level);
            Click(510, 722);
            Game.Player.Gold = 100000;
            foreach (int row in new[] { 0, 1, 2, 3, 4 })
                Click(120, 240 + 80 * row);
            Click(510, 722);
            return (InGamePhase)Root.CurrentPhase;
        }
    }
}
