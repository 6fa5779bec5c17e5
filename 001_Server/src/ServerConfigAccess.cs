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
                    var gamestartID = filedata.IndexOf("=");
                    GameMode = filedata.Substring(gamestartID + 1, filedata.IndexOf("condition") - (gamestartID + 3));

                    var winconditionID = filedata.IndexOf("condition");
                    var winconditionLength = "condition".Length;
                    WinCondition = int.Parse(filedata.Substring(winconditionID + winconditionLength + 1));
                }

            }
            catch (IOException e)
            {
                throw new Exception(e.ToString());
            }
        }
    }
}
