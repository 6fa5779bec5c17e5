/*
 * Hosts the game loop. It sets up a full-screen back buffer, starts looping background music and
 * hands every Update and Draw to the current State, beginning with MenuState. States ask for a
 * switch through ChangeState, which takes effect at the start of the next Update. Closing the
 * window stops the music and disconnects the client held by GameState, if there is one.
 */
using System;
using HuntersAndPrey.States;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Client;
using Microsoft.Xna.Framework.Media;

namespace HuntersAndPrey
{
    public class Game1 : Game
    {
        private GraphicsDeviceManager _graphics;
        private SpriteBatch _spriteBatch;
        private State _currentState;
        private State _nextState;
        Color _helperColor = Color.DarkGreen;
        private Song _song;

        /// <summary>
        /// Only records the request, so a state can call this from inside its own Update without
        /// being replaced mid-frame.
        /// </summary>
        public void ChangeState(State state)
        {
            _nextState = state;
        }

        public Game1()
        {
            _graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
        }

        protected override void Initialize()
        {
            _graphics.PreferredBackBufferWidth = GraphicsDevice.DisplayMode.Width;
            // Leaves 100 pixels of height below the display resolution. For example, a display
            // 1080 pixels high gets a 980-pixel back buffer.
            _graphics.PreferredBackBufferHeight = GraphicsDevice.DisplayMode.Height - 100;
            _graphics.PreferMultiSampling = true;
            _graphics.IsFullScreen = true;
            _graphics.ApplyChanges();
            Input.Initialize();
            base.Initialize();
        }

        protected override void LoadContent()
        {
            _spriteBatch = new SpriteBatch(GraphicsDevice);
            _song = Content.Load<Song>("huntersandpreycomplete");
            MediaPlayer.Volume = 0.35f;
            MediaPlayer.Play(_song);
            MediaPlayer.IsRepeating = true;
            IsMouseVisible = true;
            _currentState = new MenuState(this, _graphics.GraphicsDevice, Content);
        }

        protected override void Update(GameTime gameTime)
        {
            // Refreshed before the state runs, so edge checks such as IsLeftMouseClicked compare
            // this frame with the previous one.
            Input.Update();

            if (_nextState != null)
            {
                _currentState = _nextState;
                _nextState = null;
            }

            _currentState.Update(gameTime);

            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(_helperColor);

            _currentState.Draw(gameTime, _spriteBatch);

            base.Draw(gameTime);
        }

        protected override void UnloadContent()
        {
        }

        protected override void OnExiting(Object sender, EventArgs args)
        {
            try
            {
                MediaPlayer.Stop();
                GameState._client?.ClientDisconnect();
            }
            finally
            {
                Exit();
            }
        }
    }
}
