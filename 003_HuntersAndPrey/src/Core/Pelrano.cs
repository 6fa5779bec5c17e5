/*
 * Fills the four Voice lists from the content manager and keeps one heroic clip in a field of its
 * own. Play sends Victory to that clip and passes every other value to Voice.Play, which picks at
 * random from the base lists. The constructor does all the loading, and this class does not change
 * the lists afterwards.
 */
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace HuntersAndPrey.Core
{
    /// <summary>
    /// Voice set for Pelrano. Victory always plays the same single clip instead of a random pick
    /// from the heroic lines.
    /// </summary>
    internal class Pelrano : Voice
    {
        /// <summary>
        /// The same SoundEffect object also sits in HeroicLines, so it can be heard through both
        /// Victory and HeroicLine.
        /// </summary>
        private readonly SoundEffect _weShallPrevail;

        public Pelrano(ContentManager content)
        {
            #region BattleScreams

            // BattleScreams
            BattleScreams.Add(content.Load<SoundEffect>("Sounds/Pelrano/Pelrano_Attack01"));
            BattleScreams.Add(content.Load<SoundEffect>("Sounds/Pelrano/Pelrano_Kampfschrei01"));
            BattleScreams.Add(content.Load<SoundEffect>("Sounds/Pelrano/Pelrano_Kampfschrei02"));
            BattleScreams.Add(content.Load<SoundEffect>("Sounds/Pelrano/Pelrano_Kampfschrei03_hoch"));
            BattleScreams.Add(content.Load<SoundEffect>("Sounds/Pelrano/Pelrano_Kampfschrei04"));

            #endregion

            #region HeroicLines

            // HeroicLines
            _weShallPrevail = content.Load<SoundEffect>("Sounds/Pelrano/Pelrano_We shall prevail01");
            // As 1 of 5 heroic clips, this clip plays on a HeroicLine request with a 1 in 5
            // chance, while Victory plays it every time.
            HeroicLines.Add(_weShallPrevail);
            HeroicLines.Add(content.Load<SoundEffect>("Sounds/Pelrano/Pelrano_Into battle01"));
            HeroicLines.Add(content.Load<SoundEffect>("Sounds/Pelrano/Pelrano_Into battle02"));
            HeroicLines.Add(content.Load<SoundEffect>("Sounds/Pelrano/Pelrano_Stand ready01"));
            HeroicLines.Add(content.Load<SoundEffect>("Sounds/Pelrano/Pelrano_Stand ready02"));

            #endregion

            #region Grunting

            // Grunting
            Grunting.Add(content.Load<SoundEffect>("Sounds/Pelrano/Pelrano_Grunzen01"));
            Grunting.Add(content.Load<SoundEffect>("Sounds/Pelrano/Pelrano_Grunzen02"));
            Grunting.Add(content.Load<SoundEffect>("Sounds/Pelrano/Pelrano_Grunzen03"));
            Grunting.Add(content.Load<SoundEffect>("Sounds/Pelrano/Pelrano_Grunzen04"));
            Grunting.Add(content.Load<SoundEffect>("Sounds/Pelrano/Pelrano_Grunzen05"));
            Grunting.Add(content.Load<SoundEffect>("Sounds/Pelrano/Pelrano_Grunzen06"));
            Grunting.Add(content.Load<SoundEffect>("Sounds/Pelrano/Pelrano_Grunzen07"));

            #endregion

            #region DeathScream

            // DeathScream
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Pelrano/Pelrano_Tod01"));
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Pelrano/Pelrano_Tod02"));
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Pelrano/Pelrano_Tod03"));
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Pelrano/Pelrano_Tod04"));
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Pelrano/Pelrano_Tod05"));
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Pelrano/Pelrano_Tod06"));
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Pelrano/Pelrano_Tod07"));
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Pelrano/Pelrano_Tod08"));
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Pelrano/Pelrano_Tod09"));
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Pelrano/Pelrano_Tod10_long"));
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Pelrano/Pelrano_Tod11"));
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Pelrano/Pelrano_Tod12"));
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Pelrano/Pelrano_Tod13"));
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Pelrano/Pelrano_Tod14"));

            #endregion
        }

        public override void Play(Voicelines linetype)
        {
            if (linetype == Voicelines.Victory)
            {
                // A new instance is made from the stored SoundEffect on each call, so two
                // victories close together overlap rather than cut each other off.
                _weShallPrevail.CreateInstance().Play();
            }
            else
            {
                // Values the base switch has no case for, such as the other characters' named
                // lines, play nothing.
                base.Play(linetype);
            }
        }
    }
}
