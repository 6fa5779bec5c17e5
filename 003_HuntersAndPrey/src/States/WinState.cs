/*
 * Shows the end-of-match screen. It plays a victory voice line once, draws a scaled forest
 * background with translucent panels behind the logo and the result text, and announces the
 * winner, whose name and score come from the scoreboard handed in by the caller. That same
 * scoreboard object is added to the component list next to a Continue button, so it is drawn and
 * updated here. Clicking Continue switches to a new MenuState, and Escape exits the game.
 */
using HuntersAndPrey.Core;
using HuntersAndPrey.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;

namespace HuntersAndPrey.States
{
    public class WinState : State
    {
        private Scoreboard _scoreboard;

        List<UI.Component> _components;

        string _gamemode;
        string _winner;

        SpriteFont _font;
        string _winningEndpoint;

        Texture2D _background;
        float _scaleX;
        float _scaleY;

        Texture2D _backgroundOverlay;

        Rectangle _sizeOfTextFrame;

        Texture2D _logo;
        Rectangle _logoBackground;

        public WinState(Game1 game, GraphicsDevice graphicsDevice, ContentManager content, string gamemode, Scoreboard scoreboard, string winningEndpoint, string voicepack) : base(game, graphicsDevice, content)
        {
            SoundManager.Play(voicepack, Voicelines.Victory);
            
            // Only the exact, case-sensitive string "deathmatch" gives "Deathmatch"; any other
            // value, null included, becomes "Battle Royale", and Draw picks its message by the
            // capitalised name.
            _gamemode = Equals(gamemode, "deathmatch") ? "Deathmatch" : "Battle Royale";

            _scoreboard = scoreboard;
            _winningEndpoint = winningEndpoint;
            // The winner's name is looked up once here, while the score shown in Draw is read from
            // the scoreboard every frame.
            _winner = _scoreboard.GetName(winningEndpoint);

            _background = content.Load<Texture2D>("pixelforest");

            // Separate scale factors stretch the background to fill the viewport even if its
            // aspect ratio differs; a 1920-wide viewport with a 960-wide image gives _scaleX = 2.
            _scaleX = (float)_graphicsDevice.Viewport.Width / _background.Width;
            _scaleY = (float)_graphicsDevice.Viewport.Height / _background.Height;

            // A single white pixel, stretched over rectangles in Draw, makes the translucent
            // panels.
            _backgroundOverlay = new Texture2D(graphicsDevice, 1, 1);
            _backgroundOverlay.SetData(new Color[] { Color.White });

            // A full-width band 200 pixels tall centred on the screen; for a height of 1080 it
            // spans y 440 to 640.
            _sizeOfTextFrame = new Rectangle(0, _graphicsDevice.Viewport.Height/2 - 100, _graphicsDevice.Viewport.Width, 200);

            _logo = content.Load<Texture2D>("logo");
            // The panel is 100 pixels wider than the logo and centred; with a 1920-wide viewport
            // and a 600-wide logo it runs from x 610 to 1310.
            _logoBackground = new Rectangle(_graphicsDevice.Viewport.Width / 2 - _logo.Width / 2 - 50, 125, _logo.Width + 100, _logo.Height - 210);

            game.IsMouseVisible = true;

            _components = new List<Component>();

            // save textures in var
            var buttonTexture = _content.Load<Texture2D>("Button/newButton");

            _font = _content.Load<SpriteFont>("Controls/File");

            Button connectGameButton = new Button(buttonTexture, _font, 1f, true)
            {
                Position = new Vector2(_graphicsDevice.Viewport.Width / 2f - buttonTexture.Width / 2f, _graphicsDevice.Viewport.Height / 2f - buttonTexture.Height / 2f + 300),
                Text = "Continue",
            };

            connectGameButton.Click += ConnectGameButtonOnClick;

            // add all components to componentsList

            _components.Add(connectGameButton);
            _components.Add(_scoreboard);
        }

        private void ConnectGameButtonOnClick(object sender, EventArgs e)
        {
            _game.ChangeState(new MenuState(_game, _graphicsDevice, _content));
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // Deferred keeps the order of the calls below: background, panels, logo, components, text.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);

            // The whole image, scaled to the viewport.
            spriteBatch.Draw(_background, Vector2.Zero, null, Color.White, 0, new Vector2(0, 0), new Vector2(_scaleX, _scaleY), SpriteEffects.None, 0);

            // Multiplying white by 0.65 scales every channel, giving a partly transparent white
            // wash under alpha blending.
            spriteBatch.Draw(_backgroundOverlay, _sizeOfTextFrame, Color.White * 0.65f);
            spriteBatch.Draw(_backgroundOverlay, _logoBackground, Color.White * 0.65f);

            // The origin at the logo's top middle centres it on the top edge, and it reuses the
            // background's scale factors.
            spriteBatch.Draw(_logo, new Vector2(_graphicsDevice.Viewport.Width / 2f, 0),
                null, Color.White, 0, new Vector2(_logo.Width/2f, 0), new Vector2(_scaleX, _scaleY), SpriteEffects.None, 0);

            foreach (Component component in _components)
            {
                component.Draw(gameTime, spriteBatch);
            }

            if (Equals(_gamemode, "Deathmatch"))
            {
                spriteBatch.DrawString(_font, "The " + _gamemode + " winner is " + _winner + " with " + _scoreboard.GetScore(_winningEndpoint) + " points!", 
                    new Vector2(_graphicsDevice.Viewport.Width / 2f - 160,  _graphicsDevice.Viewport.Height / 2f), Color.Black);
            }
            else
            {
                spriteBatch.DrawString(_font, _winner + " achieved the sweet victory royale!",
                    new Vector2(_graphicsDevice.Viewport.Width / 2f - 145, _graphicsDevice.Viewport.Height / 2f), Color.Black);
            }
            spriteBatch.End();
        }

        public override void Update(GameTime gameTime)
        {
            // exit the game
            if (Input.IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Escape))
            {
                _game.Exit();
            }

            // update each component
            foreach (Component component in _components)
            {
                component.Update(gameTime);
            }
        }
    }
}
