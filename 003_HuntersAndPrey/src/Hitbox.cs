/*
 * Tracks a rotated rectangle and an arrow-tip point for a sprite without drawing anything. The
 * corners come from the position, the origin and fixed pixel offsets, and the arrow tip sits one
 * model width to the right of the position. Setting Origin or Position recomputes these
 * untransformed points and then reapplies Rotation, which scales and rotates them about the
 * position. DetectCollision instead tests a fixed axis-aligned box built from the offsets and
 * ignores rotation and scale.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace HuntersAndPrey
{
    public class Hitbox : Core.GameObject
    {
        /// <summary>
        /// Fixed pixel offsets added to each origin-adjusted corner; DetectCollision also takes its
        /// box size from them.
        /// </summary>
        private readonly Vector2 _corner1Offset = new Vector2(68, 42);
        private readonly Vector2 _corner2Offset = new Vector2(-78, 42);
        private readonly Vector2 _corner3Offset = new Vector2(68, -48);
        private readonly Vector2 _corner4Offset = new Vector2(-78, -48);
        private Vector2 _middlePoint;
        private Vector2 _corner1;
        private Vector2 _corner2;
        private Vector2 _corner3;
        private Vector2 _corner4;
        private float _rotation = 0;

        private readonly Texture2D _cornerTexture;

        private Vector2 _origin;
        private Vector2 _position;
        private Vector2 _scale;
        private Vector2 _arrowTip;

        private Vector2 _corner1Transformed;
        private Vector2 _corner2Transformed;
        private Vector2 _corner3Transformed;
        private Vector2 _corner4Transformed;

        public bool IsProjectile { get; set; }

        public Vector2 ArrowTipTransformed { get; private set; }

        public Vector2 Origin
        {
            get => _origin;
            set
            {
                _origin = value;
                // Reassigns Position with its own value only to rerun the corner and transform
                // recomputation.
                Position = _position;
            }
        }

        public Vector2 Position
        {
            get => _position;
            set
            {
                _position = value;

                _middlePoint = _position;
                _corner1 = _middlePoint + new Vector2(-_origin.X, -_origin.Y) + _corner1Offset;
                _corner2 = _middlePoint + new Vector2(_origin.X, -_origin.Y) + _corner2Offset;
                _corner3 = _middlePoint + new Vector2(-_origin.X, _origin.Y) + _corner3Offset;
                _corner4 = _middlePoint + new Vector2(_origin.X, _origin.Y) + _corner4Offset;

                // Needs Model to be set, so the constructors assign Model before they trigger this
                // setter through Origin.
                _arrowTip = _middlePoint + new Vector2(Model.Width, 0);

                // The Scale setter only stores the value. The Rotation assignment is what rebuilds
                // the transformed points using it.
                Scale = _scale;
                Rotation = _rotation;
            }
        }

        public float Rotation
        {
            get => _rotation;
            set
            {
                _rotation = value;

                // With XNA row vectors the product applies left to right: move the position to
                // zero, scale, rotate about Z, then move back, so points turn about the position.
                // For example, a corner 10 pixels right of the position, scaled by 2 and rotated
                // by π/2, ends up 20 pixels below it on screen.
                var transformationMatrix = Matrix.CreateTranslation(new Vector3(_position, 0f));
                var inverseTransformationMatrix = Matrix.Invert(transformationMatrix);
                var rotationMatrix = Matrix.CreateRotationZ(_rotation);
                var scaleMatrix = Matrix.CreateScale(_scale.X, _scale.Y, 0);

                _corner1Transformed = Vector2.Transform(_corner1, inverseTransformationMatrix * scaleMatrix *
                                                                  rotationMatrix * transformationMatrix);
                _corner2Transformed = Vector2.Transform(_corner2, inverseTransformationMatrix * scaleMatrix *
                                                                  rotationMatrix * transformationMatrix);
                _corner3Transformed = Vector2.Transform(_corner3, inverseTransformationMatrix * scaleMatrix *
                                                                  rotationMatrix * transformationMatrix);
                _corner4Transformed = Vector2.Transform(_corner4, inverseTransformationMatrix * scaleMatrix *
                                                                  rotationMatrix * transformationMatrix);
                ArrowTipTransformed = Vector2.Transform(_arrowTip, inverseTransformationMatrix * scaleMatrix *
                                                                   rotationMatrix * transformationMatrix);
            }
        }

        public Vector2 Scale
        {
            get => _scale;
            set => _scale = value;
        }

        public Hitbox(Vector2 position, float rotation, Vector2 origin, Vector2 scale, Texture2D model,
            Texture2D cornerTexture, bool isProjectile = false)
        {
            Model = model;
            _origin = origin;
            _position = position;
            _rotation = rotation;
            _scale = scale;
            // The fields are filled first, and then the Origin setter runs once to compute all the
            // corners and the arrow tip.
            Origin = _origin;
            _cornerTexture = cornerTexture;
            IsProjectile = isProjectile;
        }

        public Hitbox(Core.GameObject gameObject, Texture2D cornerTexture, bool isProjectile = false)
        {
            Model = gameObject.Model;
            _origin = gameObject.Origin;
            _position = gameObject.Position;
            _rotation = gameObject.Rotation;
            _scale = gameObject.Scale;

            Origin = _origin;
            _cornerTexture = cornerTexture;
            IsProjectile = isProjectile;
        }

        /// <summary>
        /// Leaves every field at its default; nothing is computed until a property is assigned.
        /// </summary>
        public Hitbox()
        {
        }

        public Hitbox(Vector2 position, Vector2 origin, Texture2D arrowTexture, float rotation, Texture2D pointTexture)
        {
            Model = arrowTexture;
            _origin = origin;
            _position = position;
            _rotation = rotation;
            _scale = Vector2.One;
            Origin = _origin;
            _cornerTexture = pointTexture;
        }

        /// <summary>
        /// An axis-aligned check with strict bounds that ignores Rotation and Scale. X must lie
        /// between Position.X + 68 - Origin.X and Position.X + 214 - Origin.X, and Y between
        /// Position.Y + 42 - Origin.Y and Position.Y + 182 - Origin.Y. With Position (100,100) and
        /// Origin (50,50) the box is X 118..264 and Y 92..232, and a point exactly on an edge does
        /// not count.
        /// </summary>
        public bool DetectCollision(Vector2 collisionPos)
        {
            return collisionPos.X <
                   Position.X + _corner1Offset.X + _corner1Offset.X - _corner2Offset.X - Origin.X &&
                   collisionPos.X > Position.X + _corner1Offset.X - Origin.X &&
                   collisionPos.Y < Position.Y + _corner1Offset.Y + _corner1Offset.Y - _corner3Offset.Y + 50 - Origin.Y &&
                   collisionPos.Y > Position.Y + _corner1Offset.Y - Origin.Y;
        }

        /// <summary>
        /// Draws nothing, so a hitbox is never visible even though it holds a corner texture.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
        }
    }
}
