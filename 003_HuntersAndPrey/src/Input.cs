/*
 * Keeps a per-frame snapshot of the keyboard and mouse so the rest of the game can ask both for
 * held state and for transitions. Update must run once per frame, after Initialize and before any
 * queries. It first copies the current snapshot into the memory fields and then polls the devices,
 * so "switched" and "clicked" checks compare this frame with the one before. All queries between
 * two Update calls see the same snapshot.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace HuntersAndPrey
{
    public static class Input
    {
        private static HashSet<Keys> _pressedKeys;
        private static HashSet<Keys> _pressedKeysMemory;

        /// <summary>
        /// Reading gives the position from the last Update. Writing moves the system cursor at
        /// once, but the getter only shows the new position after the next Update.
        /// </summary>
        public static Vector2 MousePosition
        {
            get => new Vector2(_mouseState.X, _mouseState.Y);
            set => Mouse.SetPosition((int)value.X, (int)value.Y);
        }

        private static MouseState _mouseMemory;
        private static KeyboardState _keyboardState;
        private static MouseState _mouseState;

        /// <summary>
        /// Must be called before the first Update, because RefreshMemory iterates _pressedKeys.
        /// </summary>
        public static void Initialize()
        {
            _pressedKeys = new HashSet<Keys>();
            _pressedKeysMemory = new HashSet<Keys>();
            _mouseState = new MouseState();
        }

        public static void Update()
        {
            // Must come before polling. In the other order, memory would equal the current frame
            // and every transition check would be false.
            RefreshMemory();
            _keyboardState = Keyboard.GetState();
            _mouseState = Mouse.GetState();
            _pressedKeys = _keyboardState.GetPressedKeys().ToHashSet();
        }

        private static void RefreshMemory()
        {
            _pressedKeysMemory.Clear();
            foreach (var key in _pressedKeys)
            {
                _pressedKeysMemory.Add(key);
            }

            _mouseMemory = _mouseState;
        }

        public static bool IsKeyDown(Keys key)
        {
            return _keyboardState.IsKeyDown(key);
        }

        public static bool IsKeyUp(Keys key)
        {
            return _keyboardState.IsKeyUp(key);
        }

        /// <summary>
        /// True only on the first frame a key is held: pressed now and absent from last frame's key
        /// set. Holding W for three frames gives true, false, false.
        /// </summary>
        public static bool IsKeySwitchedDown(Keys key)
        {
            return IsKeyDown(key) && !_pressedKeysMemory.Contains(key);
        }

        public static bool IsKeySwitchedUp(Keys key)
        {
            return IsKeyUp(key) && _pressedKeysMemory.Contains(key);
        }

        public static bool IsLeftMouseDown()
        {
            return _mouseState.LeftButton == ButtonState.Pressed;
        }

        public static bool IsRightMouseDown()
        {
            return _mouseState.RightButton == ButtonState.Pressed;
        }

        public static bool IsMiddleMouseDown()
        {
            return _mouseState.MiddleButton == ButtonState.Pressed;
        }

        public static bool IsLeftMouseUp()
        {
            return _mouseState.LeftButton == ButtonState.Released;
        }

        public static bool IsRightMouseUp()
        {
            return _mouseState.RightButton == ButtonState.Released;
        }

        public static bool IsMiddleMouseUp()
        {
            return _mouseState.MiddleButton == ButtonState.Released;
        }

        /// <summary>
        /// Press edge: down now and released at the previous Update.
        /// </summary>
        public static bool IsLeftMouseClicked()
        {
            return IsLeftMouseDown() && _mouseMemory.LeftButton == ButtonState.Released;
        }

        public static bool IsRightMouseClicked()
        {
            return IsRightMouseDown() && _mouseMemory.RightButton == ButtonState.Released;
        }

        public static bool IsMiddleMouseClicked()
        {
            return IsMiddleMouseDown() && _mouseMemory.MiddleButton == ButtonState.Released;
        }

        public static bool IsLeftMouseReleased()
        {
            return IsLeftMouseUp() && _mouseMemory.LeftButton == ButtonState.Pressed;
        }

        public static bool IsRightMouseReleased()
        {
            return IsRightMouseUp() && _mouseMemory.RightButton == ButtonState.Pressed;
        }

        public static bool IsMiddleMouseReleased()
        {
            return IsMiddleMouseUp() && _mouseMemory.MiddleButton == ButtonState.Pressed;
        }

        /// <summary>
        /// ScrollWheelValue is cumulative, so the direction comes from comparing it with last
        /// frame's value. Any increase, however large, counts as one up event.
        /// </summary>
        public static bool MouseWheelUp()
        {
            return _mouseState.ScrollWheelValue > _mouseMemory.ScrollWheelValue;
        }

        public static bool MouseWheelDown()
        {
            return _mouseState.ScrollWheelValue < _mouseMemory.ScrollWheelValue;
        }
    }
}
