using UnityEngine;

namespace Soldevio.Core
{
    /// <summary>
    /// One sound on an object of its own, with an AudioSource holding the sound's clip.
    /// </summary>
    public class SoundResItem
    {
        private GameObject m_go;
        private AudioSource m_source;
        private string m_strSoundUrl;

        public GameSoundPool soundPool;
        public bool freeInPool;
        public bool isDontDestroy;

        public SoundResItem(string soundUrl)
        {
            m_strSoundUrl = soundUrl;
            m_go = new GameObject("Sound_" + soundUrl);
            m_source = m_go.AddComponent<AudioSource>();
            SoundManager.Instance.AddItem(this);
        }

        public GameObject gameObject
        {
            get { return m_go; }
        }

        public AudioSource audioSource
        {
            get { return m_source; }
        }

        public string soundUrl
        {
            get { return m_strSoundUrl; }
        }

        public bool hasLoadAudio
        {
            get { return null != m_source && null != m_source.clip; }
        }

        public bool hasDestroy
        {
            get { return null == m_go; }
        }

        public void SetAudioClip(AudioClip clip)
        {
            m_source.clip = clip;
        }

        public void StopSound()
        {
            if (null != m_source)
            {
                m_source.Stop();
            }
        }

        /// <summary>
        /// Gives the item back to its pool, or destroys it (and its load) with isDestroy.
        /// </summary>
        public void Free(bool isDestroy)
        {
            if (isDestroy)
            {
                soundPool.DestroySound(this);
            }
            else
            {
                soundPool.FreeSound(this);
            }
        }
    }
}
