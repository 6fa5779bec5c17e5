using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using HuntersAndPrey;
using Server;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HuntersAndPrey.Tests
{
    /// <summary>
    /// The built server (Server.dll beside the tests) started as its own process from a folder
    /// holding its serverconfig.txt, under a pseudo-terminal because it polls Console.KeyAvailable.
    /// Disposing it presses a key, which stops it.
    /// </summary>
    public sealed class ServerProcess : IDisposable
    {
        private readonly Process _process;
        private readonly StringBuilder _output = new StringBuilder();
        private readonly string _folder;

        public ServerProcess(string gamemode, int condition)
        {
            _folder = Directory.CreateTempSubdirectory("server").FullName;
            File.WriteAllText(Path.Combine(_folder, "serverconfig.txt"), $"gamemode={gamemode}\r\ncondition={condition}");
            _process = Terminal.Start("Server.dll", _folder, _output);
            // The server is listening once port 30000 shows among the UDP listeners. (A probe that
            // binds the port itself could take it just as the server binds, and stop the server.)
            Wait.Until(() => IPGlobalProperties.GetIPGlobalProperties().GetActiveUdpListeners().Any(e => e.Port == 30000),
                "the server to listen");
        }

        public string Output
        {
            get { lock (_output) return _output.ToString(); }
        }

        public void Dispose()
        {
            Terminal.Stop(_process);
            Directory.Delete(_folder, true);
        }
    }

    /// <summary>Runs one of the built console programs under script(1), so it has a terminal.</summary>
    public static class Terminal
    {
        public static Process Start(string dll, string folder, StringBuilder output, string arguments = "")
        {
            var path = Path.Combine(AppContext.BaseDirectory, dll);
            var info = new ProcessStartInfo("script", $"-qfc \"dotnet {path} {arguments}\" /dev/null")
            {
                WorkingDirectory = folder,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false
            };
            var process = Process.Start(info);
            process.OutputDataReceived += (_, e) => { lock (output) output.AppendLine(e.Data); };
            process.BeginOutputReadLine();
            return process;
        }

        public static void PressKey(Process process)
        {
            process.StandardInput.Write("q");
            process.StandardInput.Flush();
        }

        public static void Stop(Process process)
        {
            try
            {
                PressKey(process);
                if (!process.WaitForExit(20000))
                {
                    process.Kill(true);
                }
            }
            catch (Exception)
            {
                process.Kill(true);
            }
            process.WaitForExit();
        }
    }

    public static class Wait
    {
        public static void Until(Func<bool> condition, string what, Action between = null)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(30), "timed out waiting for " + what);
                if (between != null) between(); else Thread.Sleep(10);
            }
        }
    }

    /// <summary>
    /// What a Client has received, each segment with the Identifier (the endpoint the server saw)
    /// of the player whose part of the datagram held it.
    /// </summary>
    public sealed class Received
    {
        private readonly Client.Client _client;
        private string _sender;
        public List<(string Sender, Segment Segment)> Segments { get; } = new List<(string, Segment)>();

        public Received(Client.Client client) => _client = client;

        public void Drain()
        {
            while (_client.TryDequeueSegment(out var segment))
            {
                if (segment.DataIdentifier == DataIdentifier.Identifier)
                    _sender = segment.Message;
                else
                    Segments.Add((_sender, segment));
            }
        }

        /// <summary>Waits for a match; where a game runs too, between steps it frames the game.</summary>
        public (string Sender, Segment Segment) WaitFor(Func<(string Sender, Segment Segment), bool> match, string what, GameFixture game = null)
        {
            (string, Segment) found = default;
            Wait.Until(() =>
            {
                Drain();
                found = Segments.FirstOrDefault(match);
                return found.Item2 != null;
            }, what, game == null ? null : game.Frame);
            return found;
        }

        public (string Sender, Segment Segment) WaitFor(DataIdentifier identifier, string sender = null, GameFixture game = null) =>
            WaitFor(s => s.Segment.DataIdentifier == identifier && (sender == null || s.Sender == sender), identifier.ToString(), game);
    }

    /// <summary>A logged-in player driven by the test through the Client class alone.</summary>
    public sealed class RemotePlayer : IDisposable
    {
        public Client.Client Client { get; }
        public Received Received { get; }
        public string Endpoint { get; }

        public RemotePlayer(string name)
        {
            Client = new Client.Client(name);
            Client.Connect("127.0.0.1");
            Received = new Received(Client);
            Endpoint = Received.WaitFor(s => s.Segment.DataIdentifier == DataIdentifier.AcceptLogin &&
                                             s.Segment.GetName() == name, "the login of " + name).Segment.GetEndpoint();
        }

        public void Send(params Segment[] segments) => Client.Send(segments.ToList());

        public void Dispose() => Client.ClientDisconnect();
    }

    public static class Private
    {
        public static T Get<T>(object target, string field) =>
            (T)target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);

        public static void Call(object target, string method, params object[] arguments) =>
            target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, arguments);
    }

    /// <summary>
    /// One Game1 for the whole run, made and stepped on a thread of its own (its GL context lives
    /// there), under the display and sound stand-ins that tests/run.sh starts. The working folder is
    /// the game's own, so GameState reads the shipped config.txt.
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        private readonly BlockingCollection<Action> _work = new BlockingCollection<Action>();
        public Game1 Game { get; private set; }

        public GameFixture()
        {
            var folder = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(folder.FullName, "HuntersAndPrey.slnx"))) folder = folder.Parent;
            Environment.CurrentDirectory = Path.Combine(folder.FullName, "003_HuntersAndPrey");
            new Thread(() =>
            {
                foreach (var action in _work.GetConsumingEnumerable()) action();
            }) { IsBackground = true }.Start();
            Run(() =>
            {
                Game = new Game1();
                Game.RunOneFrame();
            });
        }

        public T Run<T>(Func<T> function)
        {
            var result = new TaskCompletionSource<T>();
            _work.Add(() =>
            {
                try { result.SetResult(function()); }
                catch (Exception e) { result.SetException(e); }
            });
            return result.Task.GetAwaiter().GetResult();
        }

        public void Run(Action action) => Run(() => { action(); return 0; });

        /// <summary>One Update and Draw of the game, as its loop runs them.</summary>
        public void Frame() => Run(() => Game.RunOneFrame());

        public void FramesUntil(Func<bool> condition, string what) => Wait.Until(() => Run(condition), what, Frame);

        public object CurrentState => Run(() => Private.Get<object>(Game, "_currentState"));

        public void Dispose() => _work.CompleteAdding();
    }

    [CollectionDefinition("game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}

namespace HuntersAndPrey.Tests
{
    /// <summary>
    /// Holds keys down for the game's next frames through the key list that MonoGame's SDL
    /// platform fills from keyboard events (the frames the tests step read no events).
    /// </summary>
    public static class Keyboard
    {
        private static List<Microsoft.Xna.Framework.Input.Keys> Keys =>
            (List<Microsoft.Xna.Framework.Input.Keys>)typeof(Microsoft.Xna.Framework.Input.Keyboard)
                .GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

        /// <summary>Down for one frame, up for the next.</summary>
        public static void Press(GameFixture game, Microsoft.Xna.Framework.Input.Keys key)
        {
            game.Run(() => Keys.Add(key));
            game.Frame();
            game.Run(() => Keys.Remove(key));
            game.Frame();
        }
    }
}
