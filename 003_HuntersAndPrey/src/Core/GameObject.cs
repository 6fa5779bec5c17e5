using HuntersAndPrey.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace HuntersAndPrey.Core
{
    /// <summary>
    ///     Clas that every in-game object inherits of
    /// </summary>
    public class GameObject
    {
        #region Properties

        /// <summary> Position of the object </summary>
        public Vector2 Position { get; set; }

        /// <summary> The Rotation of the object 0 degrees - 360 degrees </summary>
        public float Rotation { get; set; }

        /// <summary> The Point of rotation </summary>
        public Vector2 Origin { get; set; }

        /// <summary> Model the object has when drawn </summary>
        public Texture2D Model { get; set; }

        /// <summary> Object that describe the interaction with the environment </summary>
        public Hitbox Hitbox { get; set; }

        /// <summary> Value of mirroring the texture </summary>
        public SpriteEffects Mirror { get; set; }

        /// <summary> Value of scaling the texture (to fit the graphics) </summary>
        public Vector2 Scale { get; set; }
        #endregion

        #region Constructors



        #region GameObject Constructor with all Properties Set (same Values)

        /// <summary>
        ///     Constructor of the GameObject
        /// </summary>
        /// <param name="position"></param>
        /// <param name="rotation"></param>
        /// <param name="origin"></param>
        /// <param name="scale"></param>
        /// <param name="model"></param>
        /// <param name="mirror"></param>
        public GameObject(Vector2 position, float rotation, Vector2 origin, Vector2 scale, Texture2D model, SpriteEffects mirror)
        {
            // This overload leaves Hitbox null, so Draw and Update skip all hitbox handling for
            // the object.
            Position = position;
            Rotation = rotation;
            Origin   = origin;
            Scale    = scale;
            Model    = model;
            Mirror   = mirror;
        }

        /// <summary>
        ///     Constructor of the GameObject
        /// </summary>
        /// <param name="position"></param>
        /// <param name="rotation"></param>
        /// <param name="origin"></param>
        /// <param name="scale"></param>
        /// <param name="model"></param>
        /// <param name="hitbox"></param>
        /// <param name="mirror"></param>
        public GameObject(Vector2 position, float rotation, Vector2 origin, Vector2 scale, Texture2D model, Hitbox hitbox, SpriteEffects mirror)
        {
            Position    = position;
            Rotation    = rotation;
            Origin      = origin;
            Scale       = scale;
            Model       = model;
            Hitbox      = hitbox;
            Mirror      = mirror;
        }

        #endregion

        #region Initial GameObject Constructor

        /// <summary>
        ///     Constructor of the GameObject for the initial Values
        /// </summary>
        public GameObject()
        {
        }


        /// <summary>
        ///     Constructor of the GameObject without Mirror Value
        /// </summary>
        /// <param name="position"></param>
        /// <param name="rotation"></param>
        /// <param name="origin"></param>
        /// <param name="scale"></param>
        /// <param name="model"></param>
        protected GameObject(Vector2 position, float rotation, Vector2 origin, Vector2 scale, Texture2D model)
        {
            Position = position;
            Rotation = rotation;
            Origin   = origin;
            Scale    = scale;
            Model    = model;
        }

        #endregion

        #endregion


        /// <summary>
        ///     Basic draw method of the object
        /// </summary>
        /// <param name="spriteBatch"></param>
        public virtual void Draw(SpriteBatch spriteBatch)
        {
            // Rotation is passed to SpriteBatch, which expects radians.
            spriteBatch.Draw(Model, Position, null, Color.White, Rotation, Origin, Scale, Mirror, 0f);
            // The hitbox is drawn on top of the sprite whenever one is set.
            Hitbox?.Draw(spriteBatch);
        }


        /// <summary>
        ///     Basic update method of the object
        /// </summary>
        /// <param name="gameTime"></param>
        public virtual void Update(GameTime gameTime)
        {
            // Keeps the hitbox on the object; subclasses that override Update have to sync it
            // themselves.
            if (Hitbox != null) Hitbox.Position = Position;
        }
    }
}
