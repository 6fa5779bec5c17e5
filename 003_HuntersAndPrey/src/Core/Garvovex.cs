/*
 * Fills the four Voice lists and two private lists from the content manager in the constructor;
 * Play then draws a random clip, either from a private list or, through Voice.Play, from a base
 * list. The huh clips are shared between a private list and Grunting, while the taunt clips live
 * only in their private list.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace HuntersAndPrey.Core
{
    /// <summary>
    /// Voice set for Garvovex. Victory plays a taunt, and GarvovexHuh plays one of the "huh" clips.
    /// </summary>
    internal class Garvovex : Voice
    {
        /// <summary>
        /// Two huh clips; the same objects are also added to Grunting.
        /// </summary>
        private readonly List<SoundEffect> _sickLaughter = new List<SoundEffect>();
        private readonly List<SoundEffect> _taunt = new List<SoundEffect>();

        public Garvovex(ContentManager content)
        {
            #region Grunting

            // Grunting
            _sickLaughter.Add(content.Load<SoundEffect>("Sounds/Garvovex/Garvovex_Huh01"));
            _sickLaughter.Add(content.Load<SoundEffect>("Sounds/Garvovex/Garvovex_Huh02"));
            // Grunting receives these two before the two grunts, so a Grunting request has a 2 in
            // 4 chance of playing a huh clip as well.
            Grunting.AddRange(_sickLaughter);

            Grunting.Add(content.Load<SoundEffect>("Sounds/Garvovex/Garvovex_Grunzen01"));
            Grunting.Add(content.Load<SoundEffect>("Sounds/Garvovex/Garvovex_Grunzen02"));

            #endregion

            #region HeroicLines

            // HeroicLines
            _taunt.Add(content.Load<SoundEffect>("Sounds/Garvovex/Garvovex_That how u shoot bo huh01"));
            _taunt.Add(content.Load<SoundEffect>("Sounds/Garvovex/Garvovex_That how u shoot bo huh02"));

            HeroicLines.Add(
                content.Load<SoundEffect>("Sounds/Garvovex/Garvovex_I am trained in the art of the bo01"));
            HeroicLines.Add(content.Load<SoundEffect>("Sounds/Garvovex/Garvovex_Is that normal here01"));
            HeroicLines.Add(content.Load<SoundEffect>("Sounds/Garvovex/Garvovex_You have strange customs here01"));

            #endregion

            #region BattleScreams

            // BattleScreams
            BattleScreams.Add(content.Load<SoundEffect>("Sounds/Garvovex/Garvovex_Kampfschrei01"));

            #endregion

            #region DeathScream

            // DeathScream
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Garvovex/Garvovex_Tod01"));
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Garvovex/Garvovex_Tod02"));
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Garvovex/Garvovex_Tod03"));
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Garvovex/Garvovex_Tod04"));
            // The whole take and its two parts are separate entries, giving 7 death screams in
            // total.
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Garvovex/Garvovex_Tod05_good"));
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Garvovex/Garvovex_Tod05_good_Part1"));
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Garvovex/Garvovex_Tod05_good_Part2"));

            #endregion
        }

        /// <summary>
        /// Victory and GarvovexHuh use private lists. Every other value falls through to the base
        /// class.
        /// </summary>
        public override void Play(Voicelines linetype)
        {
            switch (linetype)
            {
                case Voicelines.Victory:
                    GetRandomSoundEffectInstance(_taunt).Play();
                    break;

                case Voicelines.GarvovexHuh:
                    GetRandomSoundEffectInstance(_sickLaughter).Play();
                    break;

                default:
                    base.Play(linetype);
                    break;
            }
        }
    }
}
