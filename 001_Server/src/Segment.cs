/*
 * Models one typed segment of a datagram and converts it to and from bytes. The typed constructors
 * build outgoing segments and pack their payload into Message as text, such as x|y for vectors or
 * name/endpoint/color/ for logins. The byte-array constructor reads one segment at an offset and
 * reports where the next one begins, and GetDataStream writes the same layout back. Every segment
 * starts with its identifier as a four-byte integer, followed by a payload whose form depends on
 * that identifier. TryGetVector, GetColor, GetName and GetEndpoint unpack the text payloads again.
 */
using Microsoft.Xna.Framework;
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;

namespace Server
{
    public class Segment
    {
        private string _message;
        /// <summary>
        /// UTF-8 byte count of Message, which GetDataStream writes as the length prefix. Only the
        /// setter's non-empty branch assigns it.
        /// </summary>
        private int _messageLength;

        public DataIdentifier DataIdentifier { get; set; }

        public string Message
        {
            get => _message;
            private set
            {
                // Null and empty strings are both stored as null, so no segment keeps an empty
                // message.
                if (!string.IsNullOrEmpty(value))
                {
                    _message = value;
                    // This is a byte count, not a character count, because the prefix must match
                    // the UTF-8 span the reader decodes. For example, é is one character but two
                    // bytes.
                    _messageLength = Encoding.UTF8.GetByteCount(value);
                }
                else
                {
                    _message = null;
                }
            }
        }

        public bool IsFlipped { get; set; }
        public int SendNumber { get; set; }

        /// <summary>
        /// A segment with the Null identifier and no payload. GetDataStream does not accept this
        /// identifier.
        /// </summary>
        public Segment()
        {
            DataIdentifier = DataIdentifier.Null;
            Message = null;
        }

        /// <summary>
        /// A counter segment. Its only payload is the integer, serialized as four bytes after the
        /// identifier.
        /// </summary>
        public Segment(int sendNumber)
        {
            DataIdentifier = DataIdentifier.Counter;
            Message = null;
            SendNumber = sendNumber;
        }

        /// <summary>
        /// Builds text-carrying segments and the payload-free Logout and Gamestart segments. Any
        /// other identifier leaves the segment at the default Null identifier with no message.
        /// </summary>
        public Segment(string message, DataIdentifier dataIdentifier)
        {
            if (dataIdentifier.Equals(DataIdentifier.Login) ||
                dataIdentifier.Equals(DataIdentifier.ArrowKill) ||
                dataIdentifier.Equals(DataIdentifier.GamemodeInfo) ||
                dataIdentifier.Equals(DataIdentifier.SweetVictory) ||
                dataIdentifier.Equals(DataIdentifier.Voicepack))
            {
                DataIdentifier = dataIdentifier;
                Message = message;
            }
            else if (dataIdentifier.Equals(DataIdentifier.Logout)) 
            {
                DataIdentifier = dataIdentifier;
                Message = null;
            } else if (dataIdentifier.Equals(DataIdentifier.Gamestart))
            {
                DataIdentifier = dataIdentifier;
                Message = null;
            }
        }

        /// <summary>
        /// PlayerFlip carries a single bool, serialized as one byte.
        /// </summary>
        public Segment(bool isFlipped)
        {
            DataIdentifier = DataIdentifier.PlayerFlip;
            IsFlipped = isFlipped;
            Message = null;
        }
        /// <summary>
        /// The message is the endpoint's text form, as used for the Identifier segments that mark
        /// whose queued segments follow in a frame. Other identifiers leave the segment at Null.
        /// </summary>
        public Segment(EndPoint clientEndpoint, DataIdentifier dataIdentifier)
        {
            if (dataIdentifier.Equals(DataIdentifier.ForeignLogout) ||
                dataIdentifier.Equals(DataIdentifier.Identifier) ||
                dataIdentifier.Equals(DataIdentifier.SweetVictory))
            {
                DataIdentifier = dataIdentifier;
                Message = clientEndpoint.ToString();
            }
        }
        public Segment(EndPoint clientEndpoint, string name, Color color, DataIdentifier dataIdentifier)
        {
            if (dataIdentifier.Equals(DataIdentifier.AcceptLogin) || 
                dataIdentifier.Equals(DataIdentifier.ForeignLogin))
            {
                DataIdentifier = dataIdentifier;
                // The fields are separated and terminated by '/', which GetName, GetEndpoint and
                // GetColor split on. color.ToString() produces the text that GetColor parses back.
                Message = name + "/" + clientEndpoint.ToString() + "/" + color.ToString() + "/";
            }
        }

        public Segment(Vector2 vector, DataIdentifier dataIdentifier)
        {
            if (dataIdentifier.Equals(DataIdentifier.Projectile))
            {
                DataIdentifier = dataIdentifier;
                // Invariant culture keeps '.' as the decimal separator on any locale, so
                // TryGetVector can parse the text. For example, (12.5, -3) becomes 12.5|-3.
                Message = vector.X.ToString(CultureInfo.InvariantCulture) + "|" + vector.Y.ToString(CultureInfo.InvariantCulture);
            }
            else if (dataIdentifier.Equals(DataIdentifier.Position)
                || dataIdentifier.Equals(DataIdentifier.Spawnposition))
            {
                DataIdentifier = dataIdentifier;
                Message = vector.X.ToString(CultureInfo.InvariantCulture) + "|" + vector.Y.ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Reads a single segment from the byte array starting at the given offset
        /// </summary>
        public Segment(byte[] dataStream, int offset, out int newOffset)
        {
            try
            {
                // Reads the identifier in the machine's byte order, the same order GetDataStream
                // writes. If this read throws, DataIdentifier keeps its default Null.
                DataIdentifier = (DataIdentifier)BitConverter.ToInt32(dataStream, offset);

                offset += 4;

                switch (DataIdentifier)
                {
                    // A zero identifier, as in the zero-filled tail of a server-built frame,
                    // consumes only its four bytes.
                    case DataIdentifier.Null:
                        Message = null;
                        break;
                    case DataIdentifier.Counter:
                        SendNumber = BitConverter.ToInt32(dataStream, offset);
                        this.Message = null;
                        offset += 4;
                        break;
                    case DataIdentifier.Identifier:
                    case DataIdentifier.Login:
                    case DataIdentifier.AcceptLogin:
                    case DataIdentifier.ForeignLogin:
                    case DataIdentifier.ForeignLogout:
                    case DataIdentifier.Position:
                    case DataIdentifier.Projectile:
                    case DataIdentifier.ArrowKill:
                    case DataIdentifier.GamemodeInfo:
                    case DataIdentifier.Spawnposition:
                    case DataIdentifier.SweetVictory:
                    case DataIdentifier.Voicepack:
                        // Length-prefixed UTF-8 text. For a Position message 10|20 at offset 0:
                        // the identifier uses bytes 0-3, the length 5 uses bytes 4-7 and the text
                        // uses bytes 8-12. newOffset then becomes 13.
                        int length = BitConverter.ToInt32(dataStream, offset);
                        Message = Encoding.UTF8.GetString(dataStream, 4 + offset, length);
                        offset += 4 + length;
                        break;
                    case DataIdentifier.PlayerFlip:
                        // One byte, matching BitConverter.GetBytes(bool) in GetDataStream.
                        IsFlipped = BitConverter.ToBoolean(dataStream, offset);
                        offset++;
                        break;
                    case DataIdentifier.Logout:
                    case DataIdentifier.Gamestart:
                        this.Message = null;
                        break;
                    default:
                        // The catch below logs this exception. The four identifier bytes are
                        // already counted, so a caller that keeps reading resumes after them.
                        throw new Exception($"Dataidentifier not supported: {DataIdentifier}");
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                Console.WriteLine("ArgumentOutOfRangeException");
            }
            catch (Exception e)
            {
                Console.WriteLine("Failed to convert the specified part of the incoming byte array to a single segment: " + e);
            }
            finally
            {
                // Runs on both success and failure, so newOffset points past whatever was
                // consumed. After a failure, that may be only the identifier or nothing at all.
                newOffset = offset;
            }
        }

        /// <summary>
        /// Writes the layout that the byte-array constructor reads: the identifier, then the
        /// payload for that identifier. Null and any other unlisted identifier throw.
        /// </summary>
        public byte[] GetDataStream()
        {
            byte[] dataStream;
            switch (DataIdentifier)
            {
                case DataIdentifier.Identifier:
                case DataIdentifier.Login:
                case DataIdentifier.AcceptLogin:
                case DataIdentifier.ForeignLogin:
                case DataIdentifier.ForeignLogout:
                case DataIdentifier.Position:
                case DataIdentifier.Projectile:
                case DataIdentifier.ArrowKill:
                case DataIdentifier.GamemodeInfo:
                case DataIdentifier.Spawnposition:
                case DataIdentifier.SweetVictory:
                case DataIdentifier.Voicepack:
                    // The prefix is the stored UTF-8 byte count. For example, the message Ana
                    // gives 4 + 4 + 3 = 11 bytes.
                    dataStream = BitConverter.GetBytes((int)DataIdentifier).Concat(BitConverter.GetBytes(this._messageLength)).Concat(Encoding.UTF8.GetBytes(Message)).ToArray();
                    break;
                case DataIdentifier.PlayerFlip:
                    dataStream = BitConverter.GetBytes((int)DataIdentifier).Concat(BitConverter.GetBytes(IsFlipped)).ToArray();
                    break;
                case DataIdentifier.Logout:
                case DataIdentifier.Gamestart:
                    // Payload-free segments are just the four identifier bytes.
                    dataStream = BitConverter.GetBytes((int)DataIdentifier);
                    break;
                case DataIdentifier.Counter:
                    dataStream = BitConverter.GetBytes((int)DataIdentifier).Concat(BitConverter.GetBytes(SendNumber)).ToArray();
                    break;
                default:
                    throw new Exception($"Dataidentifier not supported: {DataIdentifier}");

            }
            return dataStream;
        }

        /// <summary>
        /// Shows the message length only for Login, Position and Projectile. Every other text
        /// segment shows its message alone.
        /// </summary>
        public override string ToString()
        {
            if (DataIdentifier.Equals(DataIdentifier.Login)
                || DataIdentifier.Equals(DataIdentifier.Position)
                || DataIdentifier.Equals(DataIdentifier.Projectile))
            {
                return "Segment Identifier: " + DataIdentifier + 
                    "; Message Length: " + _messageLength + 
                    "; Message: " + Message;
            }
            else if (DataIdentifier.Equals(DataIdentifier.Counter))
            {
                return "Segment Identifier: " + DataIdentifier +
                    "; Number: " + SendNumber;
            }
            else if (DataIdentifier.Equals(DataIdentifier.PlayerFlip)) 
            {
                return "Segment Identifier: " + DataIdentifier +
                    "; Is player flipped: " + IsFlipped;
            }
            else
            {
                return "Segment Identifier: " + DataIdentifier +
                    "; Message: " + Message;
            }
        }

        /// <summary>
        /// Returns the description only when the segment has the given identifier, and an empty
        /// string otherwise. This lets a caller log a single kind of segment.
        /// </summary>
        public string ToString(DataIdentifier dataIdentifier)
        {
            if (DataIdentifier.Equals(dataIdentifier))
            {
                return ToString();
            }
            else
            {
                return string.Empty;
            }
        }


        /// <summary>
        /// Parses x|y for Projectile, Position and Spawnposition; for example, 12.5|-3 gives (12.5,
        /// -3). Other identifiers, or text that does not parse, give Vector2.Zero and false.
        /// </summary>
        public bool TryGetVector(out Vector2 vector)
        {
            string[] split = Message.Split('|');
            try
            {
                if (DataIdentifier.Equals(DataIdentifier.Projectile))
                {
                    vector = new Vector2(float.Parse(split[0], CultureInfo.InvariantCulture), float.Parse(split[1], CultureInfo.InvariantCulture));
                    return true;
                }

                else if (DataIdentifier.Equals(DataIdentifier.Position)
                    || DataIdentifier.Equals(DataIdentifier.Spawnposition))
                {
                    vector = new Vector2(float.Parse(split[0], CultureInfo.InvariantCulture), float.Parse(split[1], CultureInfo.InvariantCulture));
                    return true;
                }
                else
                {
                    vector = Vector2.Zero;
                    return false;
                }
            }
            catch
            {
                vector = Vector2.Zero;
                return false;
            }
        }

        /// <summary>
        /// Parses the third '/' field of a login message in the form {R:255 G:0 B:0 A:255}. Here R
        /// is at index 1 and G at index 7, so R's digits start at 3 and run 7 - 1 - 3 = 3
        /// characters, giving 255. The 3 subtracted covers the two-character label and the space
        /// before the next label.
        /// </summary>
        public Color GetColor()
        {
            var mesSplit = Message.Split('/');
            var startR = mesSplit[2].IndexOf('R');
            var startG = mesSplit[2].IndexOf('G');
            var startB = mesSplit[2].IndexOf('B');
            var startA = mesSplit[2].IndexOf('A');

            var r = int.Parse(mesSplit[2].Substring(startR + 2, startG - startR - 3));
            var g = int.Parse(mesSplit[2].Substring(startG + 2, startB - startG - 3));
            var b = int.Parse(mesSplit[2].Substring(startB + 2, startA - startB - 3));
            // Alpha subtracts only 2 because the closing brace follows its digits directly, with
            // no space in between.
            var a = int.Parse(mesSplit[2].Substring(startA + 2, mesSplit[2].IndexOf('}') - startA - 2));

            return new Color(r, g, b, a);
        }

        public string GetName()
        {
            // The text before the first '/', which is the name field of a login message.
            return Message.Substring(0, Message.IndexOf('/'));
        }
        public string GetEndpoint()
        {
            // The second '/' field, which is the endpoint text written by the login constructor.
            return Message.Split('/')[1];
        }
    }
}
