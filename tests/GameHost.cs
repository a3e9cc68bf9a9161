using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Puzzle_Pandemonium;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// One Game1 for the whole run, on a thread of its own since OpenGL is bound to the thread
    /// that made the window. Tests hand it work with Run.
    /// </summary>
    static class GameHost
    {
        static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        static Game1 game;
        static Exception startError;

        /// <summary>
        /// The screens that the game held after its first frame.
        /// </summary>
        public static string[] StartScreens;

        static Thread thread;

        /// <summary>
        /// Started on the first Run rather than in a static constructor, which would hold the
        /// game thread back from this class's static fields.
        /// </summary>
        static void Start()
        {
            var ready = new ManualResetEventSlim();
            thread = new Thread(() =>
            {
                try
                {
                    game = new Game1();
                    game.RunOneFrame();
                    StartScreens = Manager(game).GetScreens().Select(s => s.GetType().Name).ToArray();
                }
                catch (Exception e)
                {
                    startError = e;
                }
                ready.Set();
                foreach (Action action in work.GetConsumingEnumerable())
                    action();
            });
            thread.IsBackground = true;
            thread.Start();
            ready.Wait();
        }

        public static void Run(Action<Game1> test)
        {
            if (thread == null)
                Start();
            if (startError != null)
                ExceptionDispatchInfo.Capture(startError).Throw();
            Exception error = null;
            var done = new ManualResetEventSlim();
            work.Add(() =>
            {
                try { test(game); }
                catch (Exception e) { error = e; }
                done.Set();
            });
            done.Wait();
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        public static ScreenManager Manager(Game1 game)
        {
            return game.Components.OfType<ScreenManager>().Single();
        }

        /// <summary>
        /// The screens as the game starts them: the background under the main menu.
        /// </summary>
        public static ScreenManager Restart(Game1 game)
        {
            ScreenManager manager = Manager(game);
            foreach (GameScreen screen in manager.GetScreens())
                manager.RemoveScreen(screen);
            manager.AddScreen(new BackgroundScreen(), null);
            manager.AddScreen(new MainMenuScreen(), null);
            Settle(manager);
            return manager;
        }

        /// <summary>
        /// Updates and draws the screens until their transitions have run out.
        /// </summary>
        public static void Settle(ScreenManager manager)
        {
            var time = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(500));
            for (int i = 0; i < 8; i++)
            {
                manager.Update(time);
                manager.Draw(time);
            }
        }

        public static GameScreen Top(ScreenManager manager)
        {
            return manager.GetScreens().Last();
        }

        /// <summary>
        /// Hands the topmost screen one frame of input with these keys newly down, then one
        /// with them up again.
        /// </summary>
        public static void Press(ScreenManager manager, params Keys[] keys)
        {
            var input = new InputState();
            input.CurrentKeyboardStates[0] = new KeyboardState(keys);
            Top(manager).HandleInput(input);
            Top(manager).HandleInput(new InputState());
        }

        public static T Field<T>(object owner, string name)
        {
            return (T)FindField(owner.GetType(), name).GetValue(owner);
        }

        public static void SetField(object owner, string name, object value)
        {
            FindField(owner.GetType(), name).SetValue(owner, value);
        }

        static FieldInfo FindField(Type type, string name)
        {
            for (; type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
                if (field != null)
                    return field;
            }
            throw new MissingFieldException(name);
        }

        public static object Call(object owner, string name, params object[] args)
        {
            return owner.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(owner, args);
        }
    }
}
