/*
 * Defines the data and event contracts of the sound system. SoundEntry describes one named sound:
 * its clips, pitch, volume and whether clips are picked in order or at random. It produces the
 * next clip on demand and falls back to the scene's SoundManager2 default when it has none.
 * SoundUid wraps a playback Guid and compares by value. The remaining classes are GEvents request
 * and notification types; many also carry a static Call helper that fills an instance and
 * dispatches it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Sounds {

    [Serializable]
    public class SoundEntry {
        public string Name;
        public string Description;
        public List<AudioClip> Clips;
        /// <summary>
        /// Multiplied by the caller's pitch when SoundChannel2 initializes a playback.
        /// </summary>
        public float Pitch;
       

        public enum SequenceModeType {
            /// <summary>
            /// Clips playing sequentially
            /// </summary>
            Sequentially,
            /// <summary>
            /// Clips playing randomly
            /// </summary>
            Random
        }

        /// <summary>
        /// Only consulted when the entry has two or more clips.
        /// </summary>
        public SequenceModeType SequenceMode = SequenceModeType.Random;

        /// <summary>
        /// Громкость данного звука (от 0 до 1)
        /// </summary>
        public float Volume = 1f;

        /// <summary>
        /// Kept out of serialization and rebuilt lazily; once built it is cached, so changing
        /// SequenceMode afterwards has no effect on this instance.
        /// </summary>
        [NonSerialized]
        private Func<UnityEngine.AudioClip> m_nextClipGenerator;
        private AudioClip m_current;

        /// <summary>
        /// Endless cycle over the clip indices; with three clips it yields 0, 1, 2, 0, 1 and so on.
        /// </summary>
        private IEnumerator<AudioClip> CreateSequenceGenerator() {
            int index = 0;

            while (true) {

                var clip = Clips[index];
                yield return clip;

                var lastIndex = Clips.Count - 1;
                index = (index == lastIndex) ? 0 : (index + 1);
            }
        }

        /// <summary>
        /// Builds the generator on first use only, choosing the sequential enumerator or a random
        /// generator over Clips according to SequenceMode.
        /// </summary>
        private Func<UnityEngine.AudioClip> GetNextClipGenerator() {

            if (m_nextClipGenerator == null) {

                switch (this.SequenceMode) {
                    case SequenceModeType.Sequentially:
                        var generator = this.CreateSequenceGenerator();
                        this.m_nextClipGenerator = () => {
                            if (!generator.MoveNext()) {
                                throw new Exception("Fail to gen next clip");
                            }

                            return generator.Current;
                        };
                        break;

                    case SequenceModeType.Random:
                        m_nextClipGenerator = Randomizer.CreateRandomGenerator(this.Clips);
                        break;

                    default: break;
                }

            }
            return m_nextClipGenerator;
        }


        /// <summary>
        /// With exactly one clip it returns that clip without touching the generator; with two or
        /// more it asks the generator. With no clips, or a null result, it returns DefaultSound
        /// from the first SoundManager2 found in the scene, or null when there is none; that search
        /// runs on every such call.
        /// </summary>
        public AudioClip NextClip {
            get {
                m_current = null;

                if (this.Clips.Count > 0) {

                    if (this.Clips.Count == 1) {
                        m_current = this.Clips[0];
                    } else {
                        m_current = this.GetNextClipGenerator().Invoke();
                    }
                }

                //just take default clip from SoundManager if there are no clips in this container
                if (this.m_current == null) {
                    SoundManager2 soundMgr = (SoundManager2)GameObject.FindObjectOfType(typeof(SoundManager2));
                    if (soundMgr != null) {
                        m_current = soundMgr.DefaultSound;
                    }
                }

                return m_current;
            }
        }


        [System.Serializable]
        public class EditorState {
            public bool IsOpened = false;
            public bool IsHidden;
        }

        public EditorState EdState = new EditorState();
    }

    /// <summary>
    /// Reference type around a Guid: the public constructor creates a fresh id, while Wrap wraps an
    /// existing one.
    /// </summary>
    public class SoundUid {
        private SoundUid(Guid uid) {
            this.m_uid = uid;
        }

        public SoundUid() {
            this.m_uid = Guid.NewGuid();
        }

        private Guid m_uid;
        /// <summary>
        /// Shared instance returned by Empty.
        /// </summary>
        private static SoundUid m_empty = Wrap(Guid.Empty);

        public Guid Uid { get { return this.m_uid; } }
        public bool IsEmpty { get { return this.m_uid == Guid.Empty; } }


        public static SoundUid Wrap(Guid uid) {
            return new SoundUid(uid);
        }

        public static SoundUid Empty { get { return m_empty; } }

        public static bool operator ==(SoundUid uid1, SoundUid uid2) {
            // Two nulls are equal and a single null is unequal; otherwise the Guids are compared.
            // A null SoundUid is therefore unequal to Empty under ==, yet both convert to
            // Guid.Empty.
            return ReferenceEquals(uid1, null) || ReferenceEquals(uid2, null) ? ReferenceEquals(uid1, uid2) : (uid1.m_uid == uid2.m_uid);
        }

        public static bool operator !=(SoundUid uid1, SoundUid uid2) {
            return !(uid1 == uid2);
        }

        
        public static implicit operator Guid(SoundUid uid) {
            return ReferenceEquals(uid, null) ? Guid.Empty : uid.m_uid;
        }
    }


    #region global Events

    [GEvents.EventDescription(HandlerRequirement = GEvents.HandlerRequirementType.Required)]
    public class GetAllSoundEntries : GEvents.FuncEvent<GetAllSoundEntries, SoundEntry[]> { }


    [GEvents.EventDescription(HandlerRequirement = GEvents.HandlerRequirementType.Required)]
    public class GetSoundEntry : GEvents.FuncEvent<GetSoundEntry, SoundEntry> {
        public string Name;

        /// <summary>
        /// Returns whatever the handler supplies; SoundChannel2.StartSound treats null as an
        /// unknown name.
        /// </summary>
        public static SoundEntry Call(string name) {
            var ev = new GetSoundEntry();
            ev.Name = name;
            return GEvents.FuncEvent<GetSoundEntry, SoundEntry>.Call(ev);
        }
    }

    [GEvents.EventDescription(HandlerRequirement = GEvents.HandlerRequirementType.Required)]
    public class StartSound : GEvents.FuncEvent<StartSound, SoundUid> {
        public string Channel;
        public string Sound;
        public float Volume = 1f;
        public float Pitch = 1f;
        /// <summary>
        /// The default of 1 plays once; a negative value, as SoundChannel2 handles it, repeats
        /// until stopped.
        /// </summary>
        public int Repeats = 1;

        /// <summary>
        /// Sends default volume, pitch and repeats, and discards the SoundUid the handler returns.
        /// </summary>
        public static void Call(string channel, string sound) {
            var ev = new StartSound();
            ev.Channel = channel;
            ev.Sound = sound;
            GEvents.FuncEvent<StartSound, SoundUid>.Call(ev);
        }
    }

    

    [GEvents.EventDescription(HandlerRequirement = GEvents.HandlerRequirementType.Required)]
    public class StopSound : GEvents.ActionEvent<StopSound> {
        public SoundUid SoundUid;

        public static void Call(SoundUid soundUid) {
            var ev = new StopSound();
            ev.SoundUid = soundUid;
            // Passing the event object selects the inherited Call overload, so this is not a
            // recursive call; the other helpers below work the same way.
            StopSound.Call(ev);
        }
    }


    [GEvents.EventDescription(HandlerRequirement = GEvents.HandlerRequirementType.Required)]
    public class SetSoundEventHandler : GEvents.ActionEvent<SetSoundEventHandler> {
        public Guid SoundUid;
        public SoundEvent Event;
        /// <summary>
        /// Not filled by the Call helper.
        /// </summary>
        public object Param;
        public Action Handler;

        public static void Call(Guid soundUid, SoundEvent eventType, Action handler) {
            var ev = new SetSoundEventHandler();
            ev.SoundUid = soundUid;
            ev.Event = eventType;
            ev.Handler = handler;
            SetSoundEventHandler.Call(ev);
        }
    }

    public class SoundInfo {
        /// <summary>
        /// SoundChannel2.GetInfo fills this with an empty name and IsPlayed false when the id is
        /// not active.
        /// </summary>
        public string EntryName;
        public bool IsPlayed;

        public override string ToString() {
            return Logs.Fmt("Sound ({0}): played = {1}", this.EntryName, this.IsPlayed);
        }
    }

    [GEvents.EventDescription(HandlerRequirement = GEvents.HandlerRequirementType.Required)]
    public class GetSoundInfo : GEvents.FuncEvent<GetSoundInfo, SoundInfo> {

        public Guid SoundUid;

        public static SoundInfo Call(Guid soundUid) {
            var ev = new GetSoundInfo();
            ev.SoundUid = soundUid;
            return GetSoundInfo.Call(ev);
        }
    }

    [GEvents.EventDescription(HandlerRequirement = GEvents.HandlerRequirementType.Required)]
    public class GetSoundParametersControl : GEvents.FuncEvent<GetSoundParametersControl, ISoundParametersControl> {
        public Guid SoundUid;


        /// <summary>
        /// SoundChannel2.GetParametersControl yields null for a playback that is no longer active.
        /// </summary>
        public static ISoundParametersControl Call(Guid soundUid) {
            var ev = new GetSoundParametersControl();
            ev.SoundUid = soundUid;
            return GetSoundParametersControl.Call(ev);
        }
    }



    [GEvents.EventDescription(HandlerRequirement = GEvents.HandlerRequirementType.Required)]
    public class GetAllChannels : GEvents.FuncEvent<GetAllChannels, SoundChannel2[]> { }

    [GEvents.EventDescription(HandlerRequirement = GEvents.HandlerRequirementType.Required)]
    public class GetChannel : GEvents.FuncEvent<GetChannel, SoundChannel2> {
        public string Channel;

        public static SoundChannel2 Call(string channelName) {
            var ev = new GetChannel();
            ev.Channel = channelName;
            return GetChannel.Call(ev);
        }
    }


    [GEvents.EventDescription(HandlerRequirement = GEvents.HandlerRequirementType.Required)]
    public class AddChannel : GEvents.FuncEvent<AddChannel, SoundChannel2> {
        /// <summary>
        /// No Call helper; the handler returns the created or found channel.
        /// </summary>
        public string ChannelName;
    }

    [GEvents.EventDescription(HandlerRequirement = GEvents.HandlerRequirementType.Required)]
    public class StopChannel : GEvents.ActionEvent<StopChannel> {
        public string Channel;

        public static void Call(string channel) {
            var ev = new StopChannel();
            ev.Channel = channel;
            StopChannel.Call(ev);
        }
    }

    [GEvents.EventDescription(HandlerRequirement = GEvents.HandlerRequirementType.Required)]
    public class SetLoudestChannel : GEvents.ActionEvent<SetLoudestChannel> {
        public string Channel;

        public static void Call(string channelName) {
            var ev = new SetLoudestChannel();
            ev.Channel = channelName;
            SetLoudestChannel.Call(ev);
        }
    }

    [GEvents.EventDescription(HandlerRequirement = GEvents.HandlerRequirementType.NotRequired)]
    public class SoundStarted : GEvents.ActionEvent<SoundStarted> {
        public string Channel;
        public Guid SoundUid;
    }

    [GEvents.EventDescription(HandlerRequirement = GEvents.HandlerRequirementType.NotRequired)]
    public class SoundStoped : GEvents.ActionEvent<SoundStoped> {
        public string Channel;
        public Guid SoundUid;
    }

    #endregion

}
