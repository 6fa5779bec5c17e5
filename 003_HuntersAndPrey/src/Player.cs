/*
 * Controls the local player. Each Update moves it with W, A, S and D at Velocity pixels per
 * second, keeps its Hitbox on the new position and advances every projectile it owns. Callers add
 * projectiles through ShootProjectile and can pause, resume, remove or clear them, and drawing
 * still shows them after the player is dead. CollisionCheck reports a hit when any projectile's
 * transformed arrow tip lies inside the given enemy hitbox.
 */
using System.Collections.Generic;
using HuntersAndPrey.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace HuntersAndPrey
{
    public class Player : Core.GameObject
    {
        HashSet<Projectile> _projectiles;
        /// <summary>
        /// Working copy of Position, so each axis can be adjusted before the result is written back
        /// once.
        /// </summary>
        Vector2 _position;

        public Vector2 Velocity { get; set; }
        public string Voicepack { get; set; }
        public bool IsDead { get; set; } = false;

        public Player(Vector2 position, float rotation, Vector2 origin, SpriteEffects mirror, Vector2 scale,
            Texture2D model, Vector2 velocity) : base(
            position,
            rotation, origin, scale, model, mirror)
        {
            Velocity = velocity;
            _projectiles = new HashSet<Projectile>();
        }

        public Player(Vector2 position, float rotation, Vector2 origin, SpriteEffects mirror, Vector2 scale,
            Texture2D model, Vector2 velocity, Hitbox hitbox) : base(position, rotation, origin, scale, model, hitbox,
            mirror)
        {
            Velocity = velocity;
            _projectiles = new HashSet<Projectile>();
        }

        public void ShootProjectile(Projectile projectile)
        {
            _projectiles.Add(projectile);
        }

        public void DeleteProjectile(Projectile projectile)
        {
            _projectiles.Remove(projectile);
        }

        public override void Update(GameTime gameTime)
        {
            //Keyboard inputs
            _position = Position;
            if (Input.IsKeyDown(Keys.W))
            {
                // Scaled by elapsed seconds: with Velocity.Y at 300 and a 1/60 s frame, the player
                // moves 5 pixels. Holding W and S together cancels out, and diagonal movement
                // applies full speed on both axes.
                _position.Y -= Velocity.Y * (float) gameTime.ElapsedGameTime.TotalSeconds;
            }

            if (Input.IsKeyDown(Keys.S))
            {
                _position.Y += Velocity.Y * (float) gameTime.ElapsedGameTime.TotalSeconds;
            }

            if (Input.IsKeyDown(Keys.A))
            {
                _position.X -= Velocity.X * (float) gameTime.ElapsedGameTime.TotalSeconds;
            }

            if (Input.IsKeyDown(Keys.D))
            {
                _position.X += Velocity.X * (float) gameTime.ElapsedGameTime.TotalSeconds;
            }

            //Set positions
            Position = _position;
            // Keeps the hitbox's corners and arrow tip in step with the moved player, since the
            // Hitbox setter recomputes them.
            Hitbox.Position = Position;

            //Update Projectiles
            foreach (var p in _projectiles)
            {
                p.Update(gameTime);
            }

            base.Update(gameTime);
        }

        public void StopProjectile(Projectile projectile)
        {
            // Looks up the stored instance equal to the argument. An unknown projectile leaves _p
            // null, and nothing changes.
            _projectiles.TryGetValue(projectile, out var _p);
            if (_p != null)
            {
                _p.Moving = false;
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            foreach (var p in _projectiles)
            {
                p.Draw(spriteBatch);
            }

            // The projectiles above are drawn either way, so arrows already fired stay visible
            // after death.
            if (!IsDead)
            {
                base.Draw(spriteBatch);
            }
        }

        public void StopAllProjectiles()
        {
            foreach (var p in _projectiles)
            {
                StopProjectile(p);
            }
        }

        public void StartAllProjectiles()
        {
            foreach (var p in _projectiles)
            {
                StartProjectile(p);
            }
        }

        private void StartProjectile(Projectile projectile)
        {
            _projectiles.TryGetValue(projectile, out var _p);
            if (_p != null)
            {
                _p.Moving = true;
            }
        }

        public void DestroyProjectiles()
        {
            _projectiles.Clear();
        }

        /// <summary>
        /// Returns at the first projectile whose arrow tip hits; with no projectiles it returns
        /// false.
        /// </summary>
        public bool CollisionCheck(Hitbox enemyHitbox)
        {
            foreach (var p in _projectiles)
            {
                if (enemyHitbox.DetectCollision(p.Hitbox.ArrowTipTransformed))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
