using System;
using System.Collections.Generic;
using HuntersAndPrey.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace HuntersAndPrey.States
{
    /// <summary>
    ///     Main Menu of the game.
    /// </summary>
    public class MenuState : State
    {
        #region Fields
        
        private Texture2D              _background;          //Image in the background
        private Texture2D              _backgroundOverlay;   //overlay for the logo background
        private Texture2D              _logo;                //Logo of the Game

        private List<Component>        _components;          //List of menu components

        private Rectangle              _logoBackground;      //Background of the logo
        private float                  _scaleX;              //image scale of the x-axis (cover the whole screen)
        private float                  _scaleY;              //image scale of the y-axis (cover the whole screen)

        #endregion

        #region Constructor


        /// <summary>
        ///     Main method of the main menu
        /// </summary>
        /// <param name="game"></param>
        /// <param name="graphicsDevice"></param>
        /// <param name="content"></param>
        public MenuState(Game1 game, GraphicsDevice graphicsDevice, ContentManager content) : base(game, graphicsDevice, content)
        {
            _background      = content.Load<Texture2D>("pixelforest");

            _logo            = content.Load<Texture2D>("logo");
            // Scale factors stretch the background image to the viewport, e.g. a 1920-wide
            // viewport over a 640-wide image gives _scaleX = 3; the cast to float keeps the
            // fraction that integer division would drop.
            _scaleX          = (float)graphicsDevice.Viewport.Width / _background.Width;
            _scaleY          = (float)graphicsDevice.Viewport.Height / _background.Height;

            // A 1x1 white texture that can be stretched to any rectangle and tinted at draw time,
            // so no overlay image has to be loaded.
            _backgroundOverlay = new Texture2D(graphicsDevice, 1, 1);
            _backgroundOverlay.SetData(new[] { Color.White });

            var buttonTexture = _content.Load<Texture2D>("Button/newButton");
            var buttonFont    = _content.Load<SpriteFont>("Controls/File");

            // The buttons are centred horizontally by subtracting half the texture width;
            // vertically they sit 50 above, 50 below and 150 below the screen middle.
            var connectGameButton = new Button(buttonTexture, buttonFont, 1f, true)
            {
                Position = new Vector2(graphicsDevice.Viewport.Width / 2f - buttonTexture.Width / 2f, graphicsDevice.Viewport.Height / 2f - 50),
                Text     = "Connect"
            };
            connectGameButton.Click += ConnectGameButtonOnClick;

            var testButton = new Button(buttonTexture, buttonFont, 1f, true)
            {
                Position = new Vector2(graphicsDevice.Viewport.Width / 2f - buttonTexture.Width / 2f, graphicsDevice.Viewport.Height / 2f + 50),
                Text     = "Test"
            };
            testButton.Click += TestButtonOnClick;

            var quitGameButton = new Button(buttonTexture, buttonFont, 1f, true)
            {
                Position = new Vector2(graphicsDevice.Viewport.Width / 2f - buttonTexture.Width / 2f, graphicsDevice.Viewport.Height / 2f + 150),
                Text     = "Quit Game"
            };
            quitGameButton.Click += QuitGameButtonOnClick;

            // Draw and Update walk this list in order, so a button added here is drawn and updated
            // without further wiring.
            _components = new List<Component>
            {
                connectGameButton,
                testButton,
                quitGameButton
            };

            // The logo backdrop is 50 pixels wider than the logo on each side and 210 pixels
            // shorter than the logo, starting 125 pixels from the top.
            _logoBackground = new Rectangle(graphicsDevice.Viewport.Width / 2 - _logo.Width / 2 - 50, 125, _logo.Width + 100, _logo.Height - 210);
        }

        /// <summary>
        ///     Method when the quit game button is pressed
        /// </summary>
        /// <param name="sender">button object</param>
        /// <param name="e">event handler args</param>
        private void QuitGameButtonOnClick(object sender, EventArgs e)
        {
            _game.Exit();
        }

        /// <summary>
        ///     OnClick method of the test button
        /// </summary>
        /// <param name="sender">button object</param>
        /// <param name="e">event handler args</param>
        private void TestButtonOnClick(object sender, EventArgs e)
        {
            _game.ChangeState(new TestState(_game, _graphicsDevice, _content));
        }

        /// <summary>
        ///     OnClick method of the connect game button
        /// </summary>
        /// <param name="sender">button object</param>
        /// <param name="e">event handler args</param>
        private void ConnectGameButtonOnClick(object sender, EventArgs e)
        {
            _game.ChangeState(new GameState(_game, _graphicsDevice, _content));
        }



        #endregion

        #region Extended Methods



        /// <summary>
        ///     Draw the Full Item
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="spriteBatch"></param>
        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            spriteBatch.Begin();

            // The whole image, scaled to the viewport.
            spriteBatch.Draw(_background, Vector2.Zero, null, Color.White, 0f, Vector2.Zero, new Vector2(_scaleX, _scaleY),
                SpriteEffects.None, 0f);
            // Multiplying White by 0.65 gives a 65% opaque white panel behind the logo.
            spriteBatch.Draw(_backgroundOverlay, _logoBackground, Color.White * 0.65f);

            // The origin sits at the top centre of the logo, so placing it at half the viewport
            // width centres it horizontally; it reuses the background scale factors.
            spriteBatch.Draw(_logo, new Vector2(_graphicsDevice.Viewport.Width / 2f, 0), null, Color.White, 0f, new Vector2(_logo.Width / 2f, 0)
                , new Vector2(_scaleX, _scaleY), SpriteEffects.None, 0f);
            foreach (var component in _components) component.Draw(gameTime, spriteBatch);

            spriteBatch.End();
        }

        /// <summary>
        ///     Update method of the main menu
        /// </summary>
        /// <param name="gameTime">current game time</param>
        public override void Update(GameTime gameTime)
        {
            // Escape exits straight from the menu, before the buttons get their update for this
            // frame.
            if (Input.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Escape)) _game.Exit();
            foreach (var component in _components) component.Update(gameTime);
        }

        #endregion
    }
}
