using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace HuntersAndPrey.Core
{
    /// <summary>
    ///     Camera Class for 2D camera use
    /// </summary>
    public class Camera
    {
        /// <summary>
        /// Zoom is clamped to the range 0.3 to 1 by the Zoom setter.
        /// </summary>
        private const    float   ZoomUpperLimit = 1f;
        private const    float   ZoomLowerLimit = 0.3f;

        private          Matrix  _transform;
        private readonly int     _viewportWidth;
        private readonly int     _viewportHeight;
        private          Vector2 _position;
        private          float   _zoom;
        private          float   _rotation;

        /// <summary>
        ///     Main method for this class
        /// </summary>
        /// <param name="viewport">View Frame of the game / map</param>
        /// <param name="worldWidth">max map width</param>
        /// <param name="worldHeight">max map height</param>
        /// <param name="initialZoom">initial zoom state of the map</param>
        public Camera(Viewport viewport, int worldWidth, int worldHeight, float initialZoom)
        {
            // The constructor stores initialZoom directly, so a starting value outside the 0.3 to
            // 1 range is not clamped until Zoom is set.
            _zoom          = initialZoom;
            _rotation      = 0;
            _position      = Vector2.Zero;
            _viewportWidth  = viewport.Width;
            _viewportHeight = viewport.Height;
        }

        #region Properties
        /// <summary>
        ///     Zoom of the map
        /// </summary>
        public float Zoom
        {
            get => _zoom;
            set
            {
                // The clamp keeps the scale factor positive and bounded, e.g. setting 0.1 yields
                // 0.3 and setting 2 yields 1.
                _zoom = value; 
                if (_zoom < ZoomLowerLimit) _zoom = ZoomLowerLimit;
                if (_zoom > ZoomUpperLimit) _zoom = ZoomUpperLimit;
            }
        }

        /// <summary>
        ///     the Position of the camera in the world
        /// </summary>
        public Vector2 Position
        {
            get => _position;
            set => _position = value;
        }

        /// <summary>
        ///     Rotation of the camera
        /// </summary>
        public float Rotation
        {
            get => _rotation;
            set => _rotation = value;
        }
        #endregion


        /// <summary>
        ///     Move the camera in the world
        /// </summary>
        /// <param name="amount">how much the camera should move</param>
        public void Move(Vector2 amount)
        {
            _position += amount;
        }

        /// <summary>
        ///     Here is the magic happening, transforms the map to the desired character
        /// </summary>
        /// <returns></returns>
        public Matrix GetTransformation()
        {
            // The order matters: move the world so the camera position is at the origin, rotate
            // and scale around that point, then shift by half the viewport so the camera position
            // lands at the screen centre. For example, with an 800x600 viewport the position ends
            // up at (400, 300).
            _transform =
                Matrix.CreateTranslation(new Vector3(-_position.X, -_position.Y, 0)) * //center the camera back to world position
                Matrix.CreateRotationZ(Rotation) * Matrix.CreateScale(new Vector3(Zoom, Zoom, 1)) *
                Matrix.CreateTranslation(new Vector3(_viewportWidth * 0.5f, _viewportHeight * 0.5f, 0));

            return _transform;
        }
    }
}
