/*
 * Plays a two-part spoken line for this character: a random first-half clip starts at once, and a
 * thread-pool work item waits for it to stop, pauses, then plays a random second-half clip.
 * HeroicLine, Victory and GarvotoWanderer all take this two-part path, while DeathScream,
 * BattleScream and Grunting go to Voice.Play and its base lists. The constructor fills both half
 * lists, adds them to HeroicLines, and loads the grunts, battle screams and death screams. The
 * background work shares two things with this class: the instance passed as the work item's
 * argument and the second-half list it reads from.
 */
using System.Collections.Generic;
using System.Threading;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace HuntersAndPrey.Core
{
    internal class Garvoto : Voice
    {
        /// <summary>
        /// The first half that played last. Each background waiter is handed its own instance, so a
        /// second trigger does not change what an earlier waiter watches.
        /// </summary>
        private SoundEffectInstance _instance;

        /// <summary>
        /// First halves of the two-part line; one is chosen at random and started on the calling
        /// thread.
        /// </summary>
        private readonly List<SoundEffect> _comeCloserWanderer = new List<SoundEffect>();
        /// <summary>
        /// Second halves; read from the background thread once the first half has stopped.
        /// </summary>
        private readonly List<SoundEffect> _soICanCutYouUp = new List<SoundEffect>();

        public Garvoto(ContentManager content)
        {
            _comeCloserWanderer.Add(content.Load<SoundEffect>("Sounds/Garvoto/Garvoto_Come Closer Wanderer01"));
            _comeCloserWanderer.Add(content.Load<SoundEffect>("Sounds/Garvoto/Garvoto_Come Closer Wanderer02"));
            _comeCloserWanderer.Add(content.Load<SoundEffect>("Sounds/Garvoto/Garvoto_Come Closer Wanderer03"));
            _soICanCutYouUp.Add(content.Load<SoundEffect>("Sounds/Garvoto/Garvoto_So I Can Cut You Up01"));
            _soICanCutYouUp.Add(content.Load<SoundEffect>("Sounds/Garvoto/Garvoto_So I Can Cut You Up02"));
            _soICanCutYouUp.Add(content.Load<SoundEffect>("Sounds/Garvoto/Garvoto_So I Can Cut You Up03"));
            _soICanCutYouUp.Add(content.Load<SoundEffect>("Sounds/Garvoto/Garvoto_So I Can Cut You Up04"));

            HeroicLines.AddRange(_comeCloserWanderer);
            HeroicLines.AddRange(_soICanCutYouUp);

            #region Grunting

            // Grunting
            Grunting.Add(content.Load<SoundEffect>("Sounds/Garvoto/Garvoto_Grunzen01"));
            Grunting.Add(content.Load<SoundEffect>("Sounds/Garvoto/Garvoto_Grunzen02"));
            Grunting.Add(content.Load<SoundEffect>("Sounds/Garvoto/Garvoto_Grunzen03"));
            Grunting.Add(content.Load<SoundEffect>("Sounds/Garvoto/Garvoto_Grunzen04"));
            Grunting.Add(content.Load<SoundEffect>("Sounds/Garvoto/Garvoto_Grunzen05"));
            Grunting.Add(content.Load<SoundEffect>("Sounds/Garvoto/Garvoto_Grunzen06"));
            Grunting.Add(content.Load<SoundEffect>("Sounds/Garvoto/Garvoto_Grunzen07"));
            Grunting.Add(content.Load<SoundEffect>("Sounds/Garvoto/Garvoto_Grunzen08"));
            Grunting.Add(content.Load<SoundEffect>("Sounds/Garvoto/Garvoto_Grunzen09"));
            Grunting.Add(content.Load<SoundEffect>("Sounds/Garvoto/Garvoto_Grunzen10"));
            Grunting.Add(content.Load<SoundEffect>("Sounds/Garvoto/Garvoto_Grunzen11"));
            Grunting.Add(content.Load<SoundEffect>("Sounds/Garvoto/Garvoto_Grunzen12"));

            #endregion

            #region BattleScreams

            // BattleScreams
            BattleScreams.Add(content.Load<SoundEffect>("Sounds/Garvoto/Garvoto_Kampfschrei01"));
            BattleScreams.Add(content.Load<SoundEffect>("Sounds/Garvoto/Garvoto_Kampfschrei02"));
            BattleScreams.Add(content.Load<SoundEffect>("Sounds/Garvoto/Garvoto_Kampfschrei03"));
            BattleScreams.Add(content.Load<SoundEffect>("Sounds/Garvoto/Garvoto_Kampfschrei04"));

            #endregion

            #region DeathScream

            // DeathScream
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Garvoto/Garvoto_Tod01"));
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Garvoto/Garvoto_Tod02"));
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Garvoto/Garvoto_Tod03"));
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Garvoto/Garvoto_Tod04"));
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Garvoto/Garvoto_Tod05"));
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Garvoto/Garvoto_Tod06"));
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Garvoto/Garvoto_Tod07"));
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Garvoto/Garvoto_Tod08"));
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Garvoto/Garvoto_Tod09"));
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Garvoto/Garvoto_Tod10"));
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Garvoto/Garvoto_Tod11"));

            #endregion
        }

        public override void Play(Voicelines linetype)
        {
            if (linetype == Voicelines.HeroicLine || linetype == Voicelines.Victory || linetype == Voicelines.GarvotoWanderer)
            {
                _instance = GetRandomSoundEffectInstance(_comeCloserWanderer);
                // Play must run before the work item is queued: a freshly created instance reports
                // Stopped, so a waiter that checked it first would exit at once and the second
                // half would start over the first.
                _instance.Play();
                // The call returns without waiting; the rest of the line plays on a thread-pool
                // thread, so the caller is never held up for the length of the first clip.
                ThreadPool.QueueUserWorkItem(SoundWaiter, _instance);
            }
            else
            {
                // Any other value, including the other characters' named lines, goes to the base
                // class; values the base switch has no case for play nothing.
                base.Play(linetype);
            }
        }

        /// <summary>
        /// Busy-waits until the first instance, handed in as the state, reports Stopped, waits 200 ms,
        /// then plays the second half. The gap keeps the two clips from running straight into each
        /// other.
        /// </summary>
        private void SoundWaiter(object state)
        {
            var stillPlaying = true;
            while (stillPlaying)
            {
                // The state argument must be a SoundEffectInstance; the cast throws on anything
                // else.
                if (((SoundEffectInstance)state).State == SoundState.Stopped)
                {
                    stillPlaying = false;
                }
            }
            Thread.Sleep(200);
            // The second half is picked independently of the first, so 3 first halves times 4
            // second halves give 12 possible full lines, for example first-half index 1 followed
            // by second-half index 3.
            GetRandomSoundEffectInstance(_soICanCutYouUp).Play();
        }
    }
}
