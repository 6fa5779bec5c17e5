/*
 * Sets up a sandbox screen that shows one sprite-backed projectile with its hitbox, a test button
 * and a scoreboard filled with sample entries. The constructor loads every texture and font and
 * builds the components. Update turns the projectile and its hitbox together on A, exits on Escape
 * and forwards updates to the components. Draw clears to a flat colour and renders the projectile,
 * its hitbox and then the components in one sprite batch. Clicking the button replaces this state
 * with a new GameState.
 */
using HuntersAndPrey.Core;
using HuntersAndPrey.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;

namespace HuntersAndPrey.States
{
    public class TestState : State
    {
        private Texture2D _arrowTexture;
        private Texture2D _gizmoTexture;
        private Projectile _projectile;
        private Color _helperColor = Color.CornflowerBlue;
        private Texture2D _playerTexture;
        private List<Component> _components;

        public TestState(Game1 game, GraphicsDevice graphicsDevice, ContentManager content) : base(game, graphicsDevice, content)
        {
            _arrowTexture = content.Load<Texture2D>("Arrow");
            _gizmoTexture = content.Load<Texture2D>("Gizmo_green");
            _playerTexture = content.Load<Texture2D>("pixelarcher_finished");
            game.IsMouseVisible = true;

            // instantiate new projectile
            _projectile = new Projectile(
                new Vector2(500f,500f),
                0,
                new Vector2(_playerTexture.Width / 2f, _playerTexture.Height / 2f),
                 Vector2.One,
                 Vector2.Zero,
                _playerTexture,
                new Hitbox(),
                false,
                SpriteEffects.None
            );

            // The hitbox is built from the projectile itself, so the projectile must exist first;
            // the empty Hitbox passed to the constructor only fills the slot until this line
            // replaces it.
            _projectile.Hitbox = new Hitbox(_projectile, _gizmoTexture, false);

            //Creating components for the testState
            Texture2D buttonTexture = _content.Load<Texture2D>("Button/Basic_Button");
            SpriteFont fontButton = _content.Load<SpriteFont>("Controls/File");
            Button testButton = new Button(buttonTexture, fontButton, 0.5f, true)
            {
                Position = new Vector2(200, 200),
                Text = "Test transparency",
            };

            testButton.Click += ConnectGameButtonOnClick;

            // The scoreboard receives five sample entries with spread-out scores, including two
            // tied at zero.
            Scoreboard scoreboardTest = new Scoreboard(graphicsDevice, new Vector2(700, 200), fontButton, 0.5f, 200, new Vector2(20, 10));
            scoreboardTest.Add("Robin", "robin", Color.Orange, 100);
            scoreboardTest.Add("Casey", "casey", Color.Red, 1000);
            scoreboardTest.Add("Morgan", "morg", Color.Green, 10);
            scoreboardTest.Add("Quill", "quill", Color.Blue, 0);
            scoreboardTest.Add("Avery", "avery", Color.Purple, 0);

            _components = new List<Component>(new Component[] { testButton, scoreboardTest });
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            _graphicsDevice.Clear(_helperColor);

            // BackToFront orders sprites by layer depth rather than by the order of the Draw calls
            // below.
            spriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend);

            _projectile.Draw(spriteBatch);
            _projectile.Hitbox.Draw(spriteBatch);

            foreach (Component component in _components)
            {
                component.Draw(gameTime, spriteBatch);
            }

            spriteBatch.End();
        }

        public override void Update(GameTime gameTime)
        {
            if (Input.IsKeySwitchedDown(Keys.A))
            {
                // Both rotations get the same quarter turn so the hitbox stays aligned with the
                // sprite; four presses bring them back to the starting angle.
                _projectile.Rotation = _projectile.Rotation + (float) Math.PI/2;
                _projectile.Hitbox.Rotation = _projectile.Hitbox.Rotation + (float) Math.PI/2;
            }
            

            if (Input.IsKeyDown(Keys.Escape))
            {
                _game.Exit();
            }
            
            foreach (Component component in _components)
            {
                component.Update(gameTime);
            }
        }

        private void ConnectGameButtonOnClick(object sender, EventArgs e)
        {
            // The new GameState is given this state's game, graphics device and content manager.
            _game.ChangeState(new GameState(_game, _graphicsDevice, _content));
        }
    }
}
