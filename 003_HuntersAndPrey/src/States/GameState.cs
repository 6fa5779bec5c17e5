/*
 * Runs the client side of an online arrow-shooting match. Each frame it reads input, moves and
 * clamps the local player, fires arrows on a cooldown and checks the player's hits on remote
 * players. About every 1/60 second it batches its state into segments and sends them to the
 * server. Incoming segments are drained in HandleReceive, which ties each one to the sender named
 * by the Identifier segment before it and updates the enemies, scoreboard, spawn point, game mode
 * and match flags. The outgoing list _sendSegments is shared by Update, HandleReceive and the
 * start button's click handler, and it is changed only while _mutex is held. The match ends in
 * HandleVictory, which disconnects and switches to WinState; a failed connect makes Update switch
 * to MenuState instead.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using HuntersAndPrey.Core;
using HuntersAndPrey.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Keyboard = Microsoft.Xna.Framework.Input.Keyboard;
using Keys = Microsoft.Xna.Framework.Input.Keys;
using Mouse = Microsoft.Xna.Framework.Input.Mouse;
using Rectangle = Microsoft.Xna.Framework.Rectangle;
using Server;

namespace HuntersAndPrey.States
{
    public class GameState : State
    {
        /// <summary>
        /// Static, so the connection belongs to the type rather than to one GameState; Initialize
        /// leaves it null when connecting fails, and Update checks that first each frame.
        /// </summary>
        public static Client.Client _client;
        private double _timeSinceLastSend;
        /// <summary>
        /// Sequence number placed at the head of each outgoing batch; it starts at 10, rises by one
        /// per send and is reset to 0 once it passes 9999, which matches the wrap rule receivers
        /// apply in the Counter case.
        /// </summary>
        private int _counter = 10;
        private string _clientEndPoint;
        /// <summary>
        /// Remote players keyed by endpoint string; a key is added by a login segment, and incoming
        /// segments are matched to it by the endpoint in the Identifier segment before them.
        /// </summary>
        private readonly Dictionary<string, Enemy> _enemies;
        /// <summary>
        /// Endpoints of enemies this client hit since the last send; the next batch drains them
        /// into ArrowKill segments.
        /// </summary>
        private readonly Queue<string> _enemiesHit = new Queue<string>();
        /// <summary>
        /// Outgoing batch shared by Update, HandleReceive and the start button handler, so every
        /// change to it happens while _mutex is held.
        /// </summary>
        private readonly List<Segment> _sendSegments = new List<Segment>();

        /// <summary>
        /// Reused out target for Segment.TryGetVector in HandleReceive.
        /// </summary>
        private Vector2 _enemyTryGetVector = new Vector2();
        private Color _helperColor = Color.DarkGreen;
        private readonly Player _player;

        /// <summary>
        /// Seconds of started-match time since the last shot; once this passes ProjectileCooldown
        /// it is reset to 0 and shooting is enabled again.
        /// </summary>
        private double _currentProjectileCooldown;
        private const double ProjectileCooldown = 0.375f;
        /// <summary>
        /// Last spawn point received from the server; it places the player before the match starts
        /// and is where a deathmatch kill sends the player back to.
        /// </summary>
        private Vector2 _spawnPosition = new Vector2();

        /// <summary>
        /// Last facing that was sent, so a flip segment goes out only when the facing changes.
        /// </summary>
        private SpriteEffects _currentPlayerFlip;
        private Projectile _projectile;
        private const float ProjectileSpeed = 1050f;
        /// <summary>
        /// Arrows fired by remote players, rebuilt here from the direction in their Projectile
        /// segments; each one is updated and drawn every frame.
        /// </summary>
        private readonly List<Projectile> _enemyProjectiles;
        /// <summary>
        /// Arrows this client fired since the last send; each becomes one Projectile segment
        /// carrying its unit direction, and then the list is cleared.
        /// </summary>
        private readonly List<Projectile> _projectileTransmission;
        private readonly Texture2D _arrowTexture;
        private readonly Texture2D _playerTexture;
        private readonly Texture2D _gizmoTexture;
        private readonly Texture2D _backgroundOverlay;
        /// <summary>
        /// Playable area centred on the origin; it starts at 4000 by 4000 and grows as players log
        /// in. The clamp in Update uses only Width and Height, so the rectangle has to stay
        /// centred.
        /// </summary>
        private Rectangle _battleFieldDimensions;

        private const float ZoomIncrement = 0.1f;
        private Camera _camera;
        private Vector2 _mousePositionWorldspace;

        private readonly List<UI.Component> _components;
        private readonly Scoreboard _scoreboard;
        private readonly SpriteFont _scoreFont;

        /// <summary>
        /// The segment HandleReceive is working on; being a field lets TryDequeueSegment write into
        /// it through out.
        /// </summary>
        private Segment _currentSegment;
        /// <summary>
        /// Sender of the segments now being read; each Identifier segment sets it, and it is reset
        /// to empty at the start of every HandleReceive call.
        /// </summary>
        private string _currentSegmentEndpoint;
        /// <summary>
        /// Result of the last Counter segment read; a Position segment is applied only while it is
        /// true. It keeps its value across senders and across calls until the next Counter segment.
        /// </summary>
        private bool _isCurrentSegmentNewer;

        /// <summary>
        /// Eliminated battle-royale players, pushed in the order they die, so HandleVictory pops
        /// the last one eliminated first.
        /// </summary>
        private Stack<Enemy> _battleRoyaleRanking = new Stack<Enemy>();
        /// <summary>
        /// A System.Threading.Mutex is re-entrant for the thread that owns it, so HandleReceive can
        /// call WaitOne while Update already holds it; each WaitOne still needs its own
        /// ReleaseMutex.
        /// </summary>
        private readonly Mutex _mutex = new Mutex();

        private readonly Button _startGameButton;
        /// <summary>
        /// Mode name from the GamemodeInfo segment; ArrowKill handling and HandleVictory compare it
        /// with "deathmatch" and "battleroyale". Any other value, including null before the segment
        /// arrives, matches neither.
        /// </summary>
        private string _gamemode;

        /// <summary>
        /// Set by Gamestart. Before it the player does not update, no cooldown runs, the spawn
        /// point moves the player, and M toggles the start button.
        /// </summary>
        private bool _gameStarted;
        /// <summary>
        /// True once the cooldown has expired and a click may fire; each shot clears it.
        /// </summary>
        private bool _shootingEnabled;
        /// <summary>
        /// Set by the first AcceptLogin addressed to this client; until then, segments from its own
        /// endpoint are checked only for AcceptLogin.
        /// </summary>
        private bool _isSelfLoggedIn;
        /// <summary>
        /// Seconds an enemy stays unhittable after a hit, counted in its nullable ProtectionTimer.
        /// </summary>
        private const double ProtectionTime = 0.8;
        /// <summary>
        /// Set when this client declares or receives victory; after that ArrowKill no longer
        /// eliminates or respawns anyone, and ForeignLogout leaves the scoreboard as it is.
        /// </summary>
        private bool _gameOver;

        /// <summary>
        /// Builds the local player, connects through Initialize, loads textures and fonts and lays
        /// out the HUD. Initialize runs before the player's texture and hitbox are set, and the
        /// camera it creates starts at the player's position of zero.
        /// </summary>
        public GameState(Game1 game, GraphicsDevice graphicsDevice, ContentManager content) : base(game,
            graphicsDevice, content)
        {
            _player = new Player(
                Vector2.Zero,
                0f,
                Vector2.Zero,
                SpriteEffects.None,
                Vector2.One,
                null,
                Vector2.One * 800f);

            _enemies = new Dictionary<string, Enemy>();
            _enemyProjectiles = new List<Projectile>();
            _projectileTransmission = new List<Projectile>();
            SoundManager.Initialize(content);
            Initialize(graphicsDevice);

            _gizmoTexture = content.Load<Texture2D>("Gizmo_green");
            _arrowTexture = content.Load<Texture2D>("Arrow");
            _playerTexture = content.Load<Texture2D>("pixelarcher_finished");

            game.IsMouseVisible = true;
            _player.Model = _playerTexture;
            // With the origin at the texture centre, the position is the middle of the sprite,
            // which is why the clamp in Update works with half the texture size.
            _player.Origin = new Vector2(_playerTexture.Width / 2f, _playerTexture.Height / 2f);
            _player.Position = Vector2.Zero;
            _player.Hitbox = new Hitbox(_player, _gizmoTexture, false);

            _scoreFont = _content.Load<SpriteFont>("Controls/File");

            Vector2 padding = new Vector2(20, 20);
            Vector2 spacing = new Vector2(10, 10);
            float width = 200;
            Texture2D texture = _content.Load<Texture2D>("Button/Basic_Button");
            _startGameButton = new Button(texture, _scoreFont, 0.5f)
            {
                Position = new Vector2(0, 0),
                Text = "Start"
            };

            _startGameButton.Click += StartGameButtonOnClick;

            // The board sits at the top right: its x is the viewport width minus (200 + 2*20 + 65
            // + 10) = 315, so on a viewport 1280 pixels wide it starts at x = 965, with y = 10.
            _scoreboard = new Scoreboard(graphicsDevice,
                new Vector2(_graphicsDevice.Viewport.Width - (width + 2 * padding.X + 65 + spacing.X), spacing.Y), _scoreFont, 0.5f,
                width, padding);
            _components = new List<UI.Component>()
            {
                _scoreboard,
                _startGameButton
            };

            // A 1-by-1 white texture that Draw stretches over the battlefield rectangle and tints.
            _backgroundOverlay = new Texture2D(graphicsDevice, 1, 1);
            _backgroundOverlay.SetData(new[] {Color.White});

            _battleFieldDimensions = new Rectangle(-2000, -2000, 4000, 4000);
        }

        /// <summary>
        /// Queues a Gamestart segment with an empty message for the next send; the match starts on
        /// this client only when a Gamestart comes back through HandleReceive.
        /// </summary>
        private void StartGameButtonOnClick(object sender, EventArgs e)
        {
            _mutex.WaitOne();
            _sendSegments.Add(new Segment(string.Empty, DataIdentifier.Gamestart));
            _mutex.ReleaseMutex();
        }

        /// <summary>
        /// Loads the config and connects. The camera is set in finally so that it is assigned even
        /// if connecting throws; a failed connect is printed and leaves no client, and Update then
        /// goes back to the menu.
        /// </summary>
        public void Initialize(GraphicsDevice graphicsDevice)
        {
            ConfigAccess configAccess = new ConfigAccess();
            _player.Voicepack = configAccess.Voicepack;
            try
            {
                _client = new Client.Client(configAccess.Username);
                _client.Connect(configAccess.ServerIP);
                _clientEndPoint = _client.ClientEndPoint;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                _client = null;
            }
            finally
            {
                _camera = new Camera(_graphicsDevice.Viewport, 3000, 2000, 1f);
                _camera.Position = _player.Position;
            }
        }

        /// <summary>
        /// Per frame: fall back to the menu without a client, update the HUD, map the mouse into
        /// the world, handle Escape, apply received segments, move and clamp the player, shoot,
        /// check hits, then send a batch and handle the M toggle. Received segments are applied
        /// before the hit checks, so those checks use the newest enemy positions.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (_client == null)
            {
                _game.ChangeState(new MenuState(_game, _graphicsDevice, _content));
                return;
            }

            foreach (UI.Component component in _components)
            {
                component.Update(gameTime);
            }
            // Inverting the camera matrix maps the mouse from screen pixels to world coordinates,
            // which aim the arrows below.
            _mousePositionWorldspace = Vector2.Transform(Input.MousePosition, Matrix.Invert(_camera.GetTransformation()));

            // Exit is in finally, so it runs whether disconnecting succeeds or throws.
            if (Input.IsKeyDown(Keys.Escape))
            {
                try
                {
                    _client.ClientDisconnect();
                }
                catch (Exception e)
                {
                    throw new Exception(e.ToString());
                }
                finally
                {
                    _game.Exit();
                }
            }

            // Receiving takes the same lock as sending because HandleReceive can add SweetVictory
            // to _sendSegments.
            _mutex.WaitOne();
            HandleReceive();
            _mutex.ReleaseMutex();

            if (_gameStarted)
            {
                _player.Update(gameTime);
            }
            // The camera keeps the player at the viewport centre, so comparing the mouse with half
            // the viewport width tells which way the player faces.
            _player.Mirror = Input.MousePosition.X < _graphicsDevice.Viewport.Width / 2f
                ? SpriteEffects.FlipHorizontally
                : SpriteEffects.None;
            
            foreach (Projectile projectile in _enemyProjectiles)
            {
                projectile.Update(gameTime);
            }

            if (Input.MouseWheelUp())
            {
                _camera.Zoom += ZoomIncrement;
            }
            else if (Input.MouseWheelDown())
            {
                _camera.Zoom -= ZoomIncrement;
            }
            _camera.Position = _player.Position;

            // Keeps the sprite inside the field, with 40 units of horizontal overhang allowed: for
            // a texture 64 wide on the 4000-wide field the limit is 2000 - 32 + 40 = 2008 on each
            // side.
            if (_player.Position.X > _battleFieldDimensions.Width / 2f - _playerTexture.Width / 2f + 40)
            {
                _player.Position = new Vector2(_battleFieldDimensions.Width / 2f - _playerTexture.Width / 2f + 40,
                    _player.Position.Y);
            }
            else if (_player.Position.X < -_battleFieldDimensions.Width / 2f + _playerTexture.Width / 2f - 40)
            {
                _player.Position = new Vector2(-_battleFieldDimensions.Width / 2f + _playerTexture.Width / 2f - 40,
                    _player.Position.Y);
            }
            // Vertically no overhang is allowed, so a texture 64 high gets a limit of 2000 - 32 =
            // 1968 on each side.
            if (_player.Position.Y > _battleFieldDimensions.Height / 2f - _playerTexture.Height / 2f)
            {
                _player.Position = new Vector2(_player.Position.X,
                    _battleFieldDimensions.Height / 2f - _playerTexture.Height / 2f);
            }
            else if (_player.Position.Y < -_battleFieldDimensions.Height / 2f + _playerTexture.Height / 2f)
            {
                _player.Position = new Vector2(_player.Position.X,
                    -_battleFieldDimensions.Height / 2f + _playerTexture.Height / 2f);
            }
            // The cooldown only runs once the match has started, so no shot can be fired before
            // Gamestart.
            if (!_shootingEnabled && _gameStarted)
            {
                _currentProjectileCooldown += gameTime.ElapsedGameTime.TotalSeconds;
                if (_currentProjectileCooldown > ProjectileCooldown)
                {
                    _currentProjectileCooldown = 0f;
                    _shootingEnabled = true;
                }
            }

            // A shot needs a click, an expired cooldown and a living player.
            if (Input.IsLeftMouseClicked() && _shootingEnabled && !_player.IsDead)
                {
                    var targetVector = Vector2.Normalize(_mousePositionWorldspace - _player.Position);
                    // This equals the angle of the direction from the x axis: (1, 0) gives -π/2 +
                    // π/2 = 0, and (0, 1), which points down on screen, gives 0 + π/2 = π/2.
                    var projectileRotation = -(float) Math.Atan2(targetVector.X, targetVector.Y) + MathHelper.PiOver2;

                    _projectile = new Projectile(
                        _player.Position,
                        projectileRotation,
                        new Vector2(0, _arrowTexture.Height / 2f),
                        _player.Scale,
                        targetVector * ProjectileSpeed,
                        _arrowTexture,
                        new Hitbox());

                    // The hitbox is created after the projectile because it takes the projectile
                    // itself; it gets the arrow's rotation so that it lines up with the drawn
                    // sprite.
                    _projectile.Hitbox = new Hitbox(_projectile, _gizmoTexture, false);
                    _projectile.Hitbox.Rotation = projectileRotation;
                    _projectile.Hitbox.IsProjectile = true;
                    _player.ShootProjectile(_projectile);

                    // Kept until the next send, which turns it into a direction segment.
                    _projectileTransmission.Add(_projectile);

                    // Restarts the cooldown; shots fired between two sends all go out in the next
                    // batch.
                    _shootingEnabled = false;

                    SoundManager.Play(_player.Voicepack, Voicelines.Grunting);
                }

            // ProtectionTimer is null when an enemy can be hit. Otherwise it counts up by frame
            // time and returns to null once it exceeds ProtectionTime, so a hit enemy is skipped
            // for about 0.8 seconds.
            foreach (KeyValuePair<string, Enemy> enemy in _enemies)
            {
                if (enemy.Value.ProtectionTimer != null)
                {
                    enemy.Value.ProtectionTimer += gameTime.ElapsedGameTime.TotalSeconds;
                    if (enemy.Value.ProtectionTimer > ProtectionTime)
                    {
                        enemy.Value.ProtectionTimer = null;
                    }
                }
                else
                {
                    // A hit starts the enemy's protection, gives this client one point on its own
                    // scoreboard, and queues the enemy's endpoint so that the next batch reports
                    // the kill.
                    if (_player.CollisionCheck(enemy.Value.Hitbox))
                    {
                        enemy.Value.ProtectionTimer = 0;
                        _scoreboard.Increment(_clientEndPoint, 1);
                        _enemiesHit.Enqueue(enemy.Key);
                    }
                }
            }


            // Sends at most once per 1/60 second of game time, and never while the local player is
            // dead.
            _timeSinceLastSend += gameTime.ElapsedGameTime.TotalSeconds;
            if (_timeSinceLastSend >= 1f / 60f && !_player.IsDead)
            {
                // Wrapping happens before the send, so the sequence runs 9998, 9999, 0, 1; the
                // receiver's Counter rule accepts 0 to 9 after any value above 9990.
                if (_counter > 9999)
                {
                    _counter = 0;
                }

                // The lock is held for the whole build, send and clear, so no other code can add a
                // segment that is then cleared unsent.
                _mutex.WaitOne();

                // The Counter segment has to come first: receivers set their newer-or-older flag
                // from it, and that flag decides whether the Position segment after it is applied.
                _sendSegments.Add(new Segment(_counter));
                _sendSegments.Add(new Segment(_player.Position, DataIdentifier.Position));
                // The voice pack goes out in every batch; a receiver plays an enemy's login line
                // when the first one arrives.
                _sendSegments.Add(new Segment(_player.Voicepack, DataIdentifier.Voicepack));

                // Facing is sent only when it changed since the last send, as a bool segment: true
                // for flipped horizontally, false otherwise.
                if (!Equals(_currentPlayerFlip, _player.Mirror))
                {
                    _currentPlayerFlip = _player.Mirror;
                    if (Equals(_currentPlayerFlip, SpriteEffects.FlipHorizontally))
                    {
                        _sendSegments.Add(new Segment(true));
                    }
                    else
                    {
                        _sendSegments.Add(new Segment(false));
                    }
                }

                // Only the unit direction is sent; receivers scale it by ProjectileSpeed and start
                // the arrow at the shooter's last known position.
                foreach (Projectile projectile in _projectileTransmission)
                {
                    _sendSegments.Add(new Segment(Vector2.Normalize(projectile.Velocity), DataIdentifier.Projectile));
                }

                // Each hit queued since the last send becomes one ArrowKill segment whose message
                // is the victim's endpoint.
                while (_enemiesHit.Count > 0)
                {
                    Segment segment = new Segment(_enemiesHit.Dequeue(), DataIdentifier.ArrowKill);
                    _sendSegments.Add(segment);
                }

                _projectileTransmission.Clear();

                _client.Send(_sendSegments);
                _sendSegments.Clear();
                _mutex.ReleaseMutex();

                _timeSinceLastSend = 0;
                _counter++;
            }

            // Before the match starts, M shows or hides the start button.
            if (Input.IsKeySwitchedDown(Keys.M) && !_gameStarted)
            {
                _startGameButton.IsVisible = !_startGameButton.IsVisible;
            }
        }

        /// <summary>
        /// Draws in two passes: the world through the camera matrix, then the HUD in screen space
        /// with no transform.
        /// </summary>
        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            _graphicsDevice.Clear(_helperColor);
            // BackToFront sorts the world sprites by layer depth instead of by the order they are
            // drawn.
            spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend, null, null, null, null,
                _camera.GetTransformation());
            // Drawn at 65% opacity over the DarkGreen clear colour, so the playable area stands
            // out from its surroundings.
            spriteBatch.Draw(_backgroundOverlay, _battleFieldDimensions, Color.White * 0.65f);
            _player.Draw(spriteBatch);

            foreach (KeyValuePair<string, Enemy> enemy in _enemies)
            {
                enemy.Value.Draw(spriteBatch);
            }

            foreach (Projectile projectile in _enemyProjectiles)
            {
                projectile.Draw(spriteBatch);
            }

            spriteBatch.End();


            spriteBatch.Begin();

            foreach (UI.Component component in _components)
            {
                component.Draw(gameTime, spriteBatch);
            }

            spriteBatch.End();
        }

        /// <summary>
        /// Drains every queued server segment. An Identifier segment names the sender, and each
        /// segment after it belongs to that sender until the next Identifier segment. Segments that
        /// arrive before any Identifier segment are dropped, because the sender is reset to empty on
        /// each call.
        /// </summary>
        private void HandleReceive()
        {
            _currentSegmentEndpoint = string.Empty;
            while (_client.TryDequeueSegment(out _currentSegment))
            {
                if (Equals(_currentSegment.DataIdentifier, DataIdentifier.Identifier))
                {
                    _currentSegmentEndpoint = _currentSegment.Message;
                    continue;
                }

                if (string.IsNullOrEmpty(_currentSegmentEndpoint))
                {
                    continue;
                }

                // Segments from a known enemy go through this switch; segments from this client or
                // from an endpoint not in _enemies go to the else branch.
                if (_enemies.ContainsKey(_currentSegmentEndpoint))
                {
                    switch (_currentSegment.DataIdentifier)
                    {
                        case DataIdentifier.Counter:
                            // The counter wraps from 9999 back to 0, so a small number right after
                            // a large one still counts as newer. For example, if the last number
                            // was 9995, an incoming 0 or 3 is newer, but an incoming 9990 is not.
                            if (_currentSegment.SendNumber > _enemies[_currentSegmentEndpoint].LastSendNumber || (_currentSegment.SendNumber >= 0 && _currentSegment.SendNumber < 10 && _enemies[_currentSegmentEndpoint].LastSendNumber > 9990))
                            {
                                _isCurrentSegmentNewer = true;
                                _enemies[_currentSegmentEndpoint].LastSendNumber = _currentSegment.SendNumber;
                            }
                            else
                            {
                                _isCurrentSegmentNewer = false;
                            }

                            break;

                        // Applied only when the preceding Counter segment was newer, so an older
                        // batch arriving late does not move the enemy back; the hitbox moves along
                        // with the sprite.
                        case DataIdentifier.Position:
                            if (_isCurrentSegmentNewer)
                            {
                                if (_currentSegment.TryGetVector(out _enemyTryGetVector))
                                {
                                    _enemies[_currentSegmentEndpoint].Position = _enemyTryGetVector;
                                    _enemies[_currentSegmentEndpoint].Hitbox.Position = _enemyTryGetVector;
                                }
                            }
                            break;
                        // The arrow starts at the shooter's current position with a centred origin
                        // and travels at the same ProjectileSpeed as local arrows.
                        case DataIdentifier.Projectile:
                            if (_currentSegment.TryGetVector(out _enemyTryGetVector))
                            {
                                // Same angle formula as local shots: a direction of (0, -1) gives
                                // -atan2(0, -1) + π/2 = -π + π/2 = -π/2, which points up.
                                var projectileRotation = -(float) Math.Atan2(_enemyTryGetVector.X, _enemyTryGetVector.Y) + MathHelper.PiOver2;
                                Vector2 origin = new Vector2(_arrowTexture.Width / 2f, _arrowTexture.Height / 2f);
                                Projectile projectile = new Projectile(_enemies[_currentSegmentEndpoint].Position, projectileRotation, origin, Vector2.One, _enemyTryGetVector * ProjectileSpeed, _arrowTexture, new Hitbox(_enemies[_currentSegmentEndpoint].Position, origin, _arrowTexture, projectileRotation,_gizmoTexture));
                                projectile.Hitbox.IsProjectile = true;
                                _enemyProjectiles.Add(projectile);
                                SoundManager.Play(_enemies[_currentSegmentEndpoint].Voicepack, Voicelines.Grunting);
                            }

                            break;

                        // The segment's sender is the shooter, and its message is the victim's
                        // endpoint.
                        case DataIdentifier.ArrowKill:
                            if (_gamemode == "deathmatch" && !_gameOver)
                            {
                                // In deathmatch a killed local player jumps back to the spawn
                                // point, and a killed enemy gets a protection window so that it
                                // cannot be hit again right away.
                                if (Equals(_currentSegment.Message, _clientEndPoint))
                                {
                                    _player.Position = _spawnPosition;
                                    SoundManager.Play(_player.Voicepack, Voicelines.DeathScream);
                                }
                                else
                                {
                                    _enemies[_currentSegment.Message].ProtectionTimer = 0;
                                    SoundManager.Play(_enemies[_currentSegment.Message].Voicepack, Voicelines.DeathScream);
                                }
                            }
                            else if (_gamemode == "battleroyale" && !_gameOver)
                            {
                                // In battle royale the victim is pushed onto the ranking stack and
                                // leaves the scoreboard. A local victim is stored as a new Enemy
                                // with its name, colour and score, and is marked dead, which stops
                                // this client from shooting and sending.
                                if (Equals(_currentSegment.Message, _clientEndPoint))
                                {
                                    Enemy player = new Enemy(_client.Name, Vector2.One, new Hitbox(),_playerTexture, _scoreboard.GetColor(_clientEndPoint))
                                    {
                                        BattleRoyaleKills = _scoreboard.GetScore(_clientEndPoint)
                                    };
                                    _battleRoyaleRanking.Push(player);
                                    _player.IsDead = true;
                                    SoundManager.Play(_player.Voicepack, Voicelines.DeathScream);
                                }
                                else
                                {
                                    _enemies[_currentSegment.Message].BattleRoyaleKills =
                                        _scoreboard.GetScore(_currentSegment.Message);
                                    _battleRoyaleRanking.Push(_enemies[_currentSegment.Message]);
                                    SoundManager.Play(_enemies[_currentSegment.Message].Voicepack, Voicelines.DeathScream);
                                    _enemies.Remove(_currentSegment.Message);
                                }

                                // When this removal leaves one player alive and that player is
                                // this client, a SweetVictory segment is queued for the next send
                                // and the match is marked over here.
                                _scoreboard.Remove(_currentSegment.Message);
                                if (_scoreboard.NumberOfPlayersAlive() == 1 && !_player.IsDead)
                                {
                                    _mutex.WaitOne();
                                    _sendSegments.Add(new Segment("placeholder", DataIdentifier.SweetVictory));
                                    _mutex.ReleaseMutex();
                                    _gameOver = true;
                                }
                            }
                            
                            // Runs in every mode, even after game over: the shooter gets one point
                            // on this client's scoreboard.
                            _scoreboard.Increment(_currentSegmentEndpoint, 1);
                            break;

                        case DataIdentifier.PlayerFlip:
                            _enemies[_currentSegmentEndpoint].Mirror = _currentSegment.IsFlipped
                                ? SpriteEffects.FlipHorizontally
                                : SpriteEffects.None;
                            break;
                        // After game over, continue skips the scoreboard removal and moves on to
                        // the next segment, so a player who leaves still appears on the board
                        // passed to WinState.
                        case DataIdentifier.ForeignLogout:
                        {
                            _enemies.Remove(_currentSegmentEndpoint);
                            if (_gameOver)
                            {
                                continue;
                            }
                            _scoreboard.Remove(_currentSegmentEndpoint);
                            break;
                        }
                        // Acts only when the sender is this client's own endpoint. The spawn point
                        // is always stored, but it moves the player only before the match starts.
                        case DataIdentifier.Spawnposition:
                            if (Equals(_currentSegmentEndpoint, _clientEndPoint))
                            {
                                _currentSegment.TryGetVector(out _spawnPosition);
                                if (!_gameStarted)
                                {
                                    _player.Position = _spawnPosition;
                                    _player.Hitbox.Position = _spawnPosition;
                                }
                            }

                            break;

                        // Starts the match, hides the start button and plays the battle cry for
                        // this player and every known enemy.
                        case DataIdentifier.Gamestart:
                            _gameStarted = true;
                            _startGameButton.IsVisible = false;
                            SoundManager.Play(_player.Voicepack, Voicelines.BattleScream);
                            foreach (KeyValuePair<string, Enemy> enemy in _enemies)
                            {
                                SoundManager.Play(enemy.Value.Voicepack, Voicelines.BattleScream);
                            }
                            break;

                        case DataIdentifier.SweetVictory:
                            // The winner is the sender of SweetVictory, and their voice pack is handed
                            // on to the winners' screen.
                            HandleVictory(_currentSegmentEndpoint, _enemies[_currentSegmentEndpoint].Voicepack);
                            break;

                        // The voice pack is replaced on every batch, and the login line plays
                        // once, with the first voice pack received after the login segment that
                        // added this enemy.
                        case DataIdentifier.Voicepack:
                            _enemies[_currentSegmentEndpoint].Voicepack = _currentSegment.Message;
                            if (_enemies[_currentSegmentEndpoint].IsLoginVoicePending)
                            {
                                _enemies[_currentSegmentEndpoint].IsLoginVoicePending = false;
                                SoundManager.Play(_enemies[_currentSegmentEndpoint].Voicepack, Voicelines.HeroicLine);
                            }

                            break;

                        default:
                            break;
                    }
                }
                else
                {
                    // Until login is confirmed, segments from this client's own endpoint are
                    // checked only for AcceptLogin, and everything else from it is dropped.
                    if (Equals(_currentSegmentEndpoint, _clientEndPoint) && !_isSelfLoggedIn)
                    {
                        switch (_currentSegment.DataIdentifier)
                        {
                            case DataIdentifier.AcceptLogin:
                            {
                                // The first AcceptLogin segment addressed to this client confirms the
                                // login and adds it to the scoreboard with the colour the server
                                // assigned.
                                _isSelfLoggedIn = true;
                                _scoreboard.Add(_clientEndPoint, _client.Name, _currentSegment.GetColor(), 0);
                                SoundManager.Play(_player.Voicepack, Voicelines.HeroicLine);
                            }
                                break;
                        }
                    }
                    else
                    {
                        // Reached for this client's own segments after login and for senders not
                        // in _enemies. For a login segment, the new enemy's endpoint, name and
                        // colour come from the segment's content, not from its sender.
                        if (Equals(_currentSegment.DataIdentifier, DataIdentifier.ForeignLogin) || Equals(_currentSegment.DataIdentifier, DataIdentifier.AcceptLogin) || Equals(_currentSegment.DataIdentifier, DataIdentifier.GamemodeInfo))
                        {
                            switch (_currentSegment.DataIdentifier)
                            {
                                case DataIdentifier.ForeignLogin:
                                case DataIdentifier.AcceptLogin:
                                    // This guard keeps duplicate ForeignLogin or AcceptLogin segments for the
                                    // same endpoint from adding the enemy twice.
                                    if (!_enemies.ContainsKey(_currentSegment.GetEndpoint()))
                                    {
                                        Enemy enemy = new Enemy(_currentSegment.GetName(),
                                            new Vector2(_playerTexture.Width / 2f, _playerTexture.Height / 2f),
                                            new Hitbox(), _playerTexture, _currentSegment.GetColor());

                                        enemy.Hitbox = new Hitbox(enemy, _gizmoTexture);
                                        _enemies.Add(_currentSegment.GetEndpoint(), enemy);
                                        _scoreboard.Add(_currentSegment.GetEndpoint(), _currentSegment.GetName(), _currentSegment.GetColor(), 0);
                                        // Each axis grows by 150 units per living player while the
                                        // field stays centred: with 3 alive it runs from -2225 to
                                        // 2225, a width of 4450.
                                        _battleFieldDimensions = new Rectangle(-2000 - _scoreboard.NumberOfPlayersAlive() * 75, -2000 - _scoreboard.NumberOfPlayersAlive() * 75, 4000 + _scoreboard.NumberOfPlayersAlive() * 150, 4000 + _scoreboard.NumberOfPlayersAlive() * 150);
                                        _enemies[_currentSegment.GetEndpoint()].IsLoginVoicePending = true;
                                    }
                                    break;

                                // Stores the mode name that ArrowKill handling and HandleVictory
                                // compare against.
                                case DataIdentifier.GamemodeInfo:
                                    _gamemode = _currentSegment.Message;
                                    break;

                                default:
                                    break;
                            }
                        }
                        else
                        {
                            // Spawn, start and victory segments from a sender that is not a known
                            // enemy are handled here; unlike the switch above, this branch takes
                            // the spawn point from any such sender.
                            if (Equals(_currentSegment.DataIdentifier, DataIdentifier.Spawnposition))
                            {
                               _currentSegment.TryGetVector(out _spawnPosition);
                                if (!_gameStarted)
                                {
                                    _player.Position = _spawnPosition;
                                    _player.Hitbox.Position = _spawnPosition;
                                }
                            }
                            else if (Equals(_currentSegment.DataIdentifier, DataIdentifier.Gamestart))
                            {
                                _gameStarted = true;
                                _startGameButton.IsVisible = false;
                                SoundManager.Play(_player.Voicepack, Voicelines.BattleScream);
                                foreach (KeyValuePair<string, Enemy> enemy in _enemies)
                                {
                                    SoundManager.Play(enemy.Value.Voicepack, Voicelines.BattleScream);
                                }
                            }
                            else if (Equals(_currentSegment.DataIdentifier, DataIdentifier.SweetVictory))
                            {
                                // A victory from a sender outside _enemies passes this player's
                                // voice pack on to the winner screen.
                                HandleVictory(_currentSegmentEndpoint, _player.Voicepack);
                            }
                            else if (Equals(_currentSegment.DataIdentifier, DataIdentifier.ArrowKill) && _gamemode == "battleroyale" && !_gameOver)
                            {
                                // Handles a battle-royale elimination reported by a sender outside
                                // _enemies: the victim is pushed onto the ranking stack and
                                // removed from the enemies and the scoreboard, and a lone
                                // surviving local player declares victory.
                                if (Equals(_currentSegment.Message, _clientEndPoint))
                                {
                                    Enemy player = new Enemy(_client.Name, Vector2.One, new Hitbox(), _playerTexture, _scoreboard.GetColor(_clientEndPoint))
                                    {
                                        BattleRoyaleKills = _scoreboard.GetScore(_clientEndPoint)
                                    };
                                    _battleRoyaleRanking.Push(player);
                                    SoundManager.Play(_player.Voicepack, Voicelines.DeathScream);
                                }
                                else
                                {
                                    _enemies[_currentSegment.Message].BattleRoyaleKills =
                                        _scoreboard.GetScore(_currentSegment.Message);
                                    _battleRoyaleRanking.Push(_enemies[_currentSegment.Message]);
                                    SoundManager.Play(_enemies[_currentSegment.Message].Voicepack, Voicelines.DeathScream);
                                    _enemies.Remove(_currentSegment.Message);
                                }

                                _scoreboard.Remove(_currentSegment.Message);
                                if (_scoreboard.NumberOfPlayersAlive() == 1 && !_player.IsDead)
                                {
                                    _mutex.WaitOne();
                                    _sendSegments.Add(new Segment("placeholder", DataIdentifier.SweetVictory));
                                    _mutex.ReleaseMutex();
                                    _gameOver = true;
                                }
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Ends the match for this client: it disconnects, marks game over and switches to WinState
        /// with the mode, a scoreboard, the winner's endpoint and a voice pack. Battle royale gets
        /// a new board in ranking order, and any other mode passes the live scoreboard.
        /// </summary>
        private void HandleVictory(string currentSegmentEndpoint, string voicepack)
        {
            if (_gamemode == "battleroyale")
            {
                Vector2 padding = new Vector2(20, 20);
                Vector2 spacing = new Vector2(10, 10);
                float width = 200;
                // The board is centred on screen: on a 1280 by 720 viewport it starts at x = 640 -
                // 315 = 325 and y = 360.
                Scoreboard board = new Scoreboard(_graphicsDevice,
                    new Vector2(_graphicsDevice.Viewport.Width / 2f - (width + 2 * padding.X + 65 + spacing.X),
                        _graphicsDevice.Viewport.Height / 2f), _scoreFont, 0.5f,
                    width, padding);
                // With OrderByNumber off, the board is fed its rows in ranking order: the winner
                // first, then the players popped from the stack.
                board.OrderByNumber = false;

                string winnerName;
                if (Equals(currentSegmentEndpoint, _clientEndPoint))
                {
                    winnerName = _client.Name;
                    board.Add(currentSegmentEndpoint, _client.Name, _scoreboard.GetColor(_clientEndPoint), 0);
                }
                else
                {
                    winnerName = _enemies[currentSegmentEndpoint].Name;
                    board.Add(currentSegmentEndpoint, _enemies[currentSegmentEndpoint].Name, _enemies[currentSegmentEndpoint].Color,
                        0);
                }

                // Popping gives the last eliminated first: if A, then B, then C died, the rows
                // after the winner are C as 1, B as 2 and A as 3. Each row's key is its index
                // string, and an entry whose name matches the winner's is skipped without using up
                // an index.
                int index = 1;
                while (_battleRoyaleRanking.Count > 0)
                {
                    Enemy player = _battleRoyaleRanking.Pop();
                    try
                    {
                        if (!Equals(player.Name, winnerName))
                        {
                            board.Add(index.ToString(), player.Name, player.Color, 0);
                            index++;
                        }
                    }
                    catch
                    {
                            
                    }
                }
                // Return stops the code below from disconnecting and changing state a second time.
                _client.ClientDisconnect();
                _gameOver = true;
                _game.ChangeState(new WinState(_game, _graphicsDevice, _content, _gamemode, board, currentSegmentEndpoint, voicepack));
                return;
            }
            _client.ClientDisconnect();
            _gameOver = true;
            _game.ChangeState(new WinState(_game, _graphicsDevice, _content, _gamemode, _scoreboard, currentSegmentEndpoint, voicepack));
        }
    }
}
