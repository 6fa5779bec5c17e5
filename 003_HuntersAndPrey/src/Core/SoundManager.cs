/*
 * Holds one Voice per character in a dictionary keyed by a lower-case name. Initialize builds and
 * loads all seven voices, and it must run before Play.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace HuntersAndPrey.Core
{
    public static class SoundManager
    {
        private static Dictionary<string, Voice> _voices;

        public static void Initialize(ContentManager content)
        {
            _voices = new Dictionary<string, Voice>();
            _voices.Add("iris", new Iris(content));
            _voices.Add("garvovex", new Garvovex(content));
            _voices.Add("garvoto", new Garvoto(content));
            _voices.Add("dorveren", new Dorveren(content));
            _voices.Add("pelrano", new Pelrano(content));
            _voices.Add("lansanix", new Lansanix(content));
            _voices.Add("privetia", new Privetia(content));
        }

        public static void Play(string identifier, Voicelines linetype)
        {
            // An identifier with no entry makes the dictionary indexer throw KeyNotFoundException.
            // Calling Play before Initialize throws, because _voices is still null.
            _voices[identifier].Play(linetype);
        }
    }
}
