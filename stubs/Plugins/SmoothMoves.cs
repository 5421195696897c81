// Stand-in for the SmoothMoves asset-store plug-in (bone animation): the animation component's
// play state and its user triggers, which a host fires as an animation's key frame would.
using System.Collections.Generic;
using UnityEngine;

namespace SmoothMoves
{
    public delegate void UserTriggerDelegate(UserTriggerEvent triggerEvent);

    public class UserTriggerEvent
    {
        public string animationName;
    }

    public class BoneAnimation : MonoBehaviour
    {
        readonly List<UserTriggerDelegate> m_triggers = new List<UserTriggerDelegate>();
        string m_playing;

        public void Play(string clipName) { m_playing = clipName; }

        public bool IsPlaying(string clipName) { return m_playing != null && m_playing == clipName; }

        public void RegisterUserTriggerDelegate(UserTriggerDelegate d) { m_triggers.Add(d); }

        /// <summary>Not the plug-in's API: the host's call, firing a user trigger as the playing clip's key frame would.</summary>
        public void FireUserTrigger()
        {
            var e = new UserTriggerEvent { animationName = m_playing };
            foreach (var d in m_triggers.ToArray())
            {
                d(e);
            }
        }
    }
}
