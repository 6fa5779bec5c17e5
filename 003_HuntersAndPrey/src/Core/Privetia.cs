/*
 * Plays a second character's voice lines. The constructor loads clips into the lists it inherits
 * from Voice and into one private pair, and Play replaces only the Victory line with a random clip
 * from that pair, passing every other line type to base.Play.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace HuntersAndPrey.Core
{
    internal class Privetia : Voice
    {
        /// <summary>
        /// Clips used only for Victory. They are kept apart from the inherited lists, so base.Play
        /// never picks them for another line type.
        /// </summary>
        private readonly List<SoundEffect> _fescheMadln = new List<SoundEffect>();

        /// <summary>
        /// Every asset is loaded at construction. If a Load call fails, no Privetia is built.
        /// </summary>
        public Privetia(ContentManager content)
        {
            Grunting.Add(content.Load<SoundEffect>("Sounds/Privetia/Privetia_Grunzen01"));
            Grunting.Add(content.Load<SoundEffect>("Sounds/Privetia/Privetia_Grunzen02"));
            Grunting.Add(content.Load<SoundEffect>("Sounds/Privetia/Privetia_Grunzen03"));

            BattleScreams.Add(content.Load<SoundEffect>("Sounds/Privetia/Privetia_Kampfschrei01"));
            BattleScreams.Add(content.Load<SoundEffect>("Sounds/Privetia/Privetia_Kampfschrei02"));
            BattleScreams.Add(content.Load<SoundEffect>("Sounds/Privetia/Privetia_Death to all traitors01"));
            BattleScreams.Add(content.Load<SoundEffect>("Sounds/Privetia/Privetia_Out of the way peasant01"));

            HeroicLines.Add(content.Load<SoundEffect>("Sounds/Privetia/Privetia_Were a tough lot we dwarves01"));
            HeroicLines.Add(content.Load<SoundEffect>("Sounds/Privetia/Privetia_After this is over pint lady01"));
            HeroicLines.Add(content.Load<SoundEffect>("Sounds/Privetia/Privetia_For the king01"));

            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Privetia/Privetia_Not bad for a human01"));
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Privetia/Madl_Suck it 3d"));
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Privetia/Madl_Mediendesign oder nicht sein"));

            _fescheMadln.Add(content.Load<SoundEffect>("Sounds/Privetia/Madl_Wo sands de feschen madln01"));
            _fescheMadln.Add(content.Load<SoundEffect>("Sounds/Privetia/Madl_Wo sands de feschen madln02"));
        }

        public override void Play(Voicelines linetype)
        {
            // Victory always goes to the private pair. Everything else, including grunts and death
            // screams, falls through to Voice.
            if (linetype == Voicelines.Victory)
                GetRandomSoundEffectInstance(_fescheMadln).Play();
            else
                base.Play(linetype);
        }
    }
}
