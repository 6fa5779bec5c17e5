/*
 * Plays one character's voice lines. The constructor loads clips into the lists it inherits from
 * Voice and into private pools, and Play handles Victory and three Lansanix line types itself
 * while passing every other type to base.Play. Two of these types are two-part lines. Play starts
 * the first clip and queues a thread-pool work item that polls that clip's instance until its
 * state is Stopped, waits 200 ms, then plays a second clip. The pools are filled only in the
 * constructor, so they are empty for no instance that Play can reach.
 */
using System.Collections.Generic;
using System.Threading;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace HuntersAndPrey.Core
{
    /// <summary>
    /// Lansanix adds two-part lines: a first clip plays, then a pool thread waits for it to stop and
    /// plays a follow-up.
    /// </summary>
    internal class Lansanix : Voice
    {
        /// <summary>
        /// First halves of the Victory and LansanixFerociousKitty line: three clips, one of which
        /// is chosen on each play.
        /// </summary>
        private readonly
            List<SoundEffect> _ferociousAsABear = new List<SoundEffect>();

        /// <summary>
        /// Second halves played by SoundWaiterFerocious. There are four clips, chosen apart from
        /// the first half, so any first half can be followed by any second half.
        /// </summary>
        private readonly
            List<SoundEffect> _playfulLikeAKitty = new List<SoundEffect>();

        /// <summary>
        /// The single first half of LansanixSwiftShadows. It is loaded once, and Play creates a new
        /// instance from it each time.
        /// </summary>
        private readonly SoundEffect _swiftAsTheShadows;
        /// <summary>
        /// The second half of LansanixSwiftShadows. Each waiter calls CreateInstance on it, so
        /// overlapping triggers each play their own copy rather than sharing one instance.
        /// </summary>
        private readonly SoundEffect _deadlyAsTheNight;

        /// <summary>
        /// The first halves that played last. Each waiter thread is handed its own instance, so a
        /// second trigger does not change what an earlier thread is still polling.
        /// </summary>
        private SoundEffectInstance _instance;
        /// <summary>
        /// The LansanixSwiftShadows instance that played last. The waiter gets the same reference
        /// as its state argument and polls only that argument, so setting this field again later
        /// does not change the instance it is waiting on.
        /// </summary>
        private SoundEffectInstance _shadowsInstance;

        /// <summary>
        /// Clips for LansanixOwO. These are one-part lines and have no follow-up waiter.
        /// </summary>
        private readonly List<SoundEffect> _rawr =
            new List<SoundEffect>();

        /// <summary>
        /// Loads every clip through the ContentManager. If an asset is missing, Load throws and no
        /// Lansanix is built.
        /// </summary>
        public Lansanix(ContentManager content)
        {
            // Eighteen clips are added to the inherited DeathScreams list.
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Lansanix/Lansanix_Tod01_long"));
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Lansanix/Lansanix_Tod01_long_Part1"));
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Lansanix/Lansanix_Tod01_long_Part12"));
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Lansanix/Lansanix_Tod01_long_Part2"));
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Lansanix/Lansanix_Tod01_long_Part3"));
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Lansanix/Lansanix_Tod02"));
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Lansanix/Lansanix_Tod03"));
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Lansanix/Lansanix_Tod04"));
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Lansanix/Lansanix_Tod05"));
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Lansanix/Lansanix_Tod06"));
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Lansanix/Lansanix_Tod07"));
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Lansanix/Lansanix_Tod08"));
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Lansanix/Lansanix_Tod08_Part1"));
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Lansanix/Lansanix_Tod08_Part2"));
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Lansanix/Lansanix_Tod09"));
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Lansanix/Lansanix_Tod10"));
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Lansanix/Lansanix_Tod11"));
            DeathScreams.Add(content.Load<SoundEffect>("Sounds/Lansanix/Lansanix_Tod12"));

            // Eighteen clips are added to the inherited Grunting list.
            Grunting.Add(content.Load<SoundEffect>("Sounds/Lansanix/Lansanix_Grunzen01"));
            Grunting.Add(content.Load<SoundEffect>("Sounds/Lansanix/Lansanix_Grunzen02"));
            Grunting.Add(content.Load<SoundEffect>("Sounds/Lansanix/Lansanix_Grunzen03"));
            Grunting.Add(content.Load<SoundEffect>("Sounds/Lansanix/Lansanix_Grunzen04"));
            Grunting.Add(content.Load<SoundEffect>("Sounds/Lansanix/Lansanix_Grunzen05"));
            Grunting.Add(content.Load<SoundEffect>("Sounds/Lansanix/Lansanix_Grunzen06"));
            Grunting.Add(content.Load<SoundEffect>("Sounds/Lansanix/Lansanix_Grunzen07"));
            Grunting.Add(content.Load<SoundEffect>("Sounds/Lansanix/Lansanix_Grunzen08"));
            Grunting.Add(content.Load<SoundEffect>("Sounds/Lansanix/Lansanix_Grunzen09"));
            Grunting.Add(content.Load<SoundEffect>("Sounds/Lansanix/Lansanix_Grunzen10"));
            Grunting.Add(content.Load<SoundEffect>("Sounds/Lansanix/Lansanix_Grunzen11_high"));
            Grunting.Add(content.Load<SoundEffect>("Sounds/Lansanix/Lansanix_Grunzen12_high"));
            Grunting.Add(content.Load<SoundEffect>("Sounds/Lansanix/Lansanix_Grunzen13_high"));
            Grunting.Add(content.Load<SoundEffect>("Sounds/Lansanix/Lansanix_Grunzen14_high"));
            Grunting.Add(content.Load<SoundEffect>("Sounds/Lansanix/Lansanix_Grunzen15"));
            Grunting.Add(content.Load<SoundEffect>("Sounds/Lansanix/Lansanix_Grunzen16"));
            Grunting.Add(content.Load<SoundEffect>("Sounds/Lansanix/Lansanix_Grunzen17"));
            Grunting.Add(content.Load<SoundEffect>("Sounds/Lansanix/Lansanix_Grunzen18"));

            HeroicLines.Add(content.Load<SoundEffect>("Sounds/Lansanix/Lansanix_The hunt is on01"));
            HeroicLines.Add(content.Load<SoundEffect>("Sounds/Lansanix/Lansanix_The hunt is on02"));
            HeroicLines.Add(content.Load<SoundEffect>("Sounds/Lansanix/Lansanix_Let the hunt begin01"));
            HeroicLines.Add(content.Load<SoundEffect>("Sounds/Lansanix/Lansanix_Let the hunt begin01"));

            // Nine clips are added to the inherited BattleScreams list.
            BattleScreams.Add(content.Load<SoundEffect>("Sounds/Lansanix/Lansanix_Kampfschrei01"));
            BattleScreams.Add(content.Load<SoundEffect>("Sounds/Lansanix/Lansanix_Kampfschrei02"));
            BattleScreams.Add(content.Load<SoundEffect>("Sounds/Lansanix/Lansanix_Kampfschrei03"));
            BattleScreams.Add(content.Load<SoundEffect>("Sounds/Lansanix/Lansanix_Kampfschrei04"));
            BattleScreams.Add(content.Load<SoundEffect>("Sounds/Lansanix/Lansanix_Kampfschrei05"));
            BattleScreams.Add(content.Load<SoundEffect>("Sounds/Lansanix/Lansanix_Kampfschrei06"));
            BattleScreams.Add(content.Load<SoundEffect>("Sounds/Lansanix/Lansanix_Kampfschrei07_good"));
            BattleScreams.Add(content.Load<SoundEffect>("Sounds/Lansanix/Lansanix_Kampfschrei08"));
            BattleScreams.Add(content.Load<SoundEffect>("Sounds/Lansanix/Lansanix_Kampfschrei09"));

            // The two halves of the shadows line are single assets kept as SoundEffect, not as
            // instances, so that each play can create fresh instances.
            _swiftAsTheShadows = content.Load<SoundEffect>("Sounds/Lansanix/Lansanix_Swift as the shadows01");
            _deadlyAsTheNight =
                content.Load<SoundEffect>("Sounds/Lansanix/Lansanix_Deadly as the night01");

            _rawr.Add(content.Load<SoundEffect>("Sounds/Lansanix/Lansanix_Miau01"));
            _rawr.Add(content.Load<SoundEffect>("Sounds/Lansanix/Lansanix_Rawr01"));
            _rawr.Add(content.Load<SoundEffect>("Sounds/Lansanix/Lansanix_Rawr02"));

            // First-half pool for the ferocious line. It must be non-empty, because Play draws
            // from it directly.
            _ferociousAsABear.Add(
                content.Load<SoundEffect>("Sounds/Lansanix/Lansanix_I am ferocious as a bear01"));
            _ferociousAsABear.Add(
                content.Load<SoundEffect>("Sounds/Lansanix/Lansanix_I am ferocious as a bear02"));
            _ferociousAsABear.Add(
                content.Load<SoundEffect>("Sounds/Lansanix/Lansanix_I am ferocious as a bear03"));

            // Second-half pool for the ferocious line, drawn from later on a pool thread.
            _playfulLikeAKitty.Add(
                content.Load<SoundEffect>("Sounds/Lansanix/Lansanix_But also playful like a kitty01"));
            _playfulLikeAKitty.Add(
                content.Load<SoundEffect>("Sounds/Lansanix/Lansanix_But also playful like a kitty02"));
            _playfulLikeAKitty.Add(
                content.Load<SoundEffect>("Sounds/Lansanix/Lansanix_But also playful like a kitty03"));
            _playfulLikeAKitty.Add(
                content.Load<SoundEffect>("Sounds/Lansanix/Lansanix_But also playful like a kitty04"));
        }

        /// <summary>
        /// Returns as soon as the first half has started. For two-part lines the follow-up runs on
        /// a thread-pool thread, so the caller is not held for the length of the clip.
        /// </summary>
        public override void Play(Voicelines linetype)
        {
            switch (linetype)
            {
                // Victory falls through to the same two-part line as LansanixFerociousKitty.
                case Voicelines.Victory:
                case Voicelines.LansanixFerociousKitty:
                    // The instance is stored in the field and also handed to the work item below,
                    // which polls it as its own reference.
                    _instance = GetRandomSoundEffectInstance(_ferociousAsABear);
                    _instance.Play();
                    // The waiter receives the first-half instance as its state object and casts it
                    // back to SoundEffectInstance.
                    ThreadPool.QueueUserWorkItem(SoundWaiterFerocious, _instance);
                    break;
                case Voicelines.LansanixSwiftShadows:
                    // A new instance on each trigger, so the waiter from a previous trigger keeps
                    // polling its own instance.
                    _shadowsInstance = _swiftAsTheShadows.CreateInstance();
                    _shadowsInstance.Play();
                    ThreadPool.QueueUserWorkItem(SoundWaiterShadows, _shadowsInstance);
                    break;
                // A single random clip, started and not kept. No follow-up is queued.
                case Voicelines.LansanixOwO: GetRandomSoundEffectInstance(_rawr).Play(); break;
                // Every other line type, such as grunts, battle screams or death screams, is
                // handled by the Voice base class.
                default: base.Play(linetype); break;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. It checks the passed instance's State over and over until
        /// it reads Stopped, then plays the second half.
        /// </summary>
        private void SoundWaiterShadows(object state)
        {
            var inLoop = true;
            while (inLoop)
            {
                if (((SoundEffectInstance)state).State == SoundState.Stopped)
                {
                    inLoop = false;
                }
            }
            // A 200 ms gap between the end of the first half and the start of the second.
            Thread.Sleep(200);
            _deadlyAsTheNight.CreateInstance().Play();
        }

        /// <summary>
        /// The same wait as SoundWaiterShadows, but the follow-up is picked at random from the
        /// kitty pool.
        /// </summary>
        private void SoundWaiterFerocious(object state)
        {
            var inLoop = true;
            while (inLoop)
            {
                if (((SoundEffectInstance)state).State == SoundState.Stopped)
                {
                    inLoop = false;
                }
            }
            // This 200 ms pause also blocks only the pool thread, not the caller of Play.
            Thread.Sleep(200);
            GetRandomSoundEffectInstance(_playfulLikeAKitty).Play();
        }
    }
}
