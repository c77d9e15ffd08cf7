/*
 * Runs every game test on one dedicated thread that owns the single TestGame instance. GameFact
 * tests are turned into GameTestCase objects whose whole run is queued to GameThread, and
 * assembly-wide parallelization is off. TestGame is built lazily on first use, after save data is
 * pointed at a fresh temporary folder and a python score server is started and reached through
 * http_proxy. Tests then step it frame by frame at a fixed 1/60 s. Keys go into MonoGame's private
 * keyboard list, and text goes through GameWindow's private OnTextInput. All this state is static
 * and shared, so each test begins with Reset.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using TestChamber.GameStateManagement;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TestChamber.Tests
{
    /// <summary>
    /// A test that runs on the one thread that owns the game and its GL context, whichever
    /// thread the runner picks for it.
    /// </summary>
    [XunitTestCaseDiscoverer("TestChamber.Tests.GameFactDiscoverer", "TestChamber.Tests")]
    public class GameFactAttribute : FactAttribute { }

    public class GameFactDiscoverer : FactDiscoverer
    {
        public GameFactDiscoverer(IMessageSink sink) : base(sink) { }

        protected override IXunitTestCase CreateTestCase(ITestFrameworkDiscoveryOptions options, ITestMethod method, IAttributeInfo attribute) =>
            new GameTestCase(DiagnosticMessageSink, options.MethodDisplayOrDefault(), options.MethodDisplayOptionsOrDefault(), method);
    }

    public class GameTestCase : XunitTestCase
    {
        /// <summary>
        /// xUnit needs a parameterless constructor to deserialize test cases; the error flag keeps
        /// other code from calling it.
        /// </summary>
        [Obsolete("Called by the de-serializer", true)]
        public GameTestCase() { }

        public GameTestCase(IMessageSink sink, TestMethodDisplay display, TestMethodDisplayOptions options, ITestMethod method)
            : base(sink, display, options, method) { }

        /// <summary>
        /// The whole base run, with the test body and its setup and disposal, is one work item on
        /// the game thread. It blocks that thread until done, so tests never overlap.
        /// </summary>
        public override Task<RunSummary> RunAsync(IMessageSink sink, IMessageBus bus, object[] arguments, ExceptionAggregator aggregator, CancellationTokenSource cancellation) =>
            GameThread.Run(() => base.RunAsync(sink, bus, arguments, aggregator, cancellation));
    }

    /// <summary>The thread that owns the game: the work handed to it runs there, one piece after another.</summary>
    static class GameThread
    {
        /// <summary>
        /// Work runs in the order it was added. The consuming thread is a background thread, so it
        /// never keeps the process alive.
        /// </summary>
        static readonly System.Collections.Concurrent.BlockingCollection<Action> queue = new();

        static GameThread()
        {
            new Thread(() =>
            {
                foreach (Action work in queue.GetConsumingEnumerable())
                    work();
            }) { IsBackground = true, Name = "game" }.Start();
        }

        public static Task<T> Run<T>(Func<Task<T>> work)
        {
            var done = new TaskCompletionSource<T>();
            queue.Add(() =>
            {
                // A failure is handed to the returned task instead of escaping. That would end the
                // thread and stall every later test.
                try { done.SetResult(work().GetAwaiter().GetResult()); }
                catch (Exception e) { done.SetException(e); }
            });
            return done.Task;
        }
    }

    /// <summary>
    /// The real game, started once for all tests, stepped frame by frame with a fixed 1/60 s.
    /// Keys are pressed through MonoGame's own keyboard list; save data goes to a temporary
    /// XDG_DATA_HOME and the score server stand-in runs on 127.0.0.1, reached through http_proxy.
    /// </summary>
    public class TestGame : TestChamberGame
    {
        static TestGame instance;
        /// <summary>
        /// MonoGame's Keyboard reads its state from this private static list, so adding a key makes
        /// it read as pressed.
        /// </summary>
        static List<Keys> keys => (List<Keys>)typeof(Keyboard)
            .GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        public static string SaveRoot;
        TimeSpan total;

        public static TestGame Instance
        {
            get
            {
                // The game and its GL context belong to the game thread, so any other caller fails
                // here.
                Assert.Equal("game", Thread.CurrentThread.Name);
                if (instance == null)
                {
                    Directory.SetCurrentDirectory(AppContext.BaseDirectory);
                    // A new folder for each run keeps saves from earlier runs out. SaveRoot ends
                    // in "TestChamber", the folder name SharedSaveDevice passes to its base.
                    string data = Path.Combine(Path.GetTempPath(), "tc-tests-" + Guid.NewGuid().ToString("N"));
                    Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
                    SaveRoot = Path.Combine(data, "TestChamber");
                    StartScoreServer();
                    instance = new TestGame();
                    // Runs one frame so the game is initialized and has content before any test
                    // steps it.
                    instance.RunOneFrame();
                }
                return instance;
            }
        }

        static void StartScoreServer()
        {
            // Port 0 lets the OS pick a free port. The listener is stopped so the server can bind
            // that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            string script = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../stubs/score_server.py"));
            Process server = Process.Start(new ProcessStartInfo("python3", script + " " + port) { UseShellExecute = false });
            AppDomain.CurrentDomain.ProcessExit += (s, e) => server.Kill();
            // Polls up to 100 times, 50 ms apart, about 5 s, until the server accepts a
            // connection.
            for (int i = 0; i < 100; i++)
            {
                try { new TcpClient("127.0.0.1", port).Close(); break; }
                catch (SocketException) { System.Threading.Thread.Sleep(50); }
            }
            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);
        }

        public static ScreenManager Screens => GlobalShare.ScreenManager;

        /// <summary>
        /// The list runs from bottom to top, so the last match is the topmost screen of that type,
        /// or null if none.
        /// </summary>
        public static T Top<T>() where T : GameScreen => Screens.GetScreens().OfType<T>().LastOrDefault();

        public static GameScreen TopScreen => Screens.GetScreens().Last();

        /// <summary>
        /// Removes every screen and adds the given ones, as the program adds them.
        /// </summary>
        public static void Reset(params GameScreen[] screens)
        {
            var game = Instance;
            // Clears held keys and parks the mouse, so input from an earlier test does not reach
            // the new screens.
            keys.Clear();
            Mouse.SetPosition(0, 0);
            foreach (GameScreen s in Screens.GetScreens())
                Screens.RemoveScreen(s);
            foreach (GameScreen s in screens)
                Screens.AddScreen(s, PlayerIndex.One);
            // Two frames let the added screens load and start before the caller asserts.
            game.Frames(2);
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                // A fixed step instead of the real clock makes timing repeatable. total keeps
                // growing across all tests, because the instance is shared.
                var elapsed = TimeSpan.FromSeconds(1 / 60.0);
                total += elapsed;
                var time = new GameTime(total, elapsed);
                Update(time);
                if (BeginDraw())
                {
                    Draw(time);
                    EndDraw();
                }
            }
        }

        /// <summary>
        /// The frame count is truncated: 0.05 s gives 3 frames, 1.3 s gives 78 and 2.5 s gives 150.
        /// </summary>
        public static void Seconds(double seconds) => Instance.Frames((int)(seconds * 60));

        /// <summary>Holds the keys for one frame, then lets them go for one.</summary>
        public static void Press(params Keys[] pressed)
        {
            Hold(pressed);
            Instance.Frames(1);
            // The frame without the key lets the next Press of the same key count as a new press.
            Release(pressed);
            Instance.Frames(1);
        }

        /// <summary>Passes Enter on the Press Start screen, which selects the save device.</summary>
        public static void SelectStorage()
        {
            Reset(new BackgroundScreen(), new ChooseIndexScreen(Instance.Content));
            Seconds(0.3);
            // Enter prompts for the save device. The two frames give its Update, which acts on a
            // pending prompt, a chance to create the folder and mark it selected.
            Press(Keys.Enter);
            Instance.Frames(2);
        }

        /// <summary>Types text as the window hands it on.</summary>
        public static void Type(string text)
        {
            // Calling the window's non-public OnTextInput raises TextInput as real typing would.
            // TextInputEXT passes it on only while text input is started.
            MethodInfo onTextInput = typeof(GameWindow).GetMethod("OnTextInput", BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (char c in text)
                onTextInput.Invoke(Instance.Window, new object[] { new TextInputEventArgs(c, Keys.None) });
        }

        /// <summary>Whether Game.Exit was called since the last look; the request is then dropped.</summary>
        public static bool TakeExitRequest()
        {
            FieldInfo shouldExit = typeof(Game).GetField("_shouldExit", BindingFlags.NonPublic | BindingFlags.Instance);
            bool requested = (bool)shouldExit.GetValue(Instance);
            // Clearing both flags lets the following frames update and draw as if no exit had been
            // asked for.
            shouldExit.SetValue(Instance, false);
            typeof(Game).GetField("_suppressDraw", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Instance, false);
            return requested;
        }

        public static void Hold(params Keys[] pressed) => keys.AddRange(pressed);

        /// <summary>
        /// Removes every copy of each released key, so holding a key twice is undone by one
        /// Release.
        /// </summary>
        public static void Release(params Keys[] released) => keys.RemoveAll(released.Contains);
    }
}
