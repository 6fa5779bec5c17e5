/*
 * Reads the game mode and win condition from the config file, prints them and starts the server
 * with them.
 */
using System;

namespace Server
{
	class Program
	{
		static void Main(string[] args)
		{
            Console.WriteLine("Initializing server");

            var accessConfigVariables = new ServerConfigAccess();
            var gamemode = accessConfigVariables.GameMode;
            var victoryCondition = accessConfigVariables.WinCondition;

            Console.WriteLine("The selected gamemode is: " + gamemode);
            Console.WriteLine("Wincondition is: " + victoryCondition);

            //Server starts here
            Console.WriteLine("Press any key to terminate server");
            var server = new Server();
            // Blocks here: Server_Load runs its send loop on this thread until a key is pressed.
            server.Server_Load(gamemode, victoryCondition);
        }
	}
}
