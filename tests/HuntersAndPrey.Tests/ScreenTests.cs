/*
 * Checks the menu, the test screen, the win screen and the voice lines on the shared game. Buttons
 * are found by their text in each screen's private _components list and clicked by invoking their
 * Click delegate directly, so no mouse input is involved. Every screen change is followed by one
 * frame before the new current state is checked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HuntersAndPrey.Core;
using HuntersAndPrey.States;
using HuntersAndPrey.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace HuntersAndPrey.Tests
{
    /// <summary>The screens and voices on the game's own device and content (jobs 10, 21, 23, 24).</summary>
    [Collection("game")]
    public class ScreenTests
    {
        private readonly GameFixture _game;

        public ScreenTests(GameFixture game) => _game = game;

        private Game1 Game => _game.Game;

        /// <summary>
        /// If no handler is attached, the field is null and the invocation throws.
        /// </summary>
        private void Click(Button button) => Private.Get<EventHandler>(button, "Click").Invoke(button, EventArgs.Empty);

        /// <summary>
        /// Single fails when no button, or more than one, carries the text.
        /// </summary>
        private Button ButtonOf(State state, string text) =>
            Private.Get<List<Component>>(state, "_components").OfType<Button>().Single(b => b.Text == text);

        [Fact]
        public void TheGameStartsFullscreenWithLoopingMusicAndTheMenuLeadsToTheTestScreen()
        {
            // The fixture's first frame has already set up fullscreen mode and started the music.
            Assert.True(_game.Run(() => Game.GraphicsDevice.PresentationParameters.IsFullScreen));
            Assert.Equal(MediaState.Playing, MediaPlayer.State);
            Assert.True(MediaPlayer.IsRepeating);
            var menu = _game.Run(() => new MenuState(Game, Game.GraphicsDevice, Game.Content));
            _game.Run(() => Game.ChangeState(menu));
            _game.Frame();
            Assert.Equal(new[] { "Connect", "Test", "Quit Game" },
                Private.Get<List<Component>>(menu, "_components").OfType<Button>().Select(b => b.Text));

            _game.Run(() => Click(ButtonOf(menu, "Test")));
            _game.Frame();

            Assert.IsType<TestState>(_game.CurrentState);
        }

        [Fact]
        public void TheTestScreenTurnsItsSpriteAQuarterOnAAndItsButtonStartsAMatch()
        {
            var test = _game.Run(() => new TestState(Game, Game.GraphicsDevice, Game.Content));
            _game.Run(() => Game.ChangeState(test));
            _game.Frame();
            var sprite = Private.Get<Projectile>(test, "_projectile");

            Keyboard.Press(_game, Microsoft.Xna.Framework.Input.Keys.A);

            // One press of A turns the sprite by a quarter turn, checked to three decimal places.
            // Its hitbox must turn with it.
            Assert.Equal(MathHelper.PiOver2, sprite.Rotation, 3);
            Assert.Equal(MathHelper.PiOver2, sprite.Hitbox.Rotation, 3);

            _game.Run(() => Click(ButtonOf(test, "Test transparency")));
            _game.Frame();

            Assert.IsType<GameState>(_game.CurrentState);
        }

        [Fact]
        public void TheWinScreenNamesTheWinnerAndContinuesToTheMenu()
        {
            var board = _game.Run(() =>
            {
                var scoreboard = new Scoreboard(Game.GraphicsDevice, Vector2.Zero, Game.Content.Load<SpriteFont>("Controls/File"), 0.5f, 200, new Vector2(20, 20));
                scoreboard.Add("127.0.0.1:40001", "Robin", Color.Red, 5);
                scoreboard.Add("127.0.0.1:40002", "Casey", Color.Blue, 2);
                return scoreboard;
            });
            // The winner is passed as an endpoint, and the screen looks up the stored name for it.
            // The gamemode is shown capitalised.
            var win = _game.Run(() => new WinState(Game, Game.GraphicsDevice, Game.Content, "deathmatch", board, "127.0.0.1:40001", "privetia"));
            _game.Run(() => Game.ChangeState(win));
            _game.Frame();
            Assert.Equal("Robin", Private.Get<string>(win, "_winner"));
            Assert.Equal("Deathmatch", Private.Get<string>(win, "_gamemode"));
            // Every letter of the message is drawn over the white band: its darkest pixel is dark.
            const string message = "The Deathmatch winner is Robin with 5 points!";
            var lightest = _game.Run(() =>
            {
                var device = Game.GraphicsDevice;
                var font = Game.Content.Load<SpriteFont>("Controls/File");
                // Drawing into an off-screen target of viewport size lets the pixels be read back.
                using var target = new RenderTarget2D(device, device.Viewport.Width, device.Viewport.Height);
                device.SetRenderTarget(target);
                win.Draw(new GameTime(), new SpriteBatch(device));
                device.SetRenderTarget(null);
                var pixels = new Color[target.Width * target.Height];
                target.GetData(pixels);
                // The message is expected to start 160 pixels left of the centre, at half height.
                var at = new Vector2(target.Width / 2f - 160, target.Height / 2f);
                // For each non-space character, its columns run from the measured width of the
                // text before it to the width including it. If those widths were 100 and 112,
                // columns at.X+100 to at.X+111 are scanned over one line's height. The darkest red
                // in that block is taken, and the maximum over all characters gives the faintest
                // letter's darkest pixel.
                return Enumerable.Range(0, message.Length).Where(i => message[i] != ' ').Max(i =>
                {
                    var from = (int)(at.X + font.MeasureString(message.Substring(0, i)).X);
                    var to = (int)(at.X + font.MeasureString(message.Substring(0, i + 1)).X);
                    return Enumerable.Range(from, to - from).SelectMany(x => Enumerable.Range((int)at.Y, font.LineSpacing)
                        .Select(y => (int)pixels[y * target.Width + x].R)).Min();
                });
            });
            // Even the faintest letter must reach a red value below 128.
            Assert.True(lightest < 128, "a letter drawn under the band, its darkest red " + lightest);

            _game.Run(() => Click(ButtonOf(win, "Continue")));
            _game.Frame();

            Assert.IsType<MenuState>(_game.CurrentState);
        }

        [Fact]
        public void EveryCharacterPlaysEveryLine()
        {
            _game.Run(() =>
            {
                // Every voice line of every listed character is played. The test passes if none of
                // the calls throws.
                SoundManager.Initialize(Game.Content);
                foreach (var character in new[] { "iris", "garvovex", "garvoto", "dorveren", "pelrano", "lansanix", "privetia" })
                {
                    foreach (var line in Enum.GetValues<Voicelines>())
                    {
                        SoundManager.Play(character, line);
                    }
                }
            });
        }
    }
}
