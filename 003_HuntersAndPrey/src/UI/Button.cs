/*
 * A clickable rectangle the size of its texture, placed at Position, with optional text centered
 * on it. It is tinted gray while hovered and faded by a fixed alpha. Update hit-tests the raw
 * mouse position and raises Click on the frame the left button goes down, which depends on
 * Input.Update having run earlier in the same frame.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace HuntersAndPrey.UI
{
    public class Button : Component
    {
        SpriteFont _font;

        bool _isHovering;

        Texture2D _texture;

        float _alpha;

        public bool IsVisible { get; set; }
        public event EventHandler Click;
        public bool Clicked { get; private set; }
        public Color PenColor { get; set; }
        public Vector2 Position { get; set; }

        Rectangle Rectangle
        {
            get { return new Rectangle((int) Position.X, (int) Position.Y, _texture.Width, _texture.Height); }
        }

        public string Text { get; set; }

        public Button(Texture2D texture, SpriteFont font, float alpha, bool isVisible = true)
        {
            _texture = texture;
            _font = font;
            PenColor = Color.Black;
            _alpha = alpha;
            IsVisible = isVisible;
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            var colour = Color.White;
            if (_isHovering)
                colour = Color.Gray;
            if (IsVisible)
            {
                // Alpha multiplies the tint, so 0.5 draws the button half transparent.
                spriteBatch.Draw(_texture, Rectangle, colour * _alpha);

                if (!string.IsNullOrEmpty(Text))
                {
                    // Centers the text. A 200x60 rectangle at (100,50) with text measuring 80x20
                    // puts the text at (160,70).
                    var x = (Rectangle.X + (Rectangle.Width / 2)) - (_font.MeasureString(Text).X / 2);
                    var y = (Rectangle.Y + (Rectangle.Height / 2)) - (_font.MeasureString(Text).Y / 2);
                    spriteBatch.DrawString(_font, Text, new Vector2(x, y), PenColor * _alpha);
                }
            }
        }

        public override void Update(GameTime gameTime)
        {
            var mouseState = Mouse.GetState();
            // A 1x1 rectangle at the cursor turns the point test into a rectangle intersection.
            var mouseRectangle = new Rectangle(mouseState.X, mouseState.Y, 1, 1);

            _isHovering = false;

            if (mouseRectangle.Intersects(Rectangle))
            {
                _isHovering = true;
                if (Input.IsLeftMouseClicked())
                {
                    Click?.Invoke(this, new EventArgs());
                }
            }
        }
    }
}
