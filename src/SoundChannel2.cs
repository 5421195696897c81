/*
 * Plays named sound entries on this game object using a pool of AudioSource components. Each
 * source is wrapped in a private SoundProcessor whose playback runs as an enumerator that the
 * channel steps by hand. StartSound resolves the entry through the GetSoundEntry event, then
 * either reuses a running playback or stops existing ones according to the channel flags, and
 * registers a pooled or new processor. A single coroutine advances every active processor once per
 * frame and moves finished ones to the free stack. Callers refer to playbacks by Guid; a processor
 * clears its id when it finishes, so old ids stop matching. Channel volume is Volume1 times
 * Volume2 and is pushed to every active source whenever either changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundChannel2 : MonoBehaviour {

    public string ChannelName = "SoundChannel";
    /// <summary>
    /// When false and IsSingleSound is false, starting an entry that is already playing returns the
    /// running playback id instead of starting a second copy.
    /// </summary>
    public bool AllowSoundsDuplication;
    /// <summary>
    /// Seconds handed to each processor when it is stopped; the processor caps the fade at the time
    /// left in the current clip.
    /// </summary>
    public float FadeTime = 1.5f;
    /// <summary>
    /// When true the channel keeps one sound: starting the same entry again returns its running id,
    /// while starting a different entry first flags all active playbacks to stop.
    /// </summary>
    public bool IsSingleSound;

    public bool IgnoreLoudest;

    /// <summary>
    /// Idle processors; each keeps its AudioSource on this game object, so sources are reused
    /// rather than added again.
    /// </summary>
    private Stack<SoundProcessor> m_free = new Stack<SoundProcessor>();

    /// <summary>
    /// Processors being stepped by Processing_Routine; finished ones are moved from here to m_free.
    /// </summary>
    private List<SoundProcessor> m_processed = new List<SoundProcessor>();
    /// <summary>
    /// Prevents a second Processing_Routine; set in StartProcess and cleared by the routine when
    /// the active list empties.
    /// </summary>
    private bool m_processingIsStarted;

    private float m_volume1 = 1f;
    private float m_volume2 = 1f;

    /// <summary>
    /// A newly built processor gets its own AudioSource added to this game object, configured not
    /// to play on awake and not to loop, because looping is handled by the processor's repeat loop.
    /// </summary>
    private SoundProcessor GetFreeProcessor() {
        SoundProcessor processor = null;

        if (this.m_free.Count == 0) {
            processor = new SoundProcessor(this);
            processor.Source = this.gameObject.AddComponent<AudioSource>();
            processor.Source.playOnAwake = false;
            processor.Source.loop = false;
        } else {
            processor = this.m_free.Pop();
        }

        return processor;
    }

    /// <summary>
    /// Linear search of active processors; finished playbacks are removed as soon as they end, so
    /// their ids return null here.
    /// </summary>
    private SoundProcessor GetProcessed(Guid playbackUid) {
        return this.m_processed.Find((processor) => {
            return processor.PlaybackUid == playbackUid;
        });
    }

    /// <summary>
    /// Returns Guid.Empty for an unknown entry name. Example: with duplication off and "Click"
    /// already playing, a second StartSound("Click", 0.5f, 1f, 1) returns the first playback's id
    /// and ignores the new volume, pitch and repeats.
    /// </summary>
    public Guid StartSound(string entry, float volume, float pitch, int repeats) {
        var soundEntry = Sounds.GetSoundEntry.Call(entry);

        if (soundEntry == null) {
            return Guid.Empty;
        }

        Guid soundUid = Guid.Empty;

        //if single sound is enabled then only 1 sound is allowed to play in the channel
        //so if the same sound is playing now then just return its playback uid
        //otherwise stop all other sounds, create one and play
        if (IsSingleSound) {
            //try get processor which plays the sound
            var processor = this.m_processed.Find(proc => proc.Sound == soundEntry);

            //if such processor is found then just return existing processor,
            //otherwise stop any other sounds and create the new one
            if (processor != null) {
                soundUid = processor.PlaybackUid;
            } else {
                //stop any other sounds
                this.StopAll();
            }
        } //if sounds duplication is disabled then return only existing sound uid
        else if (!this.AllowSoundsDuplication) {
            var processor = this.m_processed.Find(proc => proc.Sound == soundEntry);

            //if processor which was found has the same sound which we want to play then just return processor uid
            if (processor != null) {
                soundUid = processor.PlaybackUid;
            }
        }

        // Still empty here means no running playback was reused, so a new one is started.
        if (soundUid == Guid.Empty) {
            //no sound was found - create the new one
            var processor = this.GetFreeProcessor();

            // A pooled processor always has a null enumerator, because ClearProcessing runs before
            // the step that sends it to m_free; otherwise InitializeProcessor would throw.
            processor.InitializeProcessor(soundEntry, volume, pitch, repeats);

            // The clip actually starts on the processor's first step: at once if this call
            // launches the coroutine, since Unity runs a coroutine up to its first yield inside
            // StartCoroutine, otherwise on the routine's next pass.
            this.StartProcess(processor);
            soundUid = processor.PlaybackUid;
        }

        return soundUid;
    }

    private void StartProcess(SoundProcessor processor) {
        // Added before SoundStarted is raised, so handlers can already query the playback by id
        // through GetInfo or GetParametersControl.
        this.m_processed.Add(processor);

        var soundStarted = new Sounds.SoundStarted();
        soundStarted.Channel = this.ChannelName;
        soundStarted.SoundUid = processor.PlaybackUid;

        GEvents.ActionEvent<Sounds.SoundStarted>.Call(soundStarted);


        if (!this.m_processingIsStarted) {
            this.m_processingIsStarted = true;
            this.StartCoroutine(this.Processing_Routine());
        }
    }

    public void StopSound(Guid playbackUid) {
        var processor = this.GetProcessed(playbackUid);

        if (processor != null) {
            // Only flags the processor; the fade, the source stop, the end handlers and
            // SoundStoped happen on later steps of the routine.
            processor.Stop(this.FadeTime);
        }
    }

    public void StopAll() {
        // Flags every active processor without removing any, so the list is not changed during
        // ForEach.
        this.m_processed.ForEach(processor => {
            processor.Stop(this.FadeTime);
        });
    }

    /// <summary>
    /// IsPlayed stays true for a playback that is still fading out after a stop, since it remains
    /// in m_processed until its enumerator ends.
    /// </summary>
    public Sounds.SoundInfo GetInfo(Guid playbackUid) {

        Sounds.SoundInfo res = new Sounds.SoundInfo();

        var processor = this.GetProcessed(playbackUid);

        if (processor != null) {
            res.EntryName = processor.Sound.Name;
            res.IsPlayed = true;
        } else {
            res.EntryName = string.Empty;
            res.IsPlayed = false;
        }

        return res;
    }



    public Sounds.ISoundParametersControl GetParametersControl(Guid playbackUid) {
        //if sound is no longer playing then return null
        //otherwise return control for the sound processor

        var processor = this.GetProcessed(playbackUid);

        // A new control is made on every call; it remembers the current id, so it stops working
        // once the processor finishes or is reused.
        return processor != null ? new SoundParametersControl(processor) : null;
    }

    public void SetSoundEventHandler(Guid playbackUid, Sounds.SoundEvent eventType, Action handler) {
        var processor = this.GetProcessed(playbackUid);

        if (processor != null) {
            // Ignored for ids that are not active. The list is cleared when the playback ends, and
            // only RepeatingFinished and Stoped entries are ever invoked, both at the end.
            processor.EventHandlers.Add(new KeyValuePair<Sounds.SoundEvent, Action>(eventType, handler));
        }
    }

    /// <summary>
    /// Steps each active processor once per frame; a false step means its enumerator finished, so
    /// it is removed and pushed to the pool in the same pass. The routine ends when the list is
    /// empty, and StartProcess starts a new one later.
    /// </summary>
    private IEnumerator Processing_Routine() {
        this.m_processingIsStarted = true;

        while (this.m_processed.Count > 0) {

            m_processed.RemoveAll((processor) => {
                var shouldBeRemoved = !processor.ProcessStep();

                if (shouldBeRemoved) {
                    this.m_free.Push(processor);
                }
                return shouldBeRemoved;
            });

            yield return null;
        }

        this.m_processingIsStarted = false;
    }



    /// <summary>
    /// Holds the state of one playback between frames; its Processing enumerator is advanced by the
    /// channel coroutine rather than by Unity.
    /// </summary>
    private class SoundProcessor {
        public AudioSource Source;
        public Sounds.SoundEntry Sound;
        public Guid PlaybackUid;

        private SoundChannel2 m_channel;
        private IEnumerator m_currentProcess;
        private bool m_isStoped;
        private float m_baseVolume;
        private float m_basePitch;
        /// <summary>
        /// Written by Stop and read only when the fade begins.
        /// </summary>
        private float m_fadeTime;

        public List<KeyValuePair<Sounds.SoundEvent, Action>> EventHandlers = new List<KeyValuePair<Sounds.SoundEvent, Action>>();

        public SoundProcessor(SoundChannel2 channel) {
            this.m_channel = channel;
        }

        public float Volume {
            get { return this.m_baseVolume; }
            set {
                // Clamped to 0..1, then multiplied by the channel volume and applied to the source
                // at once.
                this.m_baseVolume = Mathf.Clamp01(value);
                this.UpdateVolume();
            }
        }

        public float Pitch {
            get { return this.Source.pitch; }
            set { this.Source.pitch = value; }
        }

        /// <summary>
        /// Example: base 0.8 with Volume1 0.5 and Volume2 1 gives 0.4.
        /// </summary>
        private float TargetVolume { get { return this.m_baseVolume * this.m_channel.Volume; } }

        public void InitializeProcessor(Sounds.SoundEntry sound, float volume, float pitch, int repeats) {

            if (this.m_currentProcess != null) {
                throw new BrokenLogicException("Can't initialize already Sound Process that is currently is worked .");
            }

            // Example: caller volume 0.5 with entry volume 0.6 gives base 0.3.
            this.m_baseVolume = volume * sound.Volume;
            this.PlaybackUid = Guid.NewGuid();
            this.Sound = sound;
            // Clears whatever the source held from its previous playback.
            this.Source.Stop();
            this.Source.loop = false;
            this.Source.clip = null;
            this.Source.volume = this.TargetVolume;
            this.Source.pitch = sound.Pitch * pitch;
            this.m_isStoped = false;

            // Calling Processing only creates the enumerator; none of its body runs until the
            // first ProcessStep.
            this.m_currentProcess = this.Processing(repeats);
        }

        public void Stop(float fadeTime) {
            this.m_fadeTime = fadeTime;
            this.m_isStoped = true;
        }

        public void UpdateVolume() {
            this.Source.volume = this.TargetVolume;
        }

        public bool ProcessStep() {
            // False when never initialized or once the enumerator completes, which tells the
            // channel to pool this processor.
            return this.m_currentProcess != null ? this.m_currentProcess.MoveNext() : false;
        }

        /// <summary>
        /// A negative repeatsCount loops until stopped, a positive one plays that many clips, and
        /// zero skips the loop (0 &lt; 0 is false) and finishes on the first step. Each pass asks
        /// the entry for NextClip, so sequential or random selection applies per repeat.
        /// </summary>
        private IEnumerator Processing(int repeatsCount) {
            int repeat = 0;

            Func<bool> continueLoop = () => {
                return (repeatsCount < 0)   //always continue (if loops count is negative constant then play forever)
                     || (repeat < repeatsCount);  //broke the loop when complete default count of repeats
            };

            // For a single play the source's own isPlaying flag ends the wait; for repeats the
            // check compares playback time with clip length.
            Func<AudioSource, bool> isPlaying = s => {

                if (repeatsCount != 1) {
                    return s.time < s.clip.length;
                } else {
                    return s.isPlaying;
                }
            };


            //process repeats
            while (continueLoop() && !this.m_isStoped) {

                //get next sound
                this.Source.clip = this.Sound.NextClip;
                this.Source.time = 0f;
                this.Source.Play();

                //wait while sound is playing
                while (isPlaying(this.Source) && !this.m_isStoped) {
                    yield return null;
                }

                // Negative counts are never incremented, so continueLoop stays true until Stop.
                if (repeatsCount > 0) {
                    repeat++;
                }

            }

            //if this process was stopped in the middle then just make fading
            if (this.m_isStoped && this.Source.isPlaying && this.Source.time < this.Source.clip.length && this.m_fadeTime > 0) {
                //make fade for playing sound
                var fadeTime = Mathf.Min(this.m_fadeTime, this.Source.clip.length - this.Source.time);
                // Fades only when stopped mid-clip with a positive fade time; the length is the
                // smaller of FadeTime and the time left, e.g. FadeTime 1.5 with 0.6 s left fades
                // over 0.6 s.
                var countdown = fadeTime;


                do {
                    countdown = countdown - Time.deltaTime;

                    if (countdown < 0) {
                        countdown = 0;
                    }

                    // Linear fall to zero, re-reading TargetVolume each frame so channel volume
                    // changes still apply; with fadeTime 1 and 0.25 s frames the factor goes 0.75,
                    // 0.5, 0.25, 0.
                    var attenuation = countdown / fadeTime;
                    this.Source.volume = this.TargetVolume * attenuation;

                    // No yield after reaching zero, so the silent volume and Source.Stop land on
                    // the same step.
                    if (countdown > 0) {
                        yield return null;
                    }

                } while (countdown > 0 && this.Source.isPlaying);
            }

            this.m_isStoped = false;

            //stop playing
            this.Source.Stop();


            // Runs after the source stops, both for a natural end and for a stop.
            this.EventHandlers.ForEach(handlerEntry => {
                if ((handlerEntry.Key == Sounds.SoundEvent.RepeatingFinished || handlerEntry.Key == Sounds.SoundEvent.Stoped) && handlerEntry.Value != null) {
                    handlerEntry.Value();
                }
            });

            var soundStoped = new Sounds.SoundStoped();
            soundStoped.Channel = this.m_channel.ChannelName;
            soundStoped.SoundUid = this.PlaybackUid;

            GEvents.ActionEvent<Sounds.SoundStoped>.Call(soundStoped);

            //clear
            this.ClearProcessing();
        }

        /// <summary>
        /// A null enumerator lets InitializeProcessor accept this processor again, and the empty id
        /// makes outstanding ids and controls stale.
        /// </summary>
        private void ClearProcessing() {
            this.m_currentProcess = null;
            this.PlaybackUid = Guid.Empty;
            this.EventHandlers.Clear();
            this.m_isStoped = false;
            this.m_fadeTime = 0;
        }
    }


    /// <summary>
    /// Keeps a weak reference plus the id captured at creation and checks both on every access.
    /// </summary>
    private class SoundParametersControl : Sounds.ISoundParametersControl {
        private WeakReference m_processor;
        private Guid m_playbackUid;

        public SoundParametersControl(SoundProcessor processor) {
            this.m_playbackUid = processor.PlaybackUid;
            this.m_processor = new WeakReference(processor);
        }

        float Sounds.ISoundParametersControl.Volume {
            get {
                return this.Processor.Volume;
            }
            set {
                this.Processor.Volume = value;
            }
        }

        float Sounds.ISoundParametersControl.Pitch {
            get {
                return this.Processor.Pitch;
            }
            set {
                this.Processor.Pitch = value;
            }
        }

        Guid Sounds.ISoundParametersControl.SoundUid {
            get { return this.m_playbackUid; }
        }

        bool Sounds.ISoundParametersControl.IsPlaying {
            // Becomes false once the playback ends, because its id is cleared or replaced on
            // reuse.
            get { return this.m_processor.IsAlive && ((SoundProcessor)this.m_processor.Target).PlaybackUid == this.m_playbackUid; }
        }

        /// <summary>
        /// Throws InvalidOperationException if the processor was collected or now carries a
        /// different id.
        /// </summary>
        private SoundProcessor Processor {
            get {
                if (!this.m_processor.IsAlive) {
                    throw new InvalidOperationException("Attempt to access to destroyed SoundProcessor object !");
                }
                var processor = (SoundProcessor)this.m_processor.Target;

                if (processor.PlaybackUid != this.m_playbackUid) {
                    throw new InvalidOperationException(Logs.Fmt("Attempt to access to finalized sound session (sound is stoped). Sound uid '{0}' is invalid", this.m_playbackUid));
                }

                return processor;
            }
        }

    }

    /// <summary>
    /// Volume1 and Volume2 multiply into the channel volume, which is re-applied to every active
    /// source at once.
    /// </summary>
    public float Volume1 {
        get { return this.m_volume1; }
        set {
            this.m_volume1 = value;
            this.UpdateVolume();
        }
    }

    public float Volume2 {
        get { return this.m_volume2; }
        set {
            this.m_volume2 = value;
            this.UpdateVolume();
        }
    }

    private float Volume {
        get { return this.m_volume1 * this.m_volume2; }
    }




    /// <summary>
    /// During a fade this writes the full target volume, and the next fade step re-applies its
    /// attenuation.
    /// </summary>
    private void UpdateVolume() {
        this.m_processed.ForEach(p => p.UpdateVolume());
    }
}
