/*
 * Runs a UDP game server that relays client segments to all logged-in players. One asynchronous
 * receive at a time parses each datagram into segments. Under a shared mutex, it files them into
 * per-client outgoing queues, handling logins, logouts, kills and victories on the way. About
 * every 16 ms, a thread-pool task drains all queues into one frame, putting an Identifier segment
 * with the client's endpoint before each client's segments, and sends the whole frame to every
 * client. A logout is queued first, and a separate task removes the client a second later and
 * recalculates spawn positions.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Server
{
	class Server
	{
		//Database
		private readonly Dictionary<EndPoint, ClientProperties> _clients = new Dictionary<EndPoint, ClientProperties>();

        /// <summary>
        /// Receive buffer for the single outstanding receive. The next receive starts only after
        /// parsing, so this buffer is not overwritten mid-parse.
        /// </summary>
        private readonly byte[] _dataStream = new byte[4096];

        /// <summary>
        /// 24 colors, handed out by AssignColor by index.
        /// </summary>
        private readonly Color[] _colors = new Color[] { Color.Red, Color.Blue, Color.Turquoise, Color.Purple, Color.Green, Color.Orange, Color.Yellow, Color.Pink, Color.LightGray, Color.Olive, Color.LightBlue, Color.Brown, Color.Navy, Color.Magenta, Color.Lime, Color.Cyan, Color.Lavender, Color.Teal, Color.MintCream, Color.Beige,Color.PapayaWhip,Color.Maroon,Color.Gold, Color.Silver,};

        /// <summary>
        /// Guards _clients and every queue. A Mutex is owned by the thread that waits on it, so
        /// each method releases it on the same thread that acquired it.
        /// </summary>
        private readonly Mutex _mutex = new Mutex();

		private Socket _serverSocket;

		//for gamemode and winconditions
		private string _gamemode;
		/// <summary>
		/// Number of kills needed to win in deathmatch, compared against each client's Score.
		/// </summary>
		private int _condition;

        //colorOffset for logouts
        private int _colorOffset = 0;
        /// <summary>
        /// Binds port 30000 on all IPv4 addresses and starts receiving. The calling thread then
        /// becomes the send timer until a key is pressed.
        /// </summary>
        public void Server_Load(string gamemode, int condition)
		{
			_gamemode = gamemode;
			_condition = condition;
			try
			{
				_serverSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
				var serverEndPoint = new IPEndPoint(IPAddress.Any, 30000);
				_serverSocket.Bind(serverEndPoint);

				// BeginReceiveFrom takes an endpoint by reference. ReceiveData reads the actual
				// sender from EndReceiveFrom instead.
				EndPoint senderEndPoint = new IPEndPoint(IPAddress.Any, 0);

				_serverSocket.BeginReceiveFrom(_dataStream, 0, _dataStream.Length, SocketFlags.None, ref senderEndPoint, ReceiveData, senderEndPoint);

				while (!Console.KeyAvailable)
				{

					// The frame build is queued rather than called, so its duration does not
					// stretch the tick. The 16 ms sleep gives roughly 60 frames a second.
					ThreadPool.QueueUserWorkItem(ReaderWorkerQueue);

					Thread.Sleep(16);
				}
			}
			catch (Exception e)
			{
				// Only the inner exception's message is kept.
				throw new Exception(String.Concat("Load Error: ", e.Message));
			}
		}

		private void SendData(IAsyncResult ar)
		{
			try
			{
				_serverSocket.EndSend(ar);
			}
			catch (Exception e)
			{
				// Reported, not thrown: on an I/O completion thread a throw would end the server.
				Console.WriteLine(String.Concat("SendData Error: ", e.Message));
			}
		}

		/// <summary>
		/// Completion callback for each datagram. It parses the buffer, gets the sender, applies
		/// each segment to the client table and then starts the next receive.
		/// </summary>
		private void ReceiveData(IAsyncResult ar)
		{
			try
			{
              
                var segments = new List<Segment>();
                var offset = 0;

                try
                {
                    Segment segment;
                    // Reads segments back to back until a Null identifier, as in the zero tail of
                    // a server-built frame. A Login or Logout ends the read early, so anything
                    // after it in the datagram is ignored.
                    do
                    {
                        segment = new Segment(_dataStream, offset, out offset);
                        
                        if (!segment.DataIdentifier.Equals(DataIdentifier.Null))
                        {
                            segments.Add(segment);
                            //Identifiers for ending a dataFrame
                            if (segment.DataIdentifier.Equals(DataIdentifier.Logout) || 
                                segment.DataIdentifier.Equals(DataIdentifier.Login))
                            {
                                break;
                            }
                            
                        }
                    } while (!segment.DataIdentifier.Equals(DataIdentifier.Null));
                }
                catch (Exception e)
                {
                    Console.WriteLine("Problem retrieving Segments: " + e.ToString());
                    
                }

                EndPoint senderEndpoint = new IPEndPoint(IPAddress.Any, 0);

                // The buffer is already filled when this callback runs, which is why parsing can
                // come first. This call supplies the sender endpoint used as the client key.
                _serverSocket.EndReceiveFrom(ar,ref senderEndpoint);
                
                foreach (var segment in segments)
                {
                    #region Client verbindungs verwaltung

                    switch (segment.DataIdentifier)
                    {
                        case DataIdentifier.Login:
                            {
                                _mutex.WaitOne();
                                // A repeated Login from an endpoint that is already known is
                                // ignored.
                                if (!_clients.ContainsKey(senderEndpoint))
                                {
                                    // The color is picked before Add, so the client count does not
                                    // yet include the newcomer.
                                    var dataColor = AssignColor();

                                    try
                                    {
                                        // The newcomer's queue starts with an AcceptLogin carrying
                                        // name/endpoint/color/.
                                        _clients.Add(senderEndpoint, new ClientProperties(new Segment(senderEndpoint, segment.Message, dataColor, DataIdentifier.AcceptLogin), dataColor, segment.Message));
                                        // Positions are recalculated for the new total and handed
                                        // out in dictionary order, one per client, including the
                                        // newcomer.
                                        var spawnpositions = CalculateSpawnPositions(Vector2.Zero, _clients.Count);

                                        var x = 0;
                                        foreach (var client in _clients)
                                        {
                                            // Each queue is broadcast to all clients, so every
                                            // Spawnposition reaches every player. The Identifier
                                            // before the queue it sits in tells which player it
                                            // belongs to.
                                            client.Value.Segments.Add(new Segment(spawnpositions[x], DataIdentifier.Spawnposition));
                                            x++;
                                            if (client.Key != senderEndpoint)
                                            {
                                                // The newcomer learns about each earlier player
                                                // through a ForeignLogin in its own queue.
                                                _clients[senderEndpoint].Segments.Add(new Segment(client.Key, client.Value.Name, client.Value.Color, DataIdentifier.ForeignLogin));
                                            }
                                        }
                                        //send gamemode to the new client
                                        _clients[senderEndpoint].Segments.Add(new Segment(_gamemode, DataIdentifier.GamemodeInfo));

                                        Console.WriteLine(String.Format("Login from player: {0} at {1} with color {2}", segment.Message, senderEndpoint, dataColor.ToString()));
                                    }
                                    finally
                                    {
                                        _mutex.ReleaseMutex();
                                    }
                                }
                                else
                                {
                                    _mutex.ReleaseMutex();
                                }
                                break;
                            }
                        case DataIdentifier.Logout:
                            {
                                _mutex.WaitOne();
                                if (_clients.ContainsKey(senderEndpoint))
                                {
                                    // Pending segments are dropped, so the ForeignLogout goes out
                                    // alone in the next frame.
                                    _clients[senderEndpoint].Segments.Clear();
                                    _clients[senderEndpoint].Segments.Add(new Segment(senderEndpoint, DataIdentifier.ForeignLogout));
                                    // Example: A has Red, B has Blue and C has Turquoise. B
                                    // leaves, making the offset 1 and the count 2. The next player
                                    // gets index (2 + 1) % 24 = 3, Purple, rather than index 2,
                                    // C's Turquoise.
                                    _colorOffset++;
                                    // Removal runs on another thread after a delay. The client
                                    // therefore stays in the table while the next frames broadcast
                                    // its ForeignLogout.
                                    ThreadPool.QueueUserWorkItem(UserLogOut, senderEndpoint);
                                }
                                _mutex.ReleaseMutex();
                                break;
                            }
                        case DataIdentifier.Counter:
                        case DataIdentifier.Position:
                        case DataIdentifier.Projectile:
                        case DataIdentifier.PlayerFlip:
                        case DataIdentifier.Gamestart:
                        case DataIdentifier.Voicepack:
                            {
                                _mutex.WaitOne();
                                // Segments from an endpoint that is not logged in are dropped.
                                if (!_clients.ContainsKey(senderEndpoint))
                                {
                                    _mutex.ReleaseMutex();
                                    break;
                                }
                                // Relayed unchanged. Receivers learn the sender from the
                                // Identifier that precedes its queue.
                                _clients[senderEndpoint].Segments.Add(segment);
                                _mutex.ReleaseMutex();
                                break;
                            }
                        //Deathmatch body goes in here
                        case DataIdentifier.ArrowKill:
                            {
                                _mutex.WaitOne();
                                // Segments from an endpoint that is not logged in are dropped.
                                if (!_clients.ContainsKey(senderEndpoint))
                                {
                                    _mutex.ReleaseMutex();
                                    break;
                                }
                                // Each ArrowKill adds one point for the sender. In deathmatch, the
                                // kill that reaches _condition (the fifth when it is 5) queues a
                                // SweetVictory naming the sender ahead of the kill, and so does
                                // every later kill.
                                _clients[senderEndpoint].Score += 1;
                                //Resolving victory in deathmatch
                                if (_gamemode.Equals("deathmatch") && _clients[senderEndpoint].Score >= _condition)
                                {
                                    _clients[senderEndpoint].Segments.Add(new Segment(senderEndpoint, DataIdentifier.SweetVictory));
                                }
                                _clients[senderEndpoint].Segments.Add(segment);
                                _mutex.ReleaseMutex();
                                break;
                            }
                        //victory for both gamemodes
                        case DataIdentifier.SweetVictory:
                            {
                                _mutex.WaitOne();
                                // Segments from an endpoint that is not logged in are dropped.
                                if (!_clients.ContainsKey(senderEndpoint))
                                {
                                    _mutex.ReleaseMutex();
                                    break;
                                }
                                // The server queues its own SweetVictory naming the sender. Any
                                // text the client sent with the segment is not passed on.
                                _clients[senderEndpoint].Segments.Add(new Segment(senderEndpoint, DataIdentifier.SweetVictory));
                                _mutex.ReleaseMutex();
                                break;
                            }
                        default: 
                            {
                                // Reached by identifiers the switch does not handle, such as
                                // AcceptLogin. The outer catch logs the exception, and later
                                // segments of the same datagram are not processed.
                                throw new NotImplementedException("Missing DataIdentifier processing switch statement: " + segment.DataIdentifier);
                            }
                    }
                    #endregion
                }

                // The receive is restarted only after all handling, so at most one receive uses
                // _dataStream at a time.
                _serverSocket.BeginReceiveFrom(_dataStream, 0, _dataStream.Length, SocketFlags.None, ref senderEndpoint, ReceiveData, senderEndpoint);
            }
			catch (Exception e)
			{
				// Only this datagram is lost: the server listens again.
				Console.WriteLine("Problem handling a datagram: " + e.Message);
				EndPoint senderEndPoint = new IPEndPoint(IPAddress.Any, 0);
				_serverSocket.BeginReceiveFrom(_dataStream, 0, _dataStream.Length, SocketFlags.None, ref senderEndPoint, ReceiveData, senderEndPoint);
			}
		}

        //Creates the color for the player
		private Color AssignColor()
		{
            // With no clients, the offset is ignored and the first player always gets Red.
            // Otherwise, the current client count plus the logout offset picks the index, wrapping
            // after 24.
            if (_clients.Count > 0)
            {
                return _colors[(_clients.Count + _colorOffset) % _colors.Length];
            }
            else
            {
                return _colors[0];
            }

		}

        //Handles Threaded Logout
		private void UserLogOut(object epSender)
		{
            //save client name
            _mutex.WaitOne();
            // The name is read first because the entry is removed below.
            var leavingClientName = _clients[(EndPoint)epSender].Name;
            _mutex.ReleaseMutex();
            
            //give server some time to process logout and inform all other clients
            Thread.Sleep(1000);

			_mutex.WaitOne();
			try
			{
                //process clients logout
                _clients.Remove((EndPoint)epSender);
                Console.WriteLine(leavingClientName + " removed successfully");

                //calculate new spawn positions
                var spawnpositions = CalculateSpawnPositions(Vector2.Zero, _clients.Count);

                //assigns new spawnpositions to all clients
                var x = 0;
                // The remaining players get positions for the reduced count, again in dictionary
                // order.
                foreach (var client in _clients)
                {
                    client.Value.Segments.Add(new Segment(spawnpositions[x], DataIdentifier.Spawnposition));
                    x++;
                }
            }
            finally
			{
				_mutex.ReleaseMutex();
			}
		}

        /// <summary>
        /// Places numberOfPlayers points evenly on a circle. The angle step 4/n · π/2 equals 2π/n,
        /// and point i is the start point (150n, 150n) rotated by i steps about
        /// middlePointOfSpawns. For n = 2 this gives (300, 300) and (-300, -300), so the radius
        /// grows with the player count. Zero players give an empty array.
        /// </summary>
        private Vector2[] CalculateSpawnPositions(Vector2 middlePointOfSpawns, int numberOfPlayers)
        {
            var spawnpositions = new List<Vector2>();
            for (var i = 0; i < numberOfPlayers; i++)
            {
                Matrix translationFinal = Matrix.CreateTranslation(new Vector3(middlePointOfSpawns, 0f));
                Matrix rotation = Matrix.CreateRotationZ(4f / numberOfPlayers * i * (float)(Math.PI / 2));
                Matrix translationInvert = Matrix.Invert(translationFinal);
                // A zero Z scale keeps the result in the plane.
                Matrix scale = Matrix.CreateScale(1f, 1f, 0f);
                // XNA applies row-vector matrices from left to right. The point is shifted by
                // minus the center, scaled, rotated and then shifted back.
                spawnpositions.Add(Vector2.Transform(new Vector2(numberOfPlayers * 150, numberOfPlayers * 150), translationInvert * scale * rotation * translationFinal));
            }
            return spawnpositions.ToArray();
        }

        //Builds the package for sending
        private void ReaderWorkerQueue(object stateInfo)
		{
            //Read client bags
			var clientSegment = new List<Segment>();
            // Queues are copied and cleared under the lock. A segment added concurrently therefore
            // lands in this frame or the next.
            _mutex.WaitOne();
            // An Identifier is written for every client, even one with an empty queue, so the
            // frame is non-empty whenever anyone is connected.
            foreach (var client in _clients)
			{
                //Write identifier for individual clients bag
                clientSegment.Add(new Segment(client.Key, DataIdentifier.Identifier));
                //append frame
                clientSegment.AddRange(client.Value.Segments);
				client.Value.Segments.Clear();
			}
			_mutex.ReleaseMutex();

			if (clientSegment.Count > 0)
			{
				// A fresh zeroed buffer is used for each frame. The zero bytes after the last
				// segment read as a Null identifier, which ends the receiver's parse.
				var sendData = new byte[4096];

				byte[] dataStream;
				var offset = 0;
                try
                {

                    foreach (var segment in clientSegment)
                    {
                        dataStream = segment.GetDataStream();

                        // If the segments exceed 4096 bytes, BlockCopy throws and the catch logs
                        // it. No frame is sent this tick, although the queues were already
                        // cleared.
                        System.Buffer.BlockCopy(dataStream, 0, sendData, offset, dataStream.Length);
                        offset += dataStream.Length;
                    }

                    _mutex.WaitOne();
                    try
                    {
                        foreach (var client in _clients)
                        {
                            // The whole 4096-byte buffer goes to every client, regardless of how
                            // much of it is used.
                            _serverSocket.BeginSendTo(sendData, 0, sendData.Length, SocketFlags.None, client.Key, SendData, client.Key);
                        }
                    }
                    finally
                    {
                        _mutex.ReleaseMutex();
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("ReadeWorkerQueue failed: byte[] sendData couldn't be filled properly" + e);
                }
			}
		}

		/// <summary>
		/// Per-client state. Segments is the outgoing queue, seeded with the AcceptLogin, and Score
		/// counts the client's ArrowKill segments.
		/// </summary>
		private class ClientProperties
		{
            public ClientProperties(Segment segment, Color assignColor, string name, int lastSendNumber = 0 , bool sent = false, int score = 0)
			{
				Segments = new List<Segment>();
				Segments.Add(segment);
				Color = assignColor;
				Name = name;
				LastSendNumber = lastSendNumber;
				Score = score;
			}

            public List<Segment> Segments { get; set; }
			public Color Color { get; set; }
			public string Name { get; set; }
			public int LastSendNumber { get; set; }
			public int Score { get; set; }
            public bool IsBattleRoyaleDeath { get; set; }
		}
	}
}
