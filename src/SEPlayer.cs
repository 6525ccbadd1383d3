/*
 * Plays sound effects and voice clips through a fixed pool of ten AudioSource children, loading
 * each clip from Resources on first use and caching it by file name. Channels 0 and 1 take
 * unlabelled one-shots for SE and voice; channels 2 to 9 are handed out by FindFreeChannel to
 * labelled or looping sounds and are later found again by that label. Looping sounds start and
 * stop through a fade coroutine that only changes a per-channel fadeRate. Update then turns master
 * volume, the per-tag rate and fadeRate into each AudioSource's volume every frame. Awake must
 * build the channels before any play call, and Start reads the saved master volumes.
 */
using UnityEngine;
using System.Collections;
using System.Text;
using System.Collections.Generic;
namespace LORBEVIA
{
    public class SEPlayer : SingletonMonoBehaviour<SEPlayer>
    {
        /// <summary>
        /// File names loaded from the SE directory in Awake; StopAndUnloadAudioClip keeps these
        /// clips cached while unloading all others.
        /// </summary>
        [SerializeField] string[] preLoadClipFileName;

        public enum Tag
        {
            SE,
            Voice,
        }

        /// <summary>
        /// Indices of the reserved one-shot channels; Num (2) is the first pooled channel, so every
        /// label search and free-channel scan runs from Num up to ChannelNum.
        /// </summary>
        enum FixedChannel
        {
            OneShot,
            VoiceOneShot,
            Num,
        }


        [System.Serializable]
        public class LabelledAudioSource
        {
            public AudioSource audioSource;
            public string label = string.Empty;
            public Tag tag;
            /// <summary>
            /// Multiplier from 0 to 1 that UpdateVolume applies on top of the master volume each
            /// frame; the fade coroutine animates it, and 1 means no fade.
            /// </summary>
            public float fadeRate = 1f;
        }


        /// <summary>
        /// Built in Awake with ChannelNum entries; any method that indexes it will fail if called
        /// before Awake.
        /// </summary>
        LabelledAudioSource[] labelledAudioSources;
        /// <summary>
        /// Keyed by file name alone, so once a name is cached, a later load of the same name from
        /// the other directory returns the clip that is already cached.
        /// </summary>
        Dictionary<string, AudioClip> audioClips = new Dictionary<string, AudioClip>();
        /// <summary>
        /// Hash codes of AudioSources that currently have a fade coroutine running, used so at most
        /// one fade runs per source at a time.
        /// </summary>
        HashSet<int> controlAudioHash = new HashSet<int>();
        float seMasterVolume = 1.0f;
        float voiceMasterVolume = 1.0f;

        static readonly string SEDir = "Audios/SE/";
        static readonly string VoiceDir = "Audios/Voice/";

        /// <summary>
        /// SE volume is seMasterVolume times this rate, e.g. a master volume of 0.5 gives 0.5 * 0.8
        /// = 0.4; voice uses a rate of 1.
        /// </summary>
        static readonly float seVolumeRate = 0.8f;
        static readonly float voiceVolumeRate = 1f;

        static readonly int ChannelNum = 10;

        public float SEMasterVolume
        {
            set
            {
                if (seMasterVolume != value)
                {
                    seMasterVolume = value;
                }
            }
            get
            {
                return seMasterVolume;
            }
        }

        public float VoiceMasterVolume
        {
            set
            {
                if (voiceMasterVolume != value)
                {
                    voiceMasterVolume = value;
                }
            }
            get
            {
                return voiceMasterVolume;
            }
        }

        /// <summary>
        /// SE用ワンショット再生
        /// </summary>
        public void PlayOneShot(string fileName, string label = "")
        {
            Play(SEDir, fileName, false, label, Tag.SE);
        }

        public void PlayVoice(string fileName, string label = "")
        {
            Play(VoiceDir, fileName, false, label, Tag.Voice);
        }

        /// <summary>
        /// Accepts any index from 0 to 9, pooled channels included, and sets neither label nor
        /// loop. The tag only chooses the directory and the starting volume, and UpdateVolume keeps
        /// using that tag on later frames. time is the start position in seconds.
        /// </summary>
        public void PlayFixedChannel(string fileName, int channel, Tag tag, float time = 0f)
        {
            if (channel < 0 || labelledAudioSources.Length <= channel)
            { return; }

            LoadAudioClip((tag == Tag.SE) ? SEDir : VoiceDir, fileName);
            float vol = (tag == Tag.SE) ? GetSEVolume() : GetVoiceVolume();
            labelledAudioSources[channel].audioSource.time = time;
            labelledAudioSources[channel].audioSource.volume = vol;
            // If the clip could not be loaded, this dictionary lookup throws KeyNotFoundException.
            labelledAudioSources[channel].audioSource.clip = audioClips[fileName];
            labelledAudioSources[channel].audioSource.Play();
            labelledAudioSources[channel].tag = tag;
        }

        /// <summary>
        /// Always loads from the SE directory and tags the channel SE. The fade coroutine then
        /// starts the clip looping and raises fadeRate from 0 to 1 over fadeinDuration. The channel
        /// from FindFreeChannel is not playing, so the coroutine's fade-out step is skipped here.
        /// If all pooled channels are busy, nothing plays.
        /// </summary>
        public void PlayLoop(string fileName, string label, float fadeinDuration = 1f, float fadeoutDuration = 1f)
        {
            LoadAudioClip(SEDir, fileName);
            int channel = FindFreeChannel();
            if (channel != -1)
            {
                labelledAudioSources[channel].label = label;
                labelledAudioSources[channel].tag = Tag.SE;
                StartCoroutine(FadeStopAndPlay(fadeinDuration, fadeoutDuration, labelledAudioSources[channel].audioSource, audioClips[fileName], channel));
            }
        }

        /// <summary>
        /// Returns the state of the first pooled channel whose label matches; if no channel has
        /// that label, it returns false.
        /// </summary>
        public bool IsPlaying(string label)
        {
            for (int i = (int)FixedChannel.Num; i < ChannelNum; ++i)
            {
                if (labelledAudioSources[i].label == label)
                {
                    return IsPlaying(i);
                }
            }

            return false;
        }

        /// <summary>
        /// 空きチャンネルを探す
        /// </summary>
        public int FindFreeChannel()
        {
            for (int i = (int)FixedChannel.Num; i < ChannelNum; ++i)
            {
                // AudioSourceが再生中でない場合はチャンネルを返す
                if (!IsPlaying(i))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Picks the last pooled channel with a matching label. If no label matches, -1 is passed
        /// on and Stop(int) ignores it.
        /// </summary>
        public void Stop(string label)
        {
            int channel = -1;
            for (int i = (int)FixedChannel.Num; i < ChannelNum; ++i)
            {
                if (labelledAudioSources[i].label == label)
                {
                    channel = i;
                }
            }

            Stop(channel);
        }

        /// <summary>
        /// Uses the same last-match search as Stop; the fade-out coroutine later clears the label.
        /// </summary>
        public void StopLoop(string label, float fadeoutDuration = 1f)
        {
            int channel = -1;
            for (int i = (int)FixedChannel.Num; i < ChannelNum; ++i)
            {
                if (labelledAudioSources[i].label == label)
                {
                    channel = i;
                }
            }

            StopLoopPlay(channel, fadeoutDuration);
        }

        /// <summary>
        /// StartCoroutine runs the coroutine at once up to its first yield, and SyncLoadAudioClip
        /// loads before yielding, so the clip is already cached when ContainsKey is checked.
        /// </summary>
        public bool LoadAudioClip(string dir, string fileName)
        {
            StartCoroutine(SyncLoadAudioClip(dir, fileName));

            return audioClips.ContainsKey(fileName);
        }

        /// <summary>
        /// First stops every pooled channel, then clears the clip, label and fadeRate of all ten
        /// channels, including the two one-shot channels.
        /// </summary>
        public void StopAndUnloadAudioClip()
        {
            for (int i = (int)FixedChannel.Num; i < ChannelNum; ++i)
            {
                Stop(i);
            }

            foreach (LabelledAudioSource lass in labelledAudioSources)
            {
                lass.audioSource.clip = null;
                lass.label = string.Empty;
                lass.fadeRate = 1f;

            }

            List<string> keyList = new List<string>(audioClips.Keys);
            foreach (string key in keyList)
            {
                // 常に読み込み済みのファイルは除外
                bool allow = false;
                for (int i = 0; i < preLoadClipFileName.Length; i++)
                {
                    if (key == preLoadClipFileName[i])
                    {
                        allow = true;
                        break;
                    }
                }

                // The Unity object test skips clips that have already been destroyed, and such
                // entries stay in the dictionary.
                if (!allow && audioClips[key])
                {
                    audioClips[key].UnloadAudioData();
                    audioClips.Remove(key);
                }
            }

            // Stopping the fade coroutines mid-way leaves their hashes in controlAudioHash.
            // Clearing the set afterwards keeps those sources from rejecting every later fade.
            StopAllCoroutines();
            controlAudioHash.Clear();

            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// With an empty label, the sound goes to the fixed one-shot channel for its tag. Otherwise
        /// it takes a pooled channel and is recorded under the label so it can be found, checked or
        /// stopped later.
        /// </summary>
        void Play(string dir, string fileName, bool loop, string label, Tag tag)
        {
            LoadAudioClip(dir, fileName);
            if (string.IsNullOrEmpty(label))  // 特にラベルが設定されていない場合はワンショットで再生
            {
                if(tag== Tag.SE)
                {
                    labelledAudioSources[(int)FixedChannel.OneShot].audioSource.volume = GetSEVolume();
                    labelledAudioSources[(int)FixedChannel.OneShot].audioSource.loop = loop;
                    // PlayOneShot leaves the source's clip unchanged, so repeated calls layer on
                    // this single channel instead of cutting each other off.
                    labelledAudioSources[(int)FixedChannel.OneShot].audioSource.PlayOneShot(audioClips[fileName]);
                    labelledAudioSources[(int)FixedChannel.OneShot].tag = tag;
                }
                else
                {
                    labelledAudioSources[(int)FixedChannel.VoiceOneShot].audioSource.volume = GetVoiceVolume();
                    labelledAudioSources[(int)FixedChannel.VoiceOneShot].audioSource.loop = loop;
                    labelledAudioSources[(int)FixedChannel.VoiceOneShot].audioSource.PlayOneShot(audioClips[fileName]);
                    labelledAudioSources[(int)FixedChannel.VoiceOneShot].tag = tag;
                }
            }
            else
            {
                // When every pooled channel is busy, the request is dropped without any signal to
                // the caller.
                int channel = FindFreeChannel();
                if (channel != -1)
                {
                    if (tag == Tag.SE)
                    {
                        labelledAudioSources[channel].audioSource.volume = GetSEVolume();
                    }
                    else
                    {
                        labelledAudioSources[channel].audioSource.volume = GetVoiceVolume();
                    }
                    labelledAudioSources[channel].audioSource.time = 0f;
                    labelledAudioSources[channel].audioSource.loop = loop;
                    labelledAudioSources[channel].audioSource.clip = audioClips[fileName];
                    labelledAudioSources[channel].audioSource.Play();
                    labelledAudioSources[channel].label = label;
                    labelledAudioSources[channel].tag = tag;
                }
            }
        }

        /// <summary>
        /// A channel counts as busy while it is playing, and also when it is not playing but its
        /// playback position is above zero.
        /// </summary>
        bool IsPlaying(int channel)
        {
            return (labelledAudioSources[channel].audioSource.isPlaying || 0f < labelledAudioSources[channel].audioSource.time);
        }

        void Stop(int channel)
        {
            // Nothing happens for -1 (no label matched), for a channel without a clip, or for an
            // idle channel.
            if (channel == -1 || labelledAudioSources[channel].audioSource.clip == null || !IsPlaying(channel))
            {
                return;
            }

            labelledAudioSources[channel].audioSource.Stop();
            labelledAudioSources[channel].audioSource.clip = null;
            labelledAudioSources[channel].label = string.Empty;
        }

        void StopLoopPlay(int channel, float fadeoutDuration = 1f)
        {
            if (channel == -1 || labelledAudioSources[channel].audioSource.clip == null || !IsPlaying(channel))
            {
                return;
            }
            // A null next clip makes the coroutine only fade out over fadeoutDuration and then
            // stop.
            StartCoroutine(FadeStopAndPlay(0f, fadeoutDuration, labelledAudioSources[channel].audioSource, null, channel));
        }

        float GetSEVolume()
        {
            return seMasterVolume * seVolumeRate;
        }

        float GetVoiceVolume()
        {
            return voiceMasterVolume * voiceVolumeRate;
        }

        /// <summary>
        /// Runs every frame from Update, so it overwrites the volume that the play methods set and
        /// is the only place where fadeRate takes effect.
        /// </summary>
        void UpdateVolume()
        {
            foreach (LabelledAudioSource las in labelledAudioSources)
            {
                if (las.tag == Tag.SE)
                {
                    las.audioSource.volume = GetSEVolume() * las.fadeRate;
                }
                else
                {
                    las.audioSource.volume = GetVoiceVolume() * las.fadeRate;
                }
            }
        }

        void UpdatePitch()
        {
            foreach (LabelledAudioSource las in labelledAudioSources)
            {
            }
        }

        /// <summary>
        /// Fades the channel out if it is busy, stops it and clears its label, then plays nextClip
        /// looping with a fade-in. With no nextClip, it ends after the stop.
        /// </summary>
        IEnumerator FadeStopAndPlay(float fadeInDuration, float fadeOutDuration, AudioSource audioSource, AudioClip nextClip, int channel)
        {
            int hash = audioSource.GetHashCode();
            // A second request for a source that is already fading ends here at once and is not
            // queued.
            if (controlAudioHash.Contains(hash))
            {
                yield break;
            }
            controlAudioHash.Add(hash);

            if (IsPlaying(channel))
            {
                if (0 <= channel)
                {
                    float currentTime = 0;
                    float firstVol = labelledAudioSources[channel].fadeRate;
                    while (fadeOutDuration > currentTime)
                    {
                        // Unscaled time keeps fades running even when Time.timeScale is 0.
                        currentTime += Time.unscaledDeltaTime;

                        // Scales down from the starting fadeRate. For example, with firstVol 1, a
                        // duration of 2 and 0.5 s elapsed, (2 - 0.5) / 2 gives 0.75.
                        labelledAudioSources[channel].fadeRate = Mathf.Clamp01(firstVol * (fadeOutDuration - currentTime) / fadeOutDuration);
                        yield return null;
                    }
                }

                audioSource.Stop();
                // Resetting fadeRate to 1 here lets the next sound on this channel start at full
                // volume.
                labelledAudioSources[channel].label = string.Empty;
                labelledAudioSources[channel].fadeRate = 1f;
            }

            if (nextClip == null)
            {
                controlAudioHash.Remove(hash);
                yield break;
            }

            audioSource.clip = nextClip;
            audioSource.loop = true;
            audioSource.Play();
            if (0 <= channel)
            {
                float currentTime = 0;
                while (fadeInDuration > currentTime)
                {
                    currentTime += Time.unscaledDeltaTime;
                    // Rises linearly; for example, a 1 s fade-in 0.25 s in gives 0.25. Afterwards
                    // it is set to exactly 1, because the last frame can stop below 1.
                    labelledAudioSources[channel].fadeRate = Mathf.Clamp01(currentTime / fadeInDuration);
                    yield return null;
                }
                labelledAudioSources[channel].fadeRate = 1f;
            }

            controlAudioHash.Remove(hash);
        }

        IEnumerator SyncLoadAudioClip(string dir, string fileName)
        {
            if (audioClips.ContainsKey(fileName))
            {
                yield break;
            }

            // Reuses one shared builder to form the Resources path, directory followed by file
            // name.
            stringBuilder.Length = 0;
            stringBuilder.AppendFormat("{0:s}{1:s}", dir, fileName);
            AudioClip clip = (AudioClip)Resources.Load(stringBuilder.ToString());
            // A path that does not load is not cached, so later lookups by that name throw.
            if (clip != null)
            {
                audioClips.Add(fileName, clip);
            }

            yield break;
        }

        StringBuilder stringBuilder = new StringBuilder();

        protected override void Awake()
        {
            base.Awake();

            // Temporary template object; each channel is a child clone of it, and the template is
            // destroyed once the pool is built.
            GameObject prefab = new GameObject("AudioSource", typeof(AudioSource));
            // 再生用AudioSourceの用意
            labelledAudioSources = new LabelledAudioSource[ChannelNum];
            for (int i = 0; i < ChannelNum; ++i)
            {
                labelledAudioSources[i] = new LabelledAudioSource();
                GameObject inst = Instantiate(prefab, transform);
                inst.name = "SEPlayerAudioSource_" + i;
                labelledAudioSources[i].audioSource = inst.GetComponent<AudioSource>();
            }
            DestroyImmediate(prefab);

            // Preloaded names are always looked up in the SE directory.
            foreach (string f in preLoadClipFileName)
            {
                LoadAudioClip(SEDir, f);
            }

            controlAudioHash.Clear();
        }

        /// <summary>
        /// Reads the saved volumes in Start rather than Awake, after the GameData singleton has
        /// been set up.
        /// </summary>
        void Start()
        {
            SaveLoadManager manager = GameData.Instance.GetSaveLoadManager();
            SaveLoadManager.SaveData saveData = manager.GetSaveData;
            SEMasterVolume = saveData.seVolume;
            VoiceMasterVolume = saveData.voiceVolume;
        }

        /// <summary>
        /// Recomputes all channel volumes every frame so that changes to master volume and fades
        /// apply at once.
        /// </summary>
        void Update()
        {
            UpdateVolume();
            UpdatePitch();
        }
    }
}
