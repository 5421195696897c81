/*
 * Declares sound event kinds and two interfaces: one for starting, stopping and listing sounds,
 * one for a single sound's volume, pitch, id and playing state.
 */
using System;

namespace Sounds {

    public enum SoundEvent {
        Stoped,
        RepeatingFinished
    }

    public interface ISoundPlaybackControl {
        string[] AvailableSounds { get; }
        SoundUid[] CurrentSounds { get; }

        void StartSound();
        void StopAll();
    }

    public interface ISoundParametersControl {
        float Volume { get; set; }
        float Pitch { get; set; }
        Guid SoundUid { get; }
        bool IsPlaying { get; }
    }
}
