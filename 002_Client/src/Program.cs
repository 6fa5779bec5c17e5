/*
 * Connects a client named Client1 to the address given as the first argument or a default, waits
 * for a key, logs out and exits.
 */
namespace Client
{
    using System;
    using Server;

    internal class Program
    {
        private static void Main(string[] args)
        {
            Client client = new Client("Client1");

            client.Connect(args.Length > 0 ? args[0] : "192.168.0.10");

            // waits for a key press
            while (!Console.KeyAvailable)
            {
            }

            client.ClientDisconnect();

            Environment.Exit(2);
        }
    }
}
