/*
 * Loads one character's voice clips through a ContentManager into the four Voice lists and also
 * keeps a private list of three heroic clips. Play answers Victory with a random clip from that
 * private list. It passes every other Voicelines value to Voice.Play, which picks at random from
 * the matching base list. All loading happens in the constructor, so the object can play as soon
 * as it exists, and this class does not change the lists afterwards.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace HuntersAndPrey.Core
{
    /// <summary>
    /// Voice set for Dorveren. Victory picks at random from the "force of nature" clips only,
    /// which are a subset of the heroic lines.
    /// </summary>
    internal class Dorveren : Voice
    {
        /// <summary>
        /// Holds the same SoundEffect objects that are later added to HeroicLines, so each of these
        /// three clips sits in two lists at once.
        /// </summary>
        private readonly List<SoundEffect> _forceOfNature = new List<SoundEffect>();

        /// <summary>
        /// Every Load call runs during construction; if an asset name cannot be loaded,
        /// ContentManager throws and no instance is produced.
        /// </summary>
        public Dorveren(ContentManager content)
        {
            #region Grunting

            // Grunting
            Grunting.Add(content.Load<SoundEffect>("Sounds/Dorveren/Dorveren_Grunzen01"));
            Grunting.Add(content.Load<SoundEffect>("Sounds/Dorveren/Dorveren_Grunzen02"));
            Grunting.Add(content.Load<SoundEffect>("Sounds/Dorveren/Dorveren_Grunzen03"));
            Grunting.Add(content.Load<SoundEffect>("Sounds/Dorveren/Dorveren_Grunzen04"));
            Grunting.Add(content.Load<SoundEffect>("Sounds/Dorveren/Dorveren_Grunzen05"));
            Grunting.Add(content.Load<SoundEffect>("Sounds/Dorveren/Dorveren_Grunzen06"));
            Grunting.Add(content.Load<SoundEffect>("Sounds/Dorveren/Dorveren_Grunzen07"));
            Grunting.Add(content.Load<SoundEffect>("Sounds/Dorveren/Dorveren_Grunzen08"));
            Grunting.Add(content.Load<SoundEffect>("Sounds/Dorveren/Dorveren_Grunzen09"));
            Grunting.Add(content.Load<SoundEffect>("Sounds/Dorveren/Dorveren_Grunzen10"));

            #endregion

            #region HeroicLines

            // HeroicLines
            _forceOfNature.Add(content.Load<SoundEffect>("Sounds/Dorveren/Dorveren_I am force of nature01"));
            _forceOfNature.Add(content.Load<SoundEffect>("Sounds/Dorveren/Dorveren_I am force of nature02"));
            _forceOfNature.Add(content.Load<SoundEffect>("Sounds/Dorveren/Dorveren_I am force of the nature01"));
            // AddRange copies the references, not the clips, so 3 of HeroicLines' 7 entries come
            // from here, and a HeroicLine request lands on one of them with a 3 in 7 chance.
            HeroicLines.AddRange(_forceOfNature);

            HeroicLines.Add(
                content.Load<SoundEffect>("Sounds/Dorveren/Dorveren_I am voice of the wild"));
            HeroicLines.Add(content.Load<SoundEffect>("Sounds/Dorveren/Dorveren_The wilderness calls01"));
            HeroicLines.Add(content.Load<SoundEffect>("Sounds/Dorveren/Dorveren_What is natures call01"));

            #endregion

            #region BattleScreams

            // BattleScreams
            BattleScreams.Add(content.Load<SoundEffect>("Sounds/Dorveren/Dorveren_Kampfschrei01"));
            BattleScreams.Add(content.Load<SoundEffect>("Sounds/Dorveren/Dorveren_Kampfschrei02"));
            BattleScreams.Add(content.Load<SoundEffect>("Sounds/Dorveren/Dorveren_Kampfschrei03"));
            BattleScreams.Add(content.Load<SoundEffect>("Sounds/Dorveren/Dorveren_Kampfschrei04"));

            #endregion

            #region DeathScream

            // DeathScream
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Dorveren/Dorveren_Tod01_long"));
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Dorveren/Dorveren_Tod01_Part1"));
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Dorveren/Dorveren_Tod01_Part2"));
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Dorveren/Dorveren_Tod02_long"));
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Dorveren/Dorveren_Tod02_long_Part1"));
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Dorveren/Dorveren_Tod02_long_Part2"));
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Dorveren/Dorveren_Tod03"));
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Dorveren/Dorveren_Tod04"));
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Dorveren/Dorveren_Tod05_long"));
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Dorveren/Dorveren_Tod05_long_Part_1"));

            #endregion
        }

        public override void Play(Voicelines linetype)
        {
            if (linetype == Voicelines.Victory)
            {
                // A new instance is created for each call, so repeated victories can overlap
                // instead of restarting one shared sound.
                GetRandomSoundEffectInstance(_forceOfNature).Play();
            }
            else
            {
                base.Play(linetype);
            }
        }
    }
}
