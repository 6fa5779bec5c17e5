/*
 * Shows a list of named, colored scores keyed by an identifier, drawn as rows over a translucent
 * black rectangle. Rows run highest score first unless OrderByNumber is off. The background
 * rectangle is recomputed only in the constructor and when an entry is added or removed, so it
 * grows and shrinks with the row count. Pressing P toggles whether anything is drawn.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace HuntersAndPrey.UI
{
    //Custom UI Component, because UI package from Monogame doesn't seem to provide what I need
    public class Scoreboard : Component
    {
        /// <summary>
        /// Keyed by identifier rather than display name, so two entries may share a name.
        /// </summary>
        Dictionary<string, Score> _score;
        Texture2D _background;
        Rectangle _scoreboard;
        public Vector2 Position { get; set; }
        public float Transparency { get; set; }
        public Vector2 Spacing { get; set; }
        public SpriteFont Font { get; set; }
        public float Width { get; set; }

        private bool _isVisible = true;

        public bool OrderByNumber { get; set; } = true;

        public Scoreboard(GraphicsDevice g, Vector2 position, SpriteFont font, float transparency, float width,
            Vector2 spacing)
        {
            _score = new Dictionary<string, Score>();
            Position = position;
            Font = font;
            Transparency = transparency;
            Width = width;
            Spacing = spacing;
            // A single black pixel, stretched over the background rectangle and tinted by
            // Transparency.
            _background = new Texture2D(g, 1, 1);
            _background.SetData(new[] {Color.Black});
            SetScoreboard();
        }

        /// <summary>
        /// A duplicate identifier is ignored, and the existing name, color and score are kept.
        /// </summary>
        public void Add(string identifier, string name, Color color, int score = 0)
        {
            if (!_score.ContainsKey(identifier))
            {
                _score.Add(identifier, new Score(color, score, name));
                SetScoreboard();
            }
        }

        public void Remove(string identifier)
        {
            if (_score.ContainsKey(identifier))
            {
                _score.Remove(identifier);
                SetScoreboard();
            }
        }

        /// <summary>
        /// Like GetName, GetColor, Increment and Decrement, this throws KeyNotFoundException for an
        /// unknown identifier.
        /// </summary>
        public int GetScore(string identifier)
        {
            return _score[identifier].Number;
        }

        public string GetName(string identifier)
        {
            return _score[identifier].Name;
        }

        public void Increment(string identifier, int value = 1)
        {
            _score[identifier].Number += value;
        }

        public void Decrement(string identifier, int value = 1)
        {
            _score[identifier].Number -= value;
        }

        /// <summary>
        /// Width adds side padding plus 65 pixels for the score column. Height is one line plus
        /// vertical spacing per entry, plus a bottom gap. With Width 200, Spacing (10,5), line
        /// spacing 20 and three entries, the box is 285 by 80. Later changes to Position, Width,
        /// Spacing or Font do not show until the next Add or Remove.
        /// </summary>
        private void SetScoreboard()
        {
            _scoreboard = new Rectangle((int) Position.X, (int) Position.Y,
                (int) (Width + 2 * Spacing.X + 65),
                (int) (_score.Count * (Font.LineSpacing + Spacing.Y) + Spacing.Y));
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (_isVisible)
            {
                spriteBatch.Draw(_background, _scoreboard, Color.Black * Transparency);
                int i = 0;
                if (OrderByNumber)
                {
                    // OrderByDescending is stable, so tied scores keep the dictionary's
                    // enumeration order.
                    foreach (var s in _score.OrderByDescending(x => x.Value.Number))
                    {
                        // Row i sits at Spacing.Y + (Spacing.Y + LineSpacing) * i, so with spacing
                        // 5 and line spacing 20 the rows start at 5, 30 and 55. Scores start 3 *
                        // Spacing.X + Width to the right.
                        spriteBatch.DrawString(Font, s.Value.Name,
                            Position + new Vector2(Spacing.X, Spacing.Y + (Spacing.Y + Font.LineSpacing) * i),
                            s.Value.Color);
                        spriteBatch.DrawString(Font, s.Value.Number.ToString(),
                            Position + new Vector2(Spacing.X + 2 * Spacing.X + Width,
                                Spacing.Y + (Spacing.Y + Font.LineSpacing) * i), s.Value.Color);
                        i++;
                    }
                }
                else
                {
                    foreach (var s in _score)
                    {
                        spriteBatch.DrawString(Font, s.Value.Name,
                            Position + new Vector2(Spacing.X, Spacing.Y + (Spacing.Y + Font.LineSpacing) * i),
                            s.Value.Color);
                        spriteBatch.DrawString(Font, s.Value.Number.ToString(),
                            Position + new Vector2(Spacing.X + 2 * Spacing.X + Width,
                                Spacing.Y + (Spacing.Y + Font.LineSpacing) * i), s.Value.Color);
                        i++;
                    }
                }
            }
        }

        public override void Update(GameTime gameTime)
        {
            // Toggles only on the frame P goes down, so holding it does not make the board
            // flicker.
            if (Input.IsKeySwitchedDown(Keys.P))
            {
                _isVisible = !_isVisible;
            }
        }

        public Color GetColor(string identifier)
        {
            return _score[identifier].Color;
        }

        /// <summary>
        /// Returns the number of entries on the board, whatever their state.
        /// </summary>
        public int NumberOfPlayersAlive()
        {
            return _score.Count;
        }

        class Score
        {
            public Score(Color color, int score, string name)
            {
                Color = color;
                Number = score;
                Name = name;
            }

            public Color Color { get; set; }
            public int Number { get; set; }
            public string Name { get; set; }
        }
    }
}
