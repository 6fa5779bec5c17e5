/*
 * Represents another player as drawn locally: a game object with a name and a color. It also
 * carries counters and flags (LastSendNumber, ProtectionTimer, kills, voicepack) that callers read
 * and write, and it is no longer drawn once marked dead.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace HuntersAndPrey
{
    public class Enemy : Core.GameObject
    {
        //data
        public string Name { get; set; }
        public int LastSendNumber { get; set; }
        public double? ProtectionTimer { get; set; } = null;
        public int BattleRoyaleKills { get; set; } = 0;
        public bool IsDead { get; set; } = false;
        public Color Color { get; set; }
        public string Voicepack { get; set; } = null;
        public bool IsLoginVoicePending { get; set; } = false;

        public Enemy(string name, Vector2 position, float rotation, Vector2 origin, Vector2 scale, Texture2D model,
            SpriteEffects mirror, Color color) : base(position, rotation, origin, scale, model, mirror)
        {
            Name = name;
            LastSendNumber = 0;
            Color = color;
        }

        /// <summary>
        /// Builds the object without the base constructor's arguments. It is placed at zero with
        /// unit scale and no mirroring, and it takes the hitbox it is given.
        /// </summary>
        public Enemy(string name, Vector2 origin, Hitbox hitbox, Texture2D model, Color color)
        {
            Position = Vector2.Zero;
            Name = name;
            Origin = origin;
            LastSendNumber = 0;
            Hitbox = hitbox;
            Model = model;
            Scale = Vector2.One;
            Mirror = SpriteEffects.None;
            Color = color;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // A dead enemy keeps its data but is skipped when drawing.
            if (!IsDead)
            {
                base.Draw(spriteBatch);
            }
        }
    }
}
