/*
 * Starts a fresh server process for each test and drives it with RemotePlayers over loopback. Each
 * RemotePlayer constructor blocks until its own AcceptLogin arrives, so players join in the order
 * they are created, and the using declarations dispose the players before the server. The tests
 * check the login reply, spawn points for one and two players, relaying under the sender's
 * identifier, a stray datagram, kills up to victory, a logout, a repeated login, and the console
 * client program.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Microsoft.Xna.Framework;
using Server;
using Xunit;

namespace HuntersAndPrey.Tests
{
    /// <summary>The built server with real Client objects on 127.0.0.1 (jobs 1 to 8).</summary>
    public class ServerTests
    {
        /// <summary>Waits for the spawn point given (or one closer to it than the tolerance), under the player's own Identifier.</summary>
        private static void WaitForSpawnPoint(RemotePlayer player, Vector2 at, float tolerance = 0f) =>
            player.Received.WaitFor(s => s.Sender == player.Endpoint && s.Segment.DataIdentifier == DataIdentifier.Spawnposition &&
                                         s.Segment.TryGetVector(out var v) && (v == at || Vector2.Distance(v, at) < tolerance), "the spawn point " + at);

        [Fact]
        public void ALoginIsAnsweredWithNameColourSpawnPointAndGameMode()
        {
            using var server = new ServerProcess("deathmatch", 3);
            using var hunter = new RemotePlayer("Hunter");

            var login = hunter.Received.WaitFor(DataIdentifier.AcceptLogin).Segment;
            Assert.Equal("Hunter", login.GetName());
            // Only the port is compared, because the address the server reports can be written
            // differently from the client's own endpoint string.
            Assert.EndsWith(":" + hunter.Client.ClientEndPoint.Split(':')[1], login.GetEndpoint());
            Assert.Equal(Color.Red, login.GetColor());
            Assert.True(hunter.Received.WaitFor(DataIdentifier.Spawnposition, hunter.Endpoint).Segment.TryGetVector(out var spawn));
            // A lone player spawns at (150, 150).
            Assert.Equal(new Vector2(150, 150), spawn);
            Assert.Equal("deathmatch", hunter.Received.WaitFor(DataIdentifier.GamemodeInfo).Segment.Message);
            Assert.Contains("The selected gamemode is: deathmatch", server.Output);
            Assert.Contains("Wincondition is: 3", server.Output);
        }

        [Fact]
        public void ASecondLoginIntroducesBothPlayersAndMovesTheirSpawnPoints()
        {
            using var server = new ServerProcess("deathmatch", 3);
            using var hunter = new RemotePlayer("Hunter");
            using var prey = new RemotePlayer("Prey");

            // The earlier player's details reach the newcomer under the newcomer's own identifier.
            var known = prey.Received.WaitFor(DataIdentifier.ForeignLogin, prey.Endpoint).Segment;
            Assert.Equal("Hunter", known.GetName());
            Assert.Equal(hunter.Endpoint, known.GetEndpoint());
            Assert.Equal(Color.Red, known.GetColor());
            var newcomer = hunter.Received.WaitFor(DataIdentifier.AcceptLogin, prey.Endpoint).Segment;
            Assert.Equal("Prey", newcomer.GetName());
            Assert.Equal(Color.Blue, newcomer.GetColor());
            WaitForSpawnPoint(hunter, new Vector2(300, 300));
            // The second spawn point is matched within 0.01, while the first must match exactly.
            WaitForSpawnPoint(prey, new Vector2(-300, -300), 0.01f);
        }

        [Fact]
        public void WhatOnePlayerSendsReachesTheOthersUnderItsIdentifier()
        {
            using var server = new ServerProcess("deathmatch", 3);
            using var hunter = new RemotePlayer("Hunter");
            using var prey = new RemotePlayer("Prey");

            prey.Send(new Segment(7), new Segment(new Vector2(-20.5f, 64), DataIdentifier.Position), new Segment(true),
                new Segment("pelrano", DataIdentifier.Voicepack));

            // Every segment of the batch reaches Hunter under Prey's identifier, and the counter
            // keeps its send number.
            Assert.Equal(7, hunter.Received.WaitFor(DataIdentifier.Counter, prey.Endpoint).Segment.SendNumber);
            Assert.True(hunter.Received.WaitFor(DataIdentifier.Position, prey.Endpoint).Segment.TryGetVector(out var where));
            Assert.Equal(new Vector2(-20.5f, 64), where);
            Assert.True(hunter.Received.WaitFor(DataIdentifier.PlayerFlip, prey.Endpoint).Segment.IsFlipped);
            Assert.Equal("pelrano", hunter.Received.WaitFor(DataIdentifier.Voicepack, prey.Endpoint).Segment.Message);
        }

        [Fact]
        public void DatagramsTheServerCannotTakeLeaveItListening()
        {
            using var server = new ServerProcess("deathmatch", 3);
            using var stranger = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            // A bare position datagram from a socket that never logged in goes to port 30000
            // before any player exists.
            stranger.SendTo(new Segment(new Vector2(1, 2), DataIdentifier.Position).GetDataStream(), new IPEndPoint(IPAddress.Loopback, 30000));
            using var hunter = new RemotePlayer("Hunter");

            hunter.Send(new Segment(new Vector2(5, 6), DataIdentifier.Spawnposition));

            // One position at a time, each relayed before the next is sent: a lock left held by
            // the stranger's datagram would soon stop the server.
            for (var i = 0; i < 50; i++)
            {
                hunter.Send(new Segment(new Vector2(3, i), DataIdentifier.Position));
                hunter.Received.WaitFor(s => s.Segment.DataIdentifier == DataIdentifier.Position && s.Segment.TryGetVector(out var at) && at.Y == i, "position " + i);
            }
        }

        [Fact]
        public void KillsUpToTheWinConditionBringVictoryToTheShooter()
        {
            using var server = new ServerProcess("deathmatch", 3);
            using var hunter = new RemotePlayer("Hunter");
            using var prey = new RemotePlayer("Prey");

            // Three kills with a win condition of 3.
            for (var i = 0; i < 3; i++)
            {
                hunter.Send(new Segment(prey.Endpoint, DataIdentifier.ArrowKill));
            }

            var victory = prey.Received.WaitFor(DataIdentifier.SweetVictory);
            Assert.Equal(hunter.Endpoint, victory.Sender);
            Assert.Equal(hunter.Endpoint, victory.Segment.Message);
            var before = prey.Received.Segments.TakeWhile(s => s.Segment.DataIdentifier != DataIdentifier.SweetVictory);
            // Only the first two kills are relayed as ArrowKill. The third reaches Prey as the
            // victory, with the shooter's endpoint as its message.
            Assert.Equal(2, before.Count(s => s.Sender == hunter.Endpoint && s.Segment.DataIdentifier == DataIdentifier.ArrowKill));
        }

        [Fact]
        public void AVictorySentByAPlayerGoesOutUnderItsIdentifier()
        {
            using var server = new ServerProcess("battleroyale", 3);
            using var hunter = new RemotePlayer("Hunter");
            using var prey = new RemotePlayer("Prey");

            // The message sent is replaced on the way out by the sender's endpoint.
            prey.Send(new Segment("placeholder", DataIdentifier.SweetVictory));

            var victory = hunter.Received.WaitFor(DataIdentifier.SweetVictory);
            Assert.Equal(prey.Endpoint, victory.Sender);
            Assert.Equal(prey.Endpoint, victory.Segment.Message);
        }

        [Fact]
        public void ALogoutIsToldToTheOthersAndTheRestGetNewSpawnPoints()
        {
            using var server = new ServerProcess("deathmatch", 3);
            using var hunter = new RemotePlayer("Hunter");
            // Prey is not in a using declaration, because the test disposes it partway through.
            var prey = new RemotePlayer("Prey");
            WaitForSpawnPoint(hunter, new Vector2(300, 300));

            prey.Dispose();

            var logout = hunter.Received.WaitFor(DataIdentifier.ForeignLogout);
            Assert.Equal(prey.Endpoint, logout.Sender);
            Assert.Equal(prey.Endpoint, logout.Segment.Message);
            WaitForSpawnPoint(hunter, new Vector2(150, 150));
            // The removal is checked in the server's console output.
            Wait.Until(() => server.Output.Contains("Prey removed successfully"), "the removal");
        }

        [Fact]
        public void ASecondLoginFromTheSameEndpointIsIgnored()
        {
            using var server = new ServerProcess("deathmatch", 3);
            using var hunter = new RemotePlayer("Hunter");

            // A second Login comes from an endpoint that is already logged in. The Position sent
            // after it returns to Hunter, which marks that the server has got past the earlier
            // datagram, since both were sent in that order.
            hunter.Send(new Segment("Impostor", DataIdentifier.Login));
            hunter.Send(new Segment(new Vector2(1, 2), DataIdentifier.Position));
            hunter.Received.WaitFor(DataIdentifier.Position, hunter.Endpoint);

            Assert.DoesNotContain(hunter.Received.Segments, s => s.Segment.DataIdentifier == DataIdentifier.AcceptLogin && s.Segment.GetName() == "Impostor");
            // Exactly one login line appears in the server output.
            Assert.Single(server.Output.Split('\n'), line => line.StartsWith("Login from player"));
        }

        [Fact]
        public void TheClientProgramLogsInAsClient1AndOutOnAKey()
        {
            using var server = new ServerProcess("deathmatch", 3);
            var output = new StringBuilder();
            // The client program runs under a terminal from the temporary folder, with the server
            // address as its argument.
            var program = Terminal.Start("Client.dll", Path.GetTempPath(), output, "127.0.0.1");
            Wait.Until(() => server.Output.Contains("Login from player: Client1"), "the program's login");

            // Stop sends a key press, waits up to twenty seconds, and kills the process if it has
            // not exited.
            Terminal.Stop(program);

            Wait.Until(() => server.Output.Contains("Client1 removed successfully"), "the program's logout");
        }
    }
}
