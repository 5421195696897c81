/*
 * Routes sound requests that arrive as events to named playback channels and tracks which channel
 * owns each running sound. SoundManager2 finds SoundChannel2 components under itself by name and
 * looks up sound entries across every SoundsRegistry in the scene. For each started sound it
 * records a uid-to-channel pair, so later stop, info, parameter and event-handler requests reach
 * that channel; the pair is dropped when a SoundStoped event arrives. SoundSource2 starts sounds
 * through a StartSound event and forgets each uid when its Stoped handler fires. SoundsRegistry
 * makes the manager rescan registries whenever a registry is enabled or disabled.
 */
using System;
using GEvents;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sound manager system
/// </summary>
[RequireComponent(typeof (AutoSubscriber))]
public class SoundManager2 : MonoBehaviour
{
    /// <summary>
    /// Cached registry list, rebuilt by RefreshRegistries, and by GetRegistries whenever it is null
    /// or empty.
    /// </summary>
    private List<SoundsRegistry> m_registries;

	// define default sound effect to play
	public AudioClip DefaultSound;
	
	// параметр определяет, на сколько дешевле становится звук, если он играет на каком-либо второстепенном канале, если громкий канал переключился
	public float AttenuationFactor = 0.15f;
	
	/// <summary>
	/// Overall sound volume
	/// </summary>
	private float m_overallVolume = 1f;

    public SoundChannel2[] GetAllChannels()
    {
        // Channels are looked up afresh on every call, so channels added at runtime are found at
        // once.
        return GetComponentsInChildren<SoundChannel2>();
	}
	
	[EventHandler]
	private SoundChannel2[] HandleGetChannels(Sounds.GetAllChannels ev)
	{
		return GetAllChannels();
	}

	[EventHandler]
	private SoundChannel2 HandleGetChannel(Sounds.GetChannel ev)
	{
		return FindNamedChannel(ev.Channel);
	}

	[EventHandler]
	private SoundChannel2 HandleAddChannel(Sounds.AddChannel ev)
	{
		SoundChannel2 channel = null;
		if (FindNamedChannel(ev.ChannelName) != null)
			Debug.LogWarning(Logs.Fmt("Sound channel '{0}' already exists", ev.ChannelName));
		else
		{
			// The channel is added to the manager's own GameObject, which GetComponentsInChildren
			// includes, so later name lookups find it. A duplicate name returns null after the
			// warning.
			channel = gameObject.AddComponent<SoundChannel2>();
			channel.ChannelName = ev.ChannelName;
		}
		return channel;
	}

	[EventHandler]
	private void HandleSetLoudestChannel(Sounds.SetLoudestChannel ev)
	{
		// The named channel gets the overall volume, and every other channel not flagged
		// IgnoreLoudest drops to AttenuationFactor. An empty name restores all channels to the
		// overall volume. When no channel matches, the others are already attenuated by the time
		// the exception is thrown.
		if (!String.IsNullOrEmpty(ev.Channel))
		{
			bool found = false;
			foreach (var soundChannel in GetComponentsInChildren<SoundChannel2>())
			{
				if (soundChannel.ChannelName == ev.Channel)
				{
					found = true;
					soundChannel.Volume2 = m_overallVolume;
				}
				else
				{
					if (!soundChannel.IgnoreLoudest)
						soundChannel.Volume2 = AttenuationFactor;
				}
			}
		
			if (!found)
				throw new Exception(Logs.Fmt("Attempt to set '{0}' as loudest channel, but it is not exists !", ev.Channel));
		}
		else
		{
			foreach (var soundChannel in GetComponentsInChildren<SoundChannel2>())
			{
				soundChannel.Volume2 = m_overallVolume;
			}	
		}
	}
	
	[EventHandler]
	private void HandleStopChannel(Sounds.StopChannel ev)
	{
		SoundChannel2 channel = Array.Find(GetAllChannels(), c => c.ChannelName == ev.Channel);
		if (channel != null)
			channel.StopAll();
	}
	
	/// <summary>
	/// Links a running sound's uid to the channel that started it.
	/// </summary>
	class SoundEntry
	{
		public Sounds.SoundUid SoundUid;
		public SoundChannel2 Channel;
        public SoundEntry() {}
	}
	
	List<SoundEntry> m_sounds = new List<SoundEntry>();
	
	public void RefreshRegistries()
	{
		m_registries = new List<SoundsRegistry>((SoundsRegistry[])FindObjectsOfType(typeof(SoundsRegistry)));
	}
	
	private List<SoundsRegistry> GetRegistries()
	{
		// An empty list is treated like an uncached one, so each lookup rescans the scene while no
		// registries exist.
		if (m_registries == null || m_registries.Count == 0)
		{
			RefreshRegistries();
        }
		
        return m_registries;
	}
	
	public Sounds.SoundEntry[] GetAllEntries()
	{
		var allEntries = new List<Sounds.SoundEntry>();
		
		GetRegistries().ForEach(reg => allEntries.AddRange(reg.SoundEntries));
		
		return allEntries.ToArray();
	}

	public Sounds.SoundEntry GetEntry(string name)
	{
		if (string.IsNullOrEmpty(name))
        {
			// there is no sense to play unnamed sound
			return null;
		}
		
		Sounds.SoundEntry entry = null;

		// Registries are searched in list order and the first entry with a matching name wins;
		// null is returned when none matches.
		foreach(var reg in GetRegistries()) 
        {
			if ((entry = reg.SoundEntries.Find(e => e.Name == name)) != null)
            {
				break;
			}
		}
		
		return entry;
	}
	
	[EventHandler]
	private Sounds.SoundEntry[] HandleGetAllSoundEntries(Sounds.GetAllSoundEntries ev)
	{
		return GetAllEntries();
	}
	
	[EventHandler]
	private Sounds.SoundEntry HandleGetSoundEntry(Sounds.GetSoundEntry ev)
	{
		return GetEntry(ev.Name);
	}
	
	[EventHandler]
	private Sounds.SoundUid HandleStartSound(Sounds.StartSound ev)
	{
		var uid = Sounds.SoundUid.Empty;
		
		// Repeats of 0, a missing channel name, an unknown channel or a failed start each log a
		// warning and return SoundUid.Empty without tracking anything.
		if (ev.Repeats == 0)
        {
			Debug.LogWarning(Logs.Fmt("Call Sound.StartSound '{0}', but repeats is 0 - sound isn't started", ev.Sound));
		}
        else if (String.IsNullOrEmpty(ev.Channel))
        {
			Debug.LogWarning("Call SoundCalls.PlaySingle, but channel isn't specified !");
        }
        else
        {
			var channel = FindNamedChannel(ev.Channel);

			if (channel == null)
            {
				Debug.LogWarning(Logs.Fmt("Named sound channel '{0}' isn't found.", ev.Channel));
			}
            else 
            {
				uid = Sounds.SoundUid.Wrap(channel.StartSound(ev.Sound, ev.Volume, ev.Pitch, ev.Repeats));

				if (uid.IsEmpty)
                {
					Debug.LogWarning(Logs.Fmt("Sound session not started on '{0}' for '{1}'", channel.ChannelName, ev.Sound));
				
					return Sounds.SoundUid.Empty;
				}
				else if (!m_sounds.Exists(entry => entry.SoundUid == uid))
                {
					// An entry is added only for a uid that is not already tracked.
					m_sounds.Add(new SoundEntry
					{
						SoundUid = uid, 
						Channel  = channel
					});
				}
            }
		}
		
		return uid;
	}

	[EventHandler]
	private void HandleSoundStoped(Sounds.SoundStoped ev)
	{
		m_sounds.RemoveAll(entry => entry.SoundUid == ev.SoundUid);
	}
	
	/// <summary>
	/// Every per-sound request other than a start goes through here. A uid with no tracked entry,
	/// such as one already removed on SoundStoped, raises ArgumentException.
	/// </summary>
	private SoundChannel2 GetChannelOfSound(Guid soundUid)
	{
		var entry = m_sounds.Find(_ => _.SoundUid == soundUid);
		var channel = entry != null ? entry.Channel : null;
		if (channel == null)
			throw new ArgumentException(string.Format("Attempt to stop sound '{0}', but manager don't know their channel", soundUid));

		return channel;
	}
	
	[EventHandler]
	private void HandleStopSound(Sounds.StopSound ev)
	{
		// An empty uid is ignored silently, while an unknown non-empty uid makes GetChannelOfSound
		// throw.
		if (ev.SoundUid == Guid.Empty)
        {
			return;
        }

        GetChannelOfSound(ev.SoundUid).StopSound(ev.SoundUid);
	}
	
	[EventHandler]
	private void SetSoundEventHandler(Sounds.SetSoundEventHandler ev)
	{
		if (ev.SoundUid == Guid.Empty)
			Debug.LogWarning(Logs.Fmt("Attempt to set event handler '{0}' on not started sound session", ev.Event));
		else
			GetChannelOfSound(ev.SoundUid).SetSoundEventHandler(ev.SoundUid, ev.Event, ev.Handler);
	}
	
	[EventHandler]
	private Sounds.SoundInfo HandleGetSoundInfo(Sounds.GetSoundInfo ev)
	{
		Sounds.SoundInfo info = null;
		if (ev.SoundUid == Guid.Empty)
			Debug.LogWarning("Attempt to get sound info on not started sound session");
		else
			info = GetChannelOfSound(ev.SoundUid).GetInfo(ev.SoundUid);
		return info;
		}
	
	[EventHandler]
	private Sounds.ISoundParametersControl HandleGetSoundParametersControl(Sounds.GetSoundParametersControl ev)
	{
		Sounds.ISoundParametersControl control = null;
		if (ev.SoundUid == Guid.Empty)
			Debug.LogWarning("Attempt to get sound parameters control on not started sound session");
		else
		{
			control = GetChannelOfSound(ev.SoundUid).GetParametersControl(ev.SoundUid);
			// A null control is only logged; it is still returned to the caller.
			if (control == null)
				Debug.LogWarning(Logs.Fmt("Channel return NULL for GetParametersControl. Possible sound '{0}' is already stoped", ev.SoundUid));
		}
		return control;
	}
	
    /// <summary>
    /// Gets the named channel.
    /// </summary>
    /// <returns>
    /// The named channel.
    /// </returns>
    private SoundChannel2 FindNamedChannel(string channelName)
	{
		return Array.Find(GetComponentsInChildren<SoundChannel2>(), c => c.ChannelName == channelName);
	}

	private void Awake()
	{
		// Registries are collected at startup so the first lookups need no rescan.
		RefreshRegistries();
	}
}




/// <summary>
/// Source of the main sound effects
/// </summary>
public class SoundSource2 : MonoBehaviour
{
	// Sound channel must be set in inspector
	public string Channel;
	
	/** Sound entry name (be carefull attaching script) */
	public string Sound;
	
	/// <summary>
	/// Passed to StartSound as the play count; 0 makes the manager refuse to start.
	/// </summary>
	public int Repeats = 1;

	public float Pitch = 1.0f;

	public float Volume = 1.0f;

	/// <summary>
	/// If true - will be playing sound on Start()
	/// </summary>
	public bool PlayOnStart = false;

    /// <summary>
    /// Allow start multiple sounds
    /// </summary>
    public bool AllowMultiple = false;

    /// <summary>
    /// Uids of sounds started here and not yet reported stopped; IsPlaying and SoundUid read this
    /// list.
    /// </summary>
    List<Sounds.SoundUid> m_soundUids = new List<Sounds.SoundUid>();

	public override string ToString()
	{
		return Logs.Fmt("Sound Source 2: {0}", Sound);
	}
	
	void Start()
	{
		if (PlayOnStart)
			Play();
    }

    public void Play()
    {
        Play(null);
    }

    public void Play(Action stopedCallback)
    {
        // A new sound starts only when none is tracked or AllowMultiple is set. If one is already
        // playing, a call with a callback throws, and a call without one does nothing.
        if (m_soundUids.Count == 0 || AllowMultiple)
        {
            Sounds.SoundUid soundUid = FuncEvent<Sounds.StartSound, Sounds.SoundUid>.Call(new Sounds.StartSound
            {
                Channel = Channel,
                Sound = Sound,
                Repeats = Repeats,
                Volume = Volume,
                Pitch = Pitch
            });

            // When the start fails, the callback runs at once, so a caller waiting for the end is
            // still notified.
            if (soundUid.IsEmpty)
            {
                if (stopedCallback != null)
                {
                    stopedCallback();
                }
                return;
            }

            m_soundUids.Add(soundUid);
            Sounds.SetSoundEventHandler.Call(soundUid, Sounds.SoundEvent.Stoped, () =>
            {
                // Unity's equality makes a destroyed component compare equal to null, so the
                // handler does nothing once this source is destroyed.
                if (this == null)
                {
                    return;
                }

                if (stopedCallback != null)
                {
                    stopedCallback();
                }

                m_soundUids.Remove(soundUid);
            });
        }
        else if (stopedCallback != null)
        {
            throw new BrokenLogicException("Sound '{0}' already playing and stoped callback != null. Do not know what to do in this case", gameObject);
        }
    }

    public bool IsPlaying
    {
        get { return m_soundUids.Count > 0; }
    }

	public void Stop()
    {
        if (m_soundUids.Count > 0)
        {
            // Stops are issued over a copy, so Stoped handlers that remove uids from m_soundUids
            // do not change the list being walked.
            var newList = new List<Sounds.SoundUid>(m_soundUids);
            newList.ForEach(uid => Sounds.StopSound.Call(uid));
        }
	}
	
	public Guid SoundUid 
	{
		get
        {
			// Only the first tracked uid is exposed, as a Guid.
			return m_soundUids.Count > 0 ? (Guid)m_soundUids[0] : Guid.Empty;
		}
	}
	
	void OnDisable()
	{
		// Stop can throw, for example when the manager no longer tracks a uid. The list is then
		// cleared so the source stops reporting itself as playing.
		try 
        {
			Stop();
		}
        catch (Exception)
        {
			// ignore
			m_soundUids.Clear();
		}
	}
}


/// <summary>
/// Sound effects registry.
/// Use it to specify local sound sets
/// </summary>
[ExecuteInEditMode]
[RequireComponent(typeof (AutoSubscriber))]
public class SoundsRegistry : MonoBehaviour
{	
	// Specify sounds below
	public List<Sounds.SoundEntry> SoundEntries = new List<Sounds.SoundEntry>();

    public bool IsDefault = false;
	
	/// <summary>
	/// Finds one SoundManager2 in the scene and runs fn on it; nothing happens when none exists.
	/// </summary>
	void AccessSoundManager(Action<SoundManager2> fn)
	{
		SoundManager2 manager = (SoundManager2)FindObjectOfType(typeof(SoundManager2));
		if (manager != null)
		{
			fn(manager);	
		}
	}
	
	void OnEnable()
	{
		// Enabling or disabling a registry makes the manager rescan the scene for registries.
		AccessSoundManager(m => m.RefreshRegistries());
	}
	
	void OnDisable()
	{
		AccessSoundManager(m => m.RefreshRegistries());
	}
}
