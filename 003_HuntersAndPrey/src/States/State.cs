using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace HuntersAndPrey.States
{
    /// <summary>
    ///     Abstract class that describes a game state
    /// </summary>
    public abstract class State
    {
        #region Methods

        /// <summary>
        ///     Draw method of the game state
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="spriteBatch"></param>
        public abstract void Draw(GameTime gameTime, SpriteBatch spriteBatch);

        /// <summary>
        ///     Update method of the game state
        /// </summary>
        /// <param name="gameTime"></param>
        public abstract void Update(GameTime gameTime);
        #endregion

        #region Fields

        /// <summary>
        /// Shared by every state so each one can load assets, read the viewport and switch states
        /// through the game.
        /// </summary>
        protected ContentManager _content;
        protected GraphicsDevice _graphicsDevice;
        protected Game1          _game;

        #endregion

        #region Constructor

        /// <summary>
        ///     State Constructor
        /// </summary>
        /// <param name="game"></param>
        /// <param name="graphicsDevice"></param>
        /// <param name="content"></param>
        public State(Game1 game, GraphicsDevice graphicsDevice, ContentManager content)
        {
            _game           = game;
            _graphicsDevice = graphicsDevice;
            _content        = content;
        }

        #endregion
    }
}
