// Replacement for the publisher SDK's sound manager: no audio here, a sound that plays on an unmuted layer is a
// log line; each layer's mute state is kept in PlayerPrefs, so it survives a restart.
using System.Collections.Generic;
using TabTale.Audio;
using UnityEngine;

namespace TabTale
{
    public enum SoundLayer
    {
        Main,
        Music
    }

    public class SoundManager
    {
        private static readonly SoundLayer[] layers = { SoundLayer.Main, SoundLayer.Music };
        private Dictionary<SoundLayer, bool> mutedBeforeMuteAll;

        /// <summary>Plays one of the sound's variants on the layer.</summary>
        public void PlaySound(List<string> sound, SoundLayer layer = SoundLayer.Main, bool loop = false)
        {
            if (sound == null || sound.Count == 0 || IsLayerMuted(layer))
            {
                return;
            }
            Debug.Log("Sound (" + layer + (loop ? ", loop" : "") + "): " + string.Join("|", sound));
        }

        public void PlaySound(List<string> sound, bool loop)
        {
            PlaySound(sound, SoundLayer.Main, loop);
        }

        public void StopSound(List<string> sound, SoundLayer layer = SoundLayer.Main)
        {
        }

        public void StopSoundLayer(SoundLayer layer)
        {
        }

        public bool IsLayerMuted(SoundLayer layer)
        {
            return AudioMuteState.IsMuted(layer.ToString());
        }

        public void MuteSoundLayer(SoundLayer layer)
        {
            AudioMuteState.SetMuted(layer.ToString(), true);
        }

        public void UnMuteSoundLayer(SoundLayer layer)
        {
            AudioMuteState.SetMuted(layer.ToString(), false);
        }

        /// <summary>Mutes every layer (e.g. while a video ad plays), remembering how each one was.</summary>
        public void MuteAllLayers()
        {
            if (mutedBeforeMuteAll == null)
            {
                mutedBeforeMuteAll = new Dictionary<SoundLayer, bool>();
                foreach (SoundLayer layer in layers)
                {
                    mutedBeforeMuteAll[layer] = IsLayerMuted(layer);
                }
            }
            foreach (SoundLayer layer in layers)
            {
                MuteSoundLayer(layer);
            }
        }

        /// <summary>Unmutes every layer; with restoreLayers, the layers muted before MuteAllLayers stay muted.</summary>
        public void UnMuteAllLayers(bool restoreLayers)
        {
            foreach (SoundLayer layer in layers)
            {
                bool wasMuted = restoreLayers && mutedBeforeMuteAll != null && mutedBeforeMuteAll[layer];
                AudioMuteState.SetMuted(layer.ToString(), wasMuted);
            }
            mutedBeforeMuteAll = null;
        }
    }
}

namespace TabTale.Audio
{
    /// <summary>The sound layers' mute flags, kept in PlayerPrefs.</summary>
    public static class AudioMuteState
    {
        public static bool IsMuted(string layer)
        {
            return TabTale.Plugins.PlayerPrefsEx.PlayerPrefsExtended.GetBool("SoundLayerMuted." + layer, false);
        }

        public static void SetMuted(string layer, bool muted)
        {
            TabTale.Plugins.PlayerPrefsEx.PlayerPrefsExtended.SetBool("SoundLayerMuted." + layer, muted);
        }
    }
}

namespace TabTale.Plugins.PlayerPrefsEx
{
    /// <summary>PlayerPrefs for bool values (stored as 0 or 1).</summary>
    public static class PlayerPrefsExtended
    {
        public static bool GetBool(string key, bool defaultValue)
        {
            return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
        }

        public static void SetBool(string key, bool value)
        {
            PlayerPrefs.SetInt(key, value ? 1 : 0);
        }
    }
}
