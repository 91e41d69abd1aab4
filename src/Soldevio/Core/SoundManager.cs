/*
 * Tracks every sound item, each added by its constructor. Each Update drops destroyed items and
 * gives finished sounds back to their pool.
 */
using System.Collections.Generic;

namespace Soldevio.Core
{
    /// <summary>
    /// Keeps the live sound items: a sound played to its end goes back to its pool.
    /// </summary>
    public class SoundManager : Singleton<SoundManager>
    {
        private List<SoundResItem> m_listItem = new List<SoundResItem>();

        public void AddItem(SoundResItem item)
        {
            m_listItem.Add(item);
        }

        public void Update(float delayTime, float smoothDeltaTime)
        {
            m_listItem.RemoveAll(item => item.hasDestroy);
            foreach (SoundResItem item in m_listItem.ToArray())
            {
                // A non-looping source that has stopped with time above 0 counts as finished. A
                // clip that has not started yet has time 0 and is kept.
                if (!item.freeInPool && item.hasLoadAudio && !item.audioSource.loop && !item.audioSource.isPlaying && 0 < item.audioSource.time)
                {
                    item.Free(false);
                }
            }
        }

        public void ClearSoundAndMusic()
        {
            foreach (SoundResItem item in m_listItem)
            {
                if (!item.hasDestroy)
                {
                    item.StopSound();
                }
            }
            // Pools are cleared only after every live item has been stopped.
            GameSoundPool.Instance.ClearAllPool(-1);
        }
    }
}
