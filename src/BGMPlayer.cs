/*
 * Plays background music on two AudioSource channels created in Awake and cross-fades between
 * them. Play starts the new clip on nextChannel while the other channel fades out, then swaps
 * nextChannel, so the channel opposite nextChannel is the one started last. Clips load
 * asynchronously, from an asset bundle or from Resources under Audios/BGM, and are cached by file
 * name. The fade coroutines only change audioVolumeFadeRate; Update turns those rates into real
 * volumes every frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Text;

namespace LORBEVIA {
public class BGMPlayer : SingletonMonoBehaviour<BGMPlayer> {

	/// <summary>
	/// These clips are loaded in Awake, and UnloadUnusedAudioClip never removes them.
	/// </summary>
	[SerializeField] private string[] preLoadClipFileName;

	private static readonly string BGMDir = "Audios/BGM/";

	private AudioSource[] audioSources;

	/// <summary>
	/// Play and Stop find the other channel with 1 - nextChannel, which holds only when there are
	/// exactly two channels.
	/// </summary>
	private static readonly int ChannelNum = 2;
	private static readonly float bgmVolumeRate 	= 0.5f;	//ボリュームレート

	/// <summary>
	/// The channel the next Play will use. The other index is the channel started last.
	/// </summary>
	private int nextChannel = 0;

	/** オーディオクリップ */
	private Dictionary<string, AudioClip> audioClips = new Dictionary<string, AudioClip>();
	private string currentClipName = string.Empty;

	/** ボリュームのフェードレート */
	private float[] audioVolumeFadeRate;

	private Coroutine fadeInCoroutine   = null;
	private Coroutine fadeOutCoroutine  = null;
	/// <summary>
	/// Names whose load is in progress, so that LoadAudioClip does not start the same load twice.
	/// </summary>
	private List<string> loadingAudioList = new List<string>();

	private StringBuilder stringBuilder = new StringBuilder();

	private float masterVolume = 1f;
	/// <summary>
	/// A new value reaches the channels on the next Update, through UpdateVolume.
	/// </summary>
	public float MasterVolume {
		get { return masterVolume; }
		set {
			if (masterVolume != value) {
				masterVolume = value;
			}
		}
	}

	public string CurrentClipName { get { return currentClipName; } }

	/// <summary>
	/// Resets only the channel toggle. Playback and currentClipName are left as they are.
	/// </summary>
	public void SetupParam() {
		nextChannel = 0;
	}

	public void Play(string fileName, float fadeinDuration = 1f, float fadeoutDuration = 1f, float fadeinDelay = 1f, bool isLoop = true) {
		Utility.DebugLog("### bgm play : " + fileName);

		//現在再生しているものと同じならなにもしない
		if (this.currentClipName == fileName)
			return;

		//次に再生するチャンネル
		int channel 		= nextChannel;
		//次に再生するチャンネルの裏（停止するチャンネル）
		int backChannel = 1 - nextChannel;

		// A cross-fade happens only when the other channel is sounding. Otherwise the new track
		// starts without the fade-in delay.
		if (audioSources[backChannel] != null && audioSources[backChannel].isPlaying) {
			// A fade-out still running from the last switch is on the channel about to be reused.
			// That channel is stopped at once and the old coroutine is cancelled before the new
			// fade-out starts.
			if (this.fadeOutCoroutine != null) {
				this.audioSources[this.nextChannel].Stop();

				StopCoroutine(this.fadeOutCoroutine);
				this.fadeOutCoroutine = null;
			}

			//停止するチャンネルのフェードアウト開始
			this.fadeOutCoroutine = StartCoroutine(Fadeout(fadeoutDuration, backChannel));
		} else {
			fadeinDelay = 0f;
		}

		//再生するチャンネルがすでに再生中なら再生コマンドは送らない
		//これがないと他のシーンへの遷移で次の曲にもどって、続けて再生が始まる
		if (audioSources[channel].isPlaying) {
			// Returning here leaves nextChannel and currentClipName unchanged.
			return;
		}

		//再生するチャンネルの準備が整ったらフェードイン開始
		StartCoroutine(AsyncLoadAndPlayAudio(fileName, fadeinDuration, fadeinDelay, channel, isLoop));

		//再生バッファ交代
		nextChannel = 1 - nextChannel;
		// This is set before the load finishes, so a repeated Play of the same name during loading
		// returns early.
		currentClipName = fileName;
	}

	/// <summary>
	/// Fades out the channel started last. currentClipName is cleared even when nothing is playing,
	/// so the next Play of any name goes ahead.
	/// </summary>
	public void Stop(float fadeoutDuration = 1f) {
		//次に再生するチャンネルの裏（停止するチャンネル）
		int channel = 1 - nextChannel;

		if (audioSources[channel].isPlaying) {
			if (this.fadeOutCoroutine != null) {
				this.audioSources[this.nextChannel].Stop();

				StopCoroutine(this.fadeOutCoroutine);
				this.fadeOutCoroutine = null;
			}

			this.fadeOutCoroutine = StartCoroutine(Fadeout(fadeoutDuration, channel));
		}
		currentClipName = string.Empty;
	}

	/// <summary>
	/// Reports the channel started last. While that track is still loading or waiting out its
	/// fade-in delay, this returns false.
	/// </summary>
	public bool IsPlaying() {
		//次に再生するチャンネルの裏（停止するチャンネル）
		int channel = 1 - nextChannel;
		return audioSources[channel].isPlaying;
	}

	public bool IsLoopPlaying() {
		int channel = 1 - nextChannel;
		return audioSources[channel].loop;
	}

	/// <summary>
	/// オーディオクリップが読み込み済みか調べます
	/// </summary>
	/// <returns><c>true</c>, if the audio clip is loaded, <c>false</c> otherwise.</returns>
	/// <param name="fileName">Audio clip file name.</param>
	public bool IsLoadedAudioClip(string fileName) {
		return audioClips.ContainsKey(fileName);
	}

	/// <summary>
	/// オーディオクリップを読み込みます
	/// </summary>
	public void LoadAudioClip(string fileName) {
		if (IsLoadedAudioClip(fileName))
			return;

		if(loadingAudioList.Contains(fileName))
			return;

		StartCoroutine(AsyncLoadAudioClip(fileName));
	}

	private float GetVolume() {
		// For example, a MasterVolume of 0.8 gives a channel volume of 0.4 at full fade rate.
		return MasterVolume * bgmVolumeRate;
	}


	//オーディオの調整
	private void UpdateVolume() {
		for (int i = 0; i < ChannelNum; ++i) {
			audioSources[i].volume = audioVolumeFadeRate[i] * GetVolume();
		}
	}

	private void UpdatePitch() {
		for (int i = 0; i < ChannelNum; ++i) {
		}
	}

	/// <summary>
	/// 再生中の音楽をフェードアウトさせます
	/// </summary>
	private IEnumerator Fadeout(float duration, int channel) {
		// Each frame advances currentTime by the frame's unscaled delta, so a fade lasts its duration
		// at any frame rate and time scale. A duration of 0 stops the channel at once.
		float currentTime = 0f;
		float firstVol = audioVolumeFadeRate[channel];
		while (duration > currentTime) {
			currentTime += Time.unscaledDeltaTime;
			audioVolumeFadeRate[channel] = Mathf.Clamp01(firstVol * (duration - currentTime) / duration);
			yield return null;
		}

		audioSources[channel].Stop();
	}

	/// <summary>
	/// 再生予定した音楽をフェードインさせます
	/// </summary>
	private IEnumerator Fadein(float duration, float delay, int channel) {
		yield return new WaitForSeconds(delay);

		// The rate is set to 0 and one frame is yielded, so that Update applies zero volume before
		// Play starts the clip.
		if (duration > 0) {
			audioVolumeFadeRate[channel] = 0f;
			yield return null;
		}

		//フェードアウトの時に停止してしまっているので改めて再生
		audioSources[channel].Play();

		float currentTime = 0f;

		while (duration > currentTime) {
			currentTime += Time.unscaledDeltaTime;
			audioVolumeFadeRate[channel] = Mathf.Clamp01(currentTime / duration);
			yield return null;
		}
		// This covers a duration of 0, where the loop never runs and the track starts at full
		// rate.
		audioVolumeFadeRate[channel] = 1f;
	}

	private IEnumerator AsyncLoadAndPlayAudio(string fileName, float duration, float delay, int channel, bool isLoop) {
		//ロードする必要があればする
		yield return StartCoroutine(AsyncLoadAudioClip(fileName));

		// A newer Play or a Stop came while this track was loading: it is no longer the track to play.
		if (this.currentClipName != fileName)
			yield break;

		//フェードイン開始
		if (this.fadeInCoroutine != null) {
			// Only one fade-in runs at a time; a newer Play cancels the previous one's pending
			// fade-in.
			StopCoroutine(this.fadeInCoroutine);
			this.fadeInCoroutine = null;
		}

		// If the load produced no AudioClip, nothing was cached, and this lookup throws
		// KeyNotFoundException.
		audioSources[channel].clip = audioClips[fileName];
		audioSources[channel].loop = isLoop;

		//フェードインのコルーチンを開始
		this.fadeInCoroutine = StartCoroutine(Fadein(duration, delay, channel));
	}

	private IEnumerator AsyncLoadAudioClip(string fileName) {
		// A load of the same name already in progress (a preload, say) is waited for, not started again.
		while (loadingAudioList.Contains(fileName))
			yield return null;

		if (IsLoadedAudioClip(fileName))
			yield break;

		AudioClip clip = null;
		Utility.DebugLog("### Audio File " + fileName + " load start.");

		loadingAudioList.Add(fileName);

		if (IsAssetBundleFile(fileName)) {
			var request = SingletonMonoBehaviour<AssetBundleManager>.Instance.LoadAssetAsync(fileName);

			while (!request.isDone) {
				yield return null;
			}

			clip = request.asset as AudioClip;
		} else {
			stringBuilder.Length = 0;
			// For example, a file name of "title" gives the Resources path "Audios/BGM/title".
			stringBuilder.AppendFormat("{0:s}{1:s}", BGMDir, fileName);
			ResourceRequest resReq = Resources.LoadAsync(stringBuilder.ToString());
			while (!resReq.isDone) {
				yield return null;
			}
			clip = resReq.asset as AudioClip;
		}

		// A failed load, or an asset that is not an AudioClip, caches nothing, so
		// IsLoadedAudioClip stays false.
		if (clip != null) {
			audioClips.Add(fileName, clip);
		}

		Utility.DebugLog("### Audio File " + fileName + " load end.");

		loadingAudioList.Remove(fileName);
	}


	protected override void Awake() {
		base.Awake();

		// A temporary template object. It is cloned once per channel under this transform and
		// destroyed after the loop.
		GameObject audioSourcePrefab = new GameObject("AudioSource", typeof(AudioSource));

		//オーディオソースのチャンネル初期化
		audioVolumeFadeRate = new float[ChannelNum];
		audioSources = new AudioSource[ChannelNum];
		for (int i = 0; i < ChannelNum; ++i) {
			GameObject child = Instantiate(audioSourcePrefab, transform);
			child.name = "BGMPlayerAudioSource_" + i;

			var player = child.GetComponent<AudioSource>();
			audioSources[i] = player;
			audioSources[i].volume = GetVolume();
			audioSources[i].loop = true;
			audioVolumeFadeRate[i] = 1f;
		}

		DestroyImmediate(audioSourcePrefab);

		//あらかじめ設定したぶんをロードしておく
		foreach (var name in this.preLoadClipFileName) {
			this.LoadAudioClip(name);
		}
	}

	private void Start() {
		//セーブデータのボリュームを適用
		var saveLoadManager = SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager();
		SaveLoadManager.SaveData saveData = saveLoadManager.GetSaveData;
		// From Start on, the saved bgmVolume replaces the default master volume of 1.
		MasterVolume = saveData.bgmVolume;
	}

	private void Update() {
		UpdateVolume();
		UpdatePitch();
	}

	/// <summary>
	/// 使われていないオーディオクリップをDictionaryから削除する
	/// 実際の削除はGCによって削除されるのを期待
	/// </summary>
	public void UnloadUnusedAudioClip() {
		// The keys are copied so that entries can be removed inside the loop.
		List<string> clipNames = new List<string>(audioClips.Keys);

		foreach (string clipName in clipNames) {
			bool isPlayingClip = false;

			foreach (AudioSource channel in audioSources) {
				if (audioClips[clipName] == channel.clip) {
					isPlayingClip = true;
					break;
				}
			}
			foreach (string name in preLoadClipFileName) {
				if (clipName == name) {
					isPlayingClip = true;
					break;
				}
			}

			//リソースを開放
			if (isPlayingClip == false && audioClips[clipName]) {
				audioClips[clipName].UnloadAudioData();

				audioClips.Remove(clipName);
			}
		}

		// Removing the dictionary entries drops this player's references, so Unity can free those
		// clips here.
		Resources.UnloadUnusedAssets();
	}

	public static bool IsAssetBundleFile(string filename) {
		return SingletonMonoBehaviour<AssetBundleManager>.Instance.IsAssetBundleResource(string.Empty, filename);
	}
}
}
