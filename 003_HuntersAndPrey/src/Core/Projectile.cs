using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace HuntersAndPrey.Core
{
    /// <summary>
    ///     Projectile of the game
    /// </summary>
    public class Projectile : GameObject
    {
        #region Properties

        /// <summary> The objects moving speed </summary>
        public Vector2 Velocity { get; set; }

        /// <summary> Current Boolean if the object is irrotational or moving </summary>
        public bool Moving { get; set; }


        #endregion

        #region Constructors

        /// <summary>
        ///     Projectile Constructor with all Properties
        /// </summary>
        /// <param name="position"> The Projectiles position </param>
        /// <param name="rotation"> The Projectiles rotation </param>
        /// <param name="origin"> The Projectiles rotation center </param>
        /// <param name="scale"> The Projectiles size (to fit the graphic) </param>
        /// <param name="velocity"> The Projectiles moving speed </param>
        /// <param name="model"> The Projectiles model or texture</param>
        /// <param name="hitbox"> The Projectiles current hitbox </param>
        /// <param name="moving"> Initial Value if the projectile should move or not</param>
        /// <param name="mirror"> Initial Value if the texture should be mirrored </param>
        public Projectile(Vector2 position, float rotation, Vector2 origin, Vector2 scale, Vector2 velocity, 
            Texture2D model, Hitbox hitbox, bool moving = true, SpriteEffects mirror = SpriteEffects.None) : base(position, rotation, origin, scale, model, hitbox, mirror)
        {
            Velocity = velocity;
            Moving   = moving;
        }

        /// <summary>
        ///     Simple Projectile Constructor without values that aren't set
        /// </summary>
        /// <param name="position"> The Projectiles position </param>
        /// <param name="rotation"> The Projectiles rotation </param>
        /// <param name="origin"> The Projectiles rotation center </param>
        /// <param name="scale"> The Projectiles size (to fit the graphic) </param>
        /// <param name="velocity"> The Projectiles moving speed </param>
        /// <param name="model"> The Projectiles model or texture</param>
        /// <param name="moving"> Initial Value if the projectile should move or not</param>
        public Projectile(Vector2 position, float rotation, Vector2 origin, Vector2 scale, Vector2 velocity, 
            Texture2D model, bool moving = true) : base(position, rotation, origin, scale, model)
        {
            Velocity = velocity;
            Moving   = moving;
        }

        #endregion
        #region Methods
        /// <summary>
        ///     Basic update method of the Projectile object
        /// </summary>
        /// <param name="time"></param>
        public override void Update(GameTime time)
        {
            // This override does not call base.Update, so a projectile that is not moving never
            // syncs its hitbox here.
            if (Moving) LinearFlight(time);
        }

        /// <summary>
        ///     Move the object linearly along its velocity
        /// </summary>
        private void LinearFlight(GameTime time)
        {
            // Scaling by elapsed seconds makes Velocity a rate in units per second, so movement
            // does not depend on frame rate; e.g. a velocity of (300, 0) over 0.016 s moves about
            // 4.8 units.
            Position = Position + Velocity * (float) time.ElapsedGameTime.TotalSeconds;

            // The hitbox is moved in the same step so collisions use the new position.
            if (Hitbox != null) Hitbox.Position = Position;
        }

        #endregion
    }
}
