/*
 * Checks Segment's wire format without a network. A mixed batch of eight segments is serialized
 * with GetDataStream, packed back to back into one buffer and read back with the offset
 * constructor, and identifiers, messages and decoded values are compared. The other tests read
 * name, endpoint and colour from a login segment and check that an identifier GetDataStream does
 * not support throws.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Microsoft.Xna.Framework;
using Server;
using Xunit;

namespace HuntersAndPrey.Tests
{
    public class ProtocolTests
    {
        [Fact]
        public void EverySegmentOfABatchReadsBackFromTheDatagram()
        {
            var sent = new List<Segment>
            {
                new Segment(42),
                new Segment(new Vector2(12.5f, -300.25f), DataIdentifier.Position),
                new Segment("lansanix", DataIdentifier.Voicepack),
                new Segment(true),
                new Segment(new Vector2(0.6f, -0.8f), DataIdentifier.Projectile),
                new Segment("127.0.0.1:40001", DataIdentifier.ArrowKill),
                new Segment(string.Empty, DataIdentifier.Gamestart),
                new Segment("placeholder", DataIdentifier.SweetVictory)
            };
            // Packed back to back into one 4096-byte datagram, as Client.Send packs a batch.
            var datagram = new byte[4096];
            // This is the write cursor: each segment starts where the previous one's bytes ended.
            var position = 0;
            foreach (var segment in sent)
            {
                var bytes = segment.GetDataStream();
                Buffer.BlockCopy(bytes, 0, datagram, position, bytes.Length);
                position += bytes.Length;
            }

            var read = new List<Segment>();
            var offset = 0;
            Segment next;
            // The offset constructor reports through its out parameter where the next segment
            // begins. Reading stops at the first segment that comes back as DataIdentifier.Null,
            // which the unused tail of the buffer must produce, or the loop would run past the
            // eight segments.
            while ((next = new Segment(datagram, offset, out offset)).DataIdentifier != DataIdentifier.Null)
            {
                read.Add(next);
            }

            Assert.Equal(sent.Count, read.Count);
            for (var i = 0; i < sent.Count; i++)
            {
                Assert.Equal(sent[i].DataIdentifier, read[i].DataIdentifier);
                Assert.Equal(sent[i].Message, read[i].Message);
            }
            // The counter, position, flip and direction values are checked as decoded values,
            // beyond their message strings.
            Assert.Equal(42, read[0].SendNumber);
            Assert.True(read[1].TryGetVector(out var where));
            Assert.Equal(new Vector2(12.5f, -300.25f), where);
            Assert.True(read[3].IsFlipped);
            Assert.True(read[4].TryGetVector(out var direction));
            Assert.Equal(new Vector2(0.6f, -0.8f), direction);
            // A voicepack's text does not parse as a vector.
            Assert.False(read[2].TryGetVector(out _));
        }

        [Fact]
        public void NameEndpointAndColourReadBackFromALoginMessage()
        {
            var endpoint = new IPEndPoint(IPAddress.Parse("127.0.0.1"), 40213);
            var login = new Segment(endpoint, "Robin Hood", Color.Turquoise, DataIdentifier.AcceptLogin);

            Assert.Equal("Robin Hood", login.GetName());
            Assert.Equal("127.0.0.1:40213", login.GetEndpoint());
            Assert.Equal(Color.Turquoise, login.GetColor());
        }

        [Fact]
        public void AnUnsupportedIdentifierIsRefused()
        {
            // Headshot is an identifier GetDataStream refuses. Assert.Throws demands exactly
            // System.Exception, not a subclass.
            var headshot = new Segment { DataIdentifier = DataIdentifier.Headshot };

            Assert.Throws<Exception>(() => headshot.GetDataStream());
        }
    }
}
