/*
 * Reads config.txt once, at construction, and cuts three values out of its whole text by searching
 * for "=", "serverip" and "voicepack". If the file cannot be opened or read, the IOException is
 * swallowed and all three properties stay null.
 */
using System;
using System.IO;

namespace HuntersAndPrey
{
    public class ConfigAccess
    {
        public string Username { get; private set; }
        public string ServerIP { get; private set; }
        public string Voicepack { get; private set; }

        public ConfigAccess()
        {
            try
            {
                using StreamReader sr = new StreamReader("config.txt");
                string line = sr.ReadToEnd();
                int indexStart = line.IndexOf("=");
                // Takes the text after the first '=' and stops two characters before "serverip".
                // For "username=bob\r\nserverip=..." the start is index 9 and the length is 14 -
                // 11 = 3, which gives "bob".
                Username = line.Substring(indexStart + 1, line.IndexOf("serverip") - (indexStart + 3));
                int startServerIP = line.IndexOf("serverip");
                ServerIP = line.Substring(startServerIP + "serverip".Length + 1,
                    line.IndexOf("voicepack") - (indexStart + 3) - line.IndexOf("serverip"));
                int startVoicepack = line.IndexOf("voicepack");
                Voicepack = line.Substring(startVoicepack + "voicepack".Length + 1);
            }
            catch (IOException e)
            {
                //the file could not be read
            }
        }
    }
}
