/*
 * Plays short sound effects by tag through one shared AudioSource, using the first clip entry
 * whose tag matches. A tag with no entry plays nothing. Static PlayAudio goes through the private
 * Instance, which Awake sets and which otherwise comes from a scene search.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AldaRio.Audio
{
    public class AudioManager : MonoBehaviour
    {
        [SerializeField] private AudioSource audioSource;
        [SerializeField] private List<AudioEntry> clips;

        private static AudioManager instance;
        private static AudioManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindFirstObjectByType<AudioManager>();
                }
                return instance;
            }
        }

        private void Awake()
        {
            instance = this;
        }

        public static void PlayAudio(AudioTag tag)
        {
            foreach (AudioEntry entry in Instance.clips)
            {
                if (entry.Tag == tag)
                {
                    // PlayOneShot lets clips overlap instead of cutting off the one already
                    // playing.
                    Instance.audioSource.PlayOneShot(entry.Clip);
                    return;
                }
            }
        }

        [Serializable]
        private struct AudioEntry
        {
            public AudioTag Tag;
            public AudioClip Clip;
        }
    }
}
