/*
 * Runs the real match screen end to end. Each test starts its own server process with a gamemode
 * and a win condition, connects the shared game through its menu, and has a second player join
 * through a Client so that traffic can be checked from both sides. Every call into the game goes
 * through the fixture's single game thread by way of Run, Frame and FramesUntil, and private
 * fields are read by reflection through Private. Lobby must run before Start, ArrowOnPrey or any
 * of the shortcut properties, because they read _match and _prey. Dispose then disconnects the
 * game's static client, then the second player, and stops the server last.
 */
using System;
using System.Collections.Generic;
using System.IO;
using HuntersAndPrey.Core;
using HuntersAndPrey.States;
using HuntersAndPrey.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Server;
using Xunit;

namespace HuntersAndPrey.Tests
{
    /// <summary>
    /// The match screen as the game runs it: connected through the shipped config.txt to the built
    /// server, with a second player driven through the Client class (jobs 11 to 19).
    /// </summary>
    [Collection("game")]
    public sealed class GameStateTests : IDisposable
    {
        /// <summary>
        /// This fixture is shared by the whole "game" collection, so the one Game1 and its current
        /// screen carry over from test to test unless Dispose undoes them.
        /// </summary>
        private readonly GameFixture _game;
        private ServerProcess _server;
        private GameState _match;
        private RemotePlayer _prey;

        public GameStateTests(GameFixture game) => _game = game;

        private Game1 Game => _game.Game;
        /// <summary>
        /// This is the game's own endpoint string, which serves as its scoreboard key and as the
        /// sender identifier the second player sees.
        /// </summary>
        private string Own => Private.Get<string>(_match, "_clientEndPoint");
        private Player Archer => Private.Get<Player>(_match, "_player");
        private Scoreboard Board => Private.Get<Scoreboard>(_match, "_scoreboard");
        private Dictionary<string, Enemy> Enemies => Private.Get<Dictionary<string, Enemy>>(_match, "_enemies");
        /// <summary>
        /// This throws until Prey's login has reached the match, so it is only usable after Lobby
        /// has waited for it.
        /// </summary>
        private Enemy Prey => Enemies[_prey.Endpoint];

        /// <summary>Connect from the menu, then a second player, Prey, joins the lobby.</summary>
        private void Lobby(string gamemode, int condition = 3)
        {
            // The server is started before the menu connects, because the ServerProcess
            // constructor blocks until the server is listening on its port.
            _server = new ServerProcess(gamemode, condition);
            var menu = _game.Run(() => new MenuState(Game, Game.GraphicsDevice, Game.Content));
            _game.Run(() => Game.ChangeState(menu));
            _game.Frame();
            // The private click handler is invoked directly with a null sender. The state switch
            // is checked only after the next frame.
            _game.Run(() => Private.Call(menu, "ConnectGameButtonOnClick", null, EventArgs.Empty));
            _game.Frame();
            _match = Assert.IsType<GameState>(_game.CurrentState);
            _game.FramesUntil(() => Private.Get<bool>(_match, "_isSelfLoggedIn"), "the own login");
            _prey = new RemotePlayer("Prey");
            // Send number 1, a position and a voicepack go out in one batch. The wait below also
            // checks the voicepack, so the batch has been applied and not merely announced.
            _prey.Send(new Segment(1), new Segment(new Vector2(500, 0), DataIdentifier.Position), new Segment("garvoto", DataIdentifier.Voicepack));
            _game.FramesUntil(() => Enemies.ContainsKey(_prey.Endpoint) && Prey.Voicepack == "garvoto", "Prey in the lobby");
        }

        private void Start()
        {
            _game.Run(() => Private.Call(_match, "StartGameButtonOnClick", null, EventArgs.Empty));
            _game.FramesUntil(() => Private.Get<bool>(_match, "_gameStarted"), "the start");
        }

        /// <summary>An arrow of the archer's whose tip stands on Prey.</summary>
        private void ArrowOnPrey() => _game.Run(() =>
        {
            var arrow = Game.Content.Load<Texture2D>("Arrow");
            // With rotation 0 and the origin at the left middle of the texture, the arrow is
            // placed one texture width left of Prey, so its right end lands on Prey's position.
            // For example, a 40-pixel-wide arrow starts at Prey.X - 40 and ends at Prey.X.
            var projectile = new Projectile(Prey.Position - new Vector2(arrow.Width, 0), 0f, new Vector2(0, arrow.Height / 2f),
                Vector2.One, Vector2.Zero, arrow, new Hitbox());
            // The real hitbox is built only after the projectile exists, because its constructor
            // takes the projectile. An empty Hitbox fills the constructor slot until then.
            projectile.Hitbox = new Hitbox(projectile, Game.Content.Load<Texture2D>("Gizmo_green"));
            Archer.ShootProjectile(projectile);
        });

        [Fact]
        public void TheLobbyShowsBothPlayersInTheServersColoursAndTheSpawnPoint()
        {
            Lobby("deathmatch");

            // The first login gets the name from the shipped config and the server's first colour,
            // red. The second player gets blue.
            Assert.Equal("Player1", _game.Run(() => Board.GetName(Own)));
            Assert.Equal(Color.Red, _game.Run(() => Board.GetColor(Own)));
            Assert.Equal("Prey", _game.Run(() => Prey.Name));
            Assert.Equal(Color.Blue, _game.Run(() => Board.GetColor(_prey.Endpoint)));
            Assert.Equal("deathmatch", _game.Run(() => Private.Get<string>(_match, "_gamemode")));
            // The spawn point comes from the server after the second login, so frames are stepped
            // until the archer has been moved onto it.
            _game.FramesUntil(() => Archer.Position == new Vector2(300, 300), "the archer on its spawn point");
        }

        [Fact]
        public void TheStartButtonStartsTheMatchForEveryoneAndOnlyThenArrowsCanBeShot()
        {
            Lobby("deathmatch");
            var button = Private.Get<Button>(_match, "_startGameButton");
            // M toggles the start button, and pressing it twice brings the button back before it
            // is clicked.
            Keyboard.Press(_game, Keys.M);
            Assert.False(button.IsVisible);
            Keyboard.Press(_game, Keys.M);
            Assert.True(button.IsVisible);
            Assert.False(_game.Run(() => Private.Get<bool>(_match, "_shootingEnabled")));

            Start();

            Assert.False(button.IsVisible);
            // Passing the fixture makes the wait step game frames between polls, so the game keeps
            // handling the network while Prey waits for Gamestart under the game's identifier.
            _prey.Received.WaitFor(DataIdentifier.Gamestart, _game.Run(() => Own), _game);
            _game.FramesUntil(() => Private.Get<bool>(_match, "_shootingEnabled"), "the bow to be ready");
        }

        [Fact]
        public void TheArcherMovesWithinTheArenaAndItsFacingReachesTheOthers()
        {
            Lobby("deathmatch");
            Start();
            var from = _game.Run(() => Archer.Position);

            Keyboard.Press(_game, Keys.D);

            Assert.True(_game.Run(() => Archer.Position.X) > from.X);
            // After moving, the camera sits exactly on the archer.
            Assert.Equal(_game.Run(() => Archer.Position), _game.Run(() => Private.Get<Camera>(_match, "_camera").Position));
            // One frame is enough to pull a far-out position back inside the arena.
            _game.Run(() => Archer.Position = new Vector2(99999, 0));
            _game.Frame();
            Assert.True(_game.Run(() => Archer.Position.X) < 3000);
            // Aiming at the top-left corner turns the archer, and the resulting flip must be
            // relayed to Prey.
            _game.Run(() => Input.MousePosition = new Vector2(5, 5));
            Assert.True(_prey.Received.WaitFor(DataIdentifier.PlayerFlip, _game.Run(() => Own), _game).Segment.IsFlipped);
        }

        [Fact]
        public void AnArrowTipOnAnotherArcherScoresReachesEveryoneAndProtectsThatArcher()
        {
            Lobby("deathmatch");
            Start();

            ArrowOnPrey();
            _game.Frame();

            // The hit scores on the first frame. The second frame leaves the score at 1, so an
            // arrow still resting on a protected archer is not counted again.
            Assert.Equal(1, _game.Run(() => Board.GetScore(Own)));
            Assert.NotNull(_game.Run(() => Prey.ProtectionTimer));
            _game.Frame();
            Assert.Equal(1, _game.Run(() => Board.GetScore(Own)));
            // The kill message names the archer that was hit, not the shooter.
            var kill = _prey.Received.WaitFor(DataIdentifier.ArrowKill, _game.Run(() => Own), _game);
            Assert.Equal(_prey.Endpoint, kill.Segment.Message);
        }

        [Fact]
        public void InDeathmatchTheOneHitRespawnsAndTheWinConditionEndsTheMatch()
        {
            Lobby("deathmatch");
            Start();
            // This moves the archer off its spawn point, so that a return to (300, 300) can only
            // come from a respawn.
            _game.Run(() => Archer.Position = new Vector2(-700, 20));

            // Prey reports a kill whose message is the game's endpoint, meaning the archer was
            // hit. This scores for Prey, and two more kills reach the win condition of 3.
            _prey.Send(new Segment(_game.Run(() => Own), DataIdentifier.ArrowKill));
            _game.FramesUntil(() => Archer.Position == new Vector2(300, 300), "the respawn");
            Assert.Equal(1, _game.Run(() => Board.GetScore(_prey.Endpoint)));
            _prey.Send(new Segment(_game.Run(() => Own), DataIdentifier.ArrowKill));
            _prey.Send(new Segment(_game.Run(() => Own), DataIdentifier.ArrowKill));

            _game.FramesUntil(() => Private.Get<object>(Game, "_currentState") is WinState, "the win screen");
            Assert.Equal("Prey", Private.Get<string>(_game.CurrentState, "_winner"));
        }

        [Fact]
        public void InBattleRoyaleTheOneHitIsOutAndTheLastStandingWinsTheRankedScreen()
        {
            Lobby("battleroyale");
            Start();

            // With only two players in battleroyale, a single hit leaves the archer as the last
            // one standing.
            ArrowOnPrey();

            var victory = _prey.Received.WaitFor(DataIdentifier.SweetVictory, null, _game);
            Assert.Equal(_game.Run(() => Own), victory.Sender);
            _game.FramesUntil(() => Private.Get<object>(Game, "_currentState") is WinState, "the win screen");
            var ranking = Private.Get<Scoreboard>(_game.CurrentState, "_scoreboard");
            Assert.Equal("Player1", ranking.GetName(_game.Run(() => Own)));
            // In the ranking, the eliminated player is keyed by "1", while the winner keeps its
            // endpoint.
            Assert.Equal("Prey", ranking.GetName("1"));
        }

        [Fact]
        public void OthersFollowTheirNewestSendNumberAndDisappearWhenTheyLeave()
        {
            Lobby("deathmatch");

            // Send number 3 arrives after 5, and the position assertion below shows that it does
            // not replace the position sent with 5. Waiting on the facing from the third batch
            // ensures that all three batches have been handled.
            _prey.Send(new Segment(5), new Segment(new Vector2(100, 100), DataIdentifier.Position));
            _prey.Send(new Segment(3), new Segment(new Vector2(200, 200), DataIdentifier.Position));
            _prey.Send(new Segment(4), new Segment(true));
            _game.FramesUntil(() => Prey.Mirror == SpriteEffects.FlipHorizontally, "Prey's facing");

            Assert.Equal(new Vector2(100, 100), _game.Run(() => Prey.Position));
            // The counter wraps from 9999 to 0.
            _prey.Send(new Segment(9995), new Segment(new Vector2(300, 300), DataIdentifier.Position));
            _prey.Send(new Segment(0), new Segment(new Vector2(400, 400), DataIdentifier.Position));
            _game.FramesUntil(() => Prey.Position == new Vector2(400, 400), "Prey's position after the wrap");
            // Disconnecting Prey makes the server announce its logout, after which only the archer
            // is counted alive.
            _prey.Dispose();
            _game.FramesUntil(() => !Enemies.ContainsKey(_prey.Endpoint), "Prey to leave");
            Assert.Equal(1, _game.Run(() => Board.NumberOfPlayersAlive()));
        }

        [Fact]
        public void AServerAddressThatCannotBeUsedLeavesThePlayerInTheMenu()
        {
            // A temporary config names a server address that cannot be used. The working folder is
            // switched so that the menu reads this file.
            var folder = Directory.CreateTempSubdirectory("game").FullName;
            File.WriteAllText(Path.Combine(folder, "config.txt"), "username=Player1\r\nserverip=no-address\r\nvoicepack=iris");
            var gameFolder = Environment.CurrentDirectory;
            Environment.CurrentDirectory = folder;
            try
            {
                var menu = _game.Run(() => new MenuState(Game, Game.GraphicsDevice, Game.Content));
                _game.Run(() => Game.ChangeState(menu));
                _game.Frame();

                _game.Run(() => Private.Call(menu, "ConnectGameButtonOnClick", null, EventArgs.Empty));

                // A failed connect lands back on a menu screen instead of the match.
                _game.FramesUntil(() => Private.Get<object>(Game, "_currentState") is MenuState, "the menu again");
            }
            finally
            {
                // The folder is restored, because later tests depend on the game reading its own
                // shipped config.
                Environment.CurrentDirectory = gameFolder;
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void PHidesAndShowsTheScoreboard()
        {
            Lobby("deathmatch");

            Keyboard.Press(_game, Keys.P);

            // P toggles the scoreboard's private visibility flag, and a second press restores it.
            Assert.False(Private.Get<bool>(Board, "_isVisible"));
            Keyboard.Press(_game, Keys.P);
            Assert.True(Private.Get<bool>(Board, "_isVisible"));
        }

        public void Dispose()
        {
            // The client is static on GameState, so it outlives the match and must be disconnected
            // on the game thread. The null check covers tests that never connected.
            _game.Run(() => GameState._client?.ClientDisconnect());
            _prey?.Dispose();
            _server?.Dispose();
        }
    }
}
