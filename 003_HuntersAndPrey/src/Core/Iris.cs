/*
 * Loads this character's clips into the four Voice lists, two private lists and two single clips,
 * then maps four character-specific Voicelines values and Victory onto those private sounds. A
 * single clip plays through a fresh instance made on each call, while a private list gives a
 * random pick; every other value is passed to Voice.Play. The moon clip and both private lists are
 * also added to HeroicLines, while the _youShallNotPass clip stays out of every base list.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace HuntersAndPrey.Core
{
    internal class Iris : Voice
    {
        /// <summary>
        /// Reachable only through IrisGandalf and Victory, since it is kept out of every base list.
        /// </summary>
        private readonly SoundEffect _youShallNotPass;
        /// <summary>
        /// Also added to HeroicLines, so it plays either through IrisMoon or as one random heroic
        /// pick.
        /// </summary>
        private readonly SoundEffect _forTheMoon;
        private readonly List<SoundEffect> _onwardsSisters = new List<SoundEffect>();
        private readonly List<SoundEffect> _forThePriestess = new List<SoundEffect>();
        
        public Iris(ContentManager content)
        {
            _youShallNotPass = content.Load<SoundEffect>("Sounds/Iris/Iris_You shall not pass01");
            #region DeathScream

            // DeathScream
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Iris/Iris_Tod01"));
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Iris/Iris_Tod02"));
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Iris/Iris_Tod03"));
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Iris/Iris_Tod04"));
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Iris/Iris_Tod05"));
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Iris/Iris_Tod06"));
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Iris/Iris_Tod07"));
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Iris/Iris_Tod08"));
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Iris/Iris_Tod09"));
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Iris/Iris_Tod10"));
            // 11 death clips, so DeathScream picks with Rnd.Next(11), an index from 0 to 10.
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Iris/Iris_Tod11"));

            #endregion

            #region HeroicLines

            // HeroicLines
            _onwardsSisters.Add(content.Load<SoundEffect>("Sounds/Iris/Iris_Onwards sisters01"));
            _onwardsSisters.Add(content.Load<SoundEffect>("Sounds/Iris/Iris_Onwards sisters02"));
            // Three onwards clips serve IrisOnwards and five priestess clips serve IrisPriestess;
            // each request picks one from its own list at random.
            _onwardsSisters.Add(content.Load<SoundEffect>("Sounds/Iris/Iris_Onwards sisters03_good"));
            _forThePriestess.Add(content.Load<SoundEffect>("Sounds/Iris/Iris_For the priestress01"));
            _forThePriestess.Add(content.Load<SoundEffect>("Sounds/Iris/Iris_For the priestress02"));
            _forThePriestess.Add(content.Load<SoundEffect>("Sounds/Iris/Iris_For the priestress03"));
            _forThePriestess.Add(content.Load<SoundEffect>("Sounds/Iris/Iris_For the priestress04"));
            _forThePriestess.Add(content.Load<SoundEffect>("Sounds/Iris/Iris_For the priestress05_good"));
            _forTheMoon = content.Load<SoundEffect>("Sounds/Iris/Iris_For the moon01");
            // HeroicLines ends with 3 plus 5 plus 1 entries, so a HeroicLine request picks any one
            // of 9; the moon clip, for example, has a 1 in 9 chance.
            HeroicLines.AddRange(_onwardsSisters);
            HeroicLines.AddRange(_forThePriestess);
            HeroicLines.Add(_forTheMoon);
            #endregion

            #region BattleScreams

            // BattleScreams
            BattleScreams.Add(content.Load<SoundEffect>("Sounds/Iris/Iris_Kampfschrei01"));
            BattleScreams.Add(content.Load<SoundEffect>("Sounds/Iris/Iris_Kampfschrei02"));

            #endregion

            #region Grunting

            // Grunting
            Grunting.Add(content.Load<SoundEffect>("Sounds/Iris/Iris_Grunzen01"));
            Grunting.Add(content.Load<SoundEffect>("Sounds/Iris/Iris_Grunzen02"));
            Grunting.Add(content.Load<SoundEffect>("Sounds/Iris/Iris_Grunzen03"));
            Grunting.Add(content.Load<SoundEffect>("Sounds/Iris/Iris_Grunzen04"));
            Grunting.Add(content.Load<SoundEffect>("Sounds/Iris/Iris_Grunzen05"));
            Grunting.Add(content.Load<SoundEffect>("Sounds/Iris/Iris_Grunzen06"));
            Grunting.Add(content.Load<SoundEffect>("Sounds/Iris/Iris_Grunzen07"));
            Grunting.Add(content.Load<SoundEffect>("Sounds/Iris/Iris_Grunzen08"));
            Grunting.Add(content.Load<SoundEffect>("Sounds/Iris/Iris_Grunzen09"));
            Grunting.Add(content.Load<SoundEffect>("Sounds/Iris/Iris_Grunzen10"));
            Grunting.Add(content.Load<SoundEffect>("Sounds/Iris/Iris_Grunzen11"));
            Grunting.Add(content.Load<SoundEffect>("Sounds/Iris/Iris_Grunzen12"));

            #endregion
        }

        public override void Play(Voicelines linetype)
        {
            switch (linetype)
            {
                case Voicelines.IrisGandalf:
                    // A single clip has no list to pick from, so a new instance is made straight
                    // from the SoundEffect on each call.
                    _youShallNotPass.CreateInstance().Play();
                    break;
                
                case Voicelines.IrisOnwards:
                    GetRandomSoundEffectInstance(_onwardsSisters).Play();
                    break;
                
                case Voicelines.IrisMoon:
                    _forTheMoon.CreateInstance().Play();
                    break;
                
                case Voicelines.IrisPriestess:
                    GetRandomSoundEffectInstance(_forThePriestess).Play();
                    break;

                // Victory plays the same clip as IrisGandalf rather than a random heroic line.
                case Voicelines.Victory:
                    _youShallNotPass.CreateInstance().Play();
                    break;

                // DeathScream, BattleScream, Grunting and HeroicLine are handled by the base;
                // values such as GarvovexHuh or the Lansanix entries reach the base switch, match
                // no case and play nothing.
                default:
                    base.Play(linetype);
                    break;
            }
        }
    }
}
