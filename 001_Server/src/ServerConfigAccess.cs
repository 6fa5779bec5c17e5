/*
 * Reads the game mode and win condition from serverconfig.txt by their position in the text.
 * GameMode is the text after the first '=' up to two characters before the first "condition".
 * WinCondition is parsed from the text after "condition" and one more character. For example,
 * gamemode=deathmatch, a CRLF, then condition=5 yields deathmatch and 5.
 */
using System;
using System.IO;

namespace Server
{
    public class ServerConfigAccess
    {
        public string GameMode { get; set; }
        public int WinCondition { get; set; }

        public ServerConfigAccess()
        {
            try
            {
                using (var reader = new StreamReader("serverconfig.txt"))
                {
                    var filedata = reader.ReadToEnd();
                    var gamemodeIndex = filedata.IndexOf("=");
                    GameMode = filedata.Substring(gamemodeIndex + 1, filedata.IndexOf("condition") - (gamemodeIndex + 3));

                    var winconditionIndex = filedata.IndexOf("condition");
                    var winconditionLength = "condition".Length;
                    WinCondition = int.Parse(filedata.Substring(winconditionIndex + winconditionLength + 1));
                }

            }
            catch (IOException e)
            {
                throw new Exception(e.ToString());
            }
        }
    }
}
