/*
 * Base for the character voice sets: subclasses fill four protected lists in their constructors,
 * and Play picks one clip at random from the list that matches the requested line type. Subclasses
 * override Play to catch their own values and call back into it for the rest.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;

namespace HuntersAndPrey.Core
{
    internal abstract class Voice
    {
        private static readonly Random Rnd = new Random();

        protected readonly List<SoundEffect> DeathScreams = new List<SoundEffect>();
        protected readonly List<SoundEffect> BattleScreams = new List<SoundEffect>();
        protected readonly List<SoundEffect> Grunting = new List<SoundEffect>();
        protected readonly List<SoundEffect> HeroicLines = new List<SoundEffect>();

        public virtual void Play(Voicelines linetype)
        {
            // With no default case, any value not listed here returns without playing anything,
            // and Victory reuses HeroicLines.
            switch (linetype)
            {
                case Voicelines.DeathScream:
                    GetRandomSoundEffectInstance(DeathScreams).Play();
                    break;

                case Voicelines.HeroicLine:
                    GetRandomSoundEffectInstance(HeroicLines).Play();
                    break;

                case Voicelines.Grunting:
                    GetRandomSoundEffectInstance(Grunting).Play();
                    break;

                case Voicelines.BattleScream:
                    GetRandomSoundEffectInstance(BattleScreams).Play();
                    break;

                case Voicelines.Victory:
                    GetRandomSoundEffectInstance(HeroicLines).Play();
                    break;
            }
        }

        protected SoundEffectInstance GetRandomSoundEffectInstance(List<SoundEffect> list)
        {
            // Rnd.Next(Count) yields 0 to Count-1, so four clips give 0 to 3; an empty list throws
            // on index 0.
            return list[Rnd.Next(list.Count)].CreateInstance();
        }
    }
}
