/*
 * Runs a UDP client that logs in to a server, sends batches of segments and queues the segments it
 * decodes from incoming datagrams. Connect must run first: it creates the socket and queue, sends
 * a Login segment and starts the receive loop. In that loop ReceiveData decodes each datagram in
 * _dataStream, queues the segments and starts the next receive. Callers poll TryDequeueSegment
 * while the loop fills the queue from I/O threads. ClientDisconnect sends Logout and then closes
 * the socket, which ends the loop.
 */
namespace Client
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Net;
    using System.Net.Sockets;
    using Server;
    using static System.Net.Dns;

    public class Client
    {
        private Socket _clientSocket;
        private string _localEndPoint;
        /// <summary>
        /// Starts as the server endpoint, but each EndReceiveFrom overwrites it with the sender of
        /// the latest datagram, and later sends go there.
        /// </summary>
        private EndPoint _epServer;
        /// <summary>
        /// Filled by ReceiveData on I/O threads and drained by TryDequeueSegment, hence the
        /// concurrent queue; created anew by each Connect.
        /// </summary>
        private ConcurrentQueue<Segment> _segmentQueue;

        public Client(string name) => Name = name;

        /// <summary>
        /// Receive buffer; ReceiveData replaces it with a new 4096-byte array after each datagram.
        /// </summary>
        private byte[] _dataStream = new byte[4096];

        public string Name { get; set; }

        public string ClientEndPoint
        {
            get
            {
                // Keeps the last IPv4 address the host lists, joined with the socket's local port;
                // if none is IPv4, the previous value is returned, which is null at first. Needs
                // the socket that Connect creates.
                foreach (IPAddress ip in GetHostEntry(GetHostName()).AddressList)
                {
                    if (ip.AddressFamily == AddressFamily.InterNetwork)
                    {
                        _localEndPoint = ip.ToString() + ':' + ((IPEndPoint)_clientSocket.LocalEndPoint).Port.ToString();
                    }
                }

                return _localEndPoint;
            }
        }

        /// <summary>
        /// Returns false at once when the queue is empty, so callers poll instead of blocking.
        /// </summary>
        public bool TryDequeueSegment(out Segment segment)
        {
            if (_segmentQueue.TryDequeue(out segment))
            {
                return true;
            }

            segment = null;
            return false;
        }

        public void Send(List<Segment> segments)
        {
            // Any exception, including BlockCopy's when the segments together exceed 4096 bytes,
            // is swallowed and nothing is sent.
            try
            {
                byte[] packet = new byte[4096];
                byte[] bytes;
                int position = 0;

                // Packs the segments back to back: segments of 10 and 20 bytes fill offsets 0–9
                // and 10–29. The whole 4096-byte array then goes out as one datagram, unused tail
                // included.
                foreach (Segment segment in segments)
                {
                    bytes = segment.GetDataStream();
                    Buffer.BlockCopy(bytes, 0, packet, position, bytes.Length);
                    position = position + bytes.Length;
                }

                _clientSocket.BeginSendTo(packet, 0, packet.Length, SocketFlags.None, _epServer, new AsyncCallback(SendData), null);
            }
            catch (Exception)
            {
            }
        }

        public void ClientDisconnect()
        {
            try
            {
                if (_clientSocket != null)
                {
                    byte[] byteData = new Segment(string.Empty, DataIdentifier.Logout).GetDataStream();

                    // Logout is sent synchronously. After the one-second pause, Close makes the
                    // pending receive fail, and its callback sees the closed handle and stops.
                    _clientSocket.SendTo(byteData, 0, byteData.Length, SocketFlags.None, _epServer);
                    System.Threading.Thread.Sleep(1000);
                    _clientSocket.Close();
                }
            }
            catch (Exception)
            {
            }
        }

        public void Connect(string serverIpString)
        {
            try
            {
                // Initialising the UDPClient for sending and receiving
                _segmentQueue = new ConcurrentQueue<Segment>();

                // The login segment carries this client's Name.
                Segment sendSegment = new Segment(Name, DataIdentifier.Login);

                // Communication is over UDP
                _clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);

                // Create the ip for the server, over port 30000
                IPEndPoint ipEndPoint = new IPEndPoint(IPAddress.Parse(serverIpString.Trim()), 30000);

                // Initialise the EndPoint for the server
                _epServer = ipEndPoint;

                byte[] buffer = sendSegment.GetDataStream();

                // Send login info to the server
                _clientSocket.BeginSendTo(
                    buffer,
                    0,
                    buffer.Length,
                    SocketFlags.None,
                    _epServer,
                    new AsyncCallback(SendData),
                    null);

                // A fresh buffer for the first receive.
                _dataStream = new byte[4096];

                // listen for new notifications
                _clientSocket.BeginReceiveFrom(
                    _dataStream,
                    0,
                    _dataStream.Length,
                    SocketFlags.None,
                    ref _epServer,
                    new AsyncCallback(ReceiveData),
                    null);
            }
            catch (SocketException socketException)
            {
                // Both catches rethrow as a plain Exception, so setup failures reach the caller,
                // unlike failures in Send.
                throw new Exception("Socket failed: " + socketException.ToString());
            }
            catch (Exception e)
            {
                throw new Exception("Connect Error UDP Client: " + e.Message);
            }
        }

        /// <summary>
        /// A decode failure or a receive error loses only that datagram: the outer catch starts a
        /// new receive, until ClientDisconnect has closed the socket.
        /// </summary>
        private void ReceiveData(IAsyncResult ar)
        {
            try
            {
                // Also replaces _epServer with the sender of this datagram.
                _clientSocket.EndReceiveFrom(ar, ref _epServer);

                Segment segment;
                int position = 0;
                try
                {
                    // Decodes segments in turn from one datagram, each starting where the previous
                    // one ended. The first Null segment ends the loop and is not queued.
                    do
                    {
                        segment = new Segment(_dataStream, position, out position);
                        if (!segment.DataIdentifier.Equals(DataIdentifier.Null))
                        {
                            _segmentQueue.Enqueue(segment);
                        }
                    }
                    while (!segment.DataIdentifier.Equals(DataIdentifier.Null));
                }
                catch (Exception e)
                {
                    // Rethrown so that the outer catch starts the next receive; the finally block
                    // has already swapped in a new buffer by then.
                    throw new Exception(e.ToString());
                }
                finally
                {
                    _dataStream = new byte[4096];
                }

                // listen again
                _clientSocket.BeginReceiveFrom(
                    _dataStream,
                    0,
                    _dataStream.Length,
                    SocketFlags.None,
                    ref _epServer,
                    new AsyncCallback(ReceiveData),
                    null);
            }
            catch (Exception)
            {
                if (!_clientSocket.SafeHandle.IsClosed)
                {
                    _clientSocket.BeginReceiveFrom(_dataStream, 0, _dataStream.Length, SocketFlags.None, ref _epServer, new AsyncCallback(ReceiveData), null);
                }
            }
        }

        private void SendData(IAsyncResult ar)
        {
            try
            {
                _clientSocket.EndSend(ar);
            }
            catch (Exception e)
            {
                // Reported, not thrown: on an I/O completion thread a throw would end the process.
                Console.WriteLine("SendData Error: " + e.Message);
            }
        }
    }
}
