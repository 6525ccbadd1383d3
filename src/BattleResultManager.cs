/*
 * Plays the result jingle in place of the battle music: it remembers the current BGM clip and its
 * loop flag, stops the BGM, plays the labelled sound, waits for it to end, then restarts the
 * remembered BGM. An auto-tap timer starts alongside it. If the object is destroyed mid-jingle,
 * OnDestroy stops the coroutine and resumes the BGM itself.
 */
using System.Collections;
using UnityEngine;

namespace LORBEVIA
{
	public class BattleResultManager : MonoBehaviour
	{
		[SerializeField]
		private float autoTapTime = 5.0f;

		[SerializeField]
		private EventTimer eventTimer;
		[SerializeField]
		private SimpleSoundPlayer soundPlayer;

		[SerializeField]
		private string soundPlayLabel = "BattleResult";

		private readonly float resumeBGMDelay;

		private string resumeBGMName = string.Empty;
		private Coroutine coroutine;
		private bool isResumeBGMLoop;

		private void Start()
		{
			if(eventTimer != null)
			{
				eventTimer.StartTimer(autoTapTime);
			}
			coroutine = StartCoroutine(PlayJingleProc());
		}

		private void OnDestroy()
		{
			// After the jingle has finished, resumeBGMName is already empty, so ResumeBGM here
			// only stops the sound if it is still playing.
			if(coroutine != null)
			{
				StopCoroutine(coroutine);
				ResumeBGM();
				coroutine = null;
			}
		}

		private void ResumeBGM()
		{
			if(SingletonMonoBehaviour<SEPlayer>.Instance.IsPlaying(soundPlayLabel))
			{
				SingletonMonoBehaviour<SEPlayer>.Instance.Stop(soundPlayLabel);
			}
			if(!string.IsNullOrEmpty(resumeBGMName))
			{
				SingletonMonoBehaviour<BGMPlayer>.Instance.Play(resumeBGMName, 0.5f, 0f, resumeBGMDelay, isResumeBGMLoop);
			}
		}

		private IEnumerator PlayJingleProc()
		{
			resumeBGMName = string.Empty;
			isResumeBGMLoop = false;
			if(SingletonMonoBehaviour<BGMPlayer>.Instance.IsPlaying())
			{
				resumeBGMName = SingletonMonoBehaviour<BGMPlayer>.Instance.CurrentClipName;
				isResumeBGMLoop = SingletonMonoBehaviour<BGMPlayer>.Instance.IsLoopPlaying();
			}

			SingletonMonoBehaviour<BGMPlayer>.Instance.Stop(1f);

			soundPlayer.PlayOneShot(soundPlayLabel);

			// Skips one frame after starting the sound before polling IsPlaying for the label.
			yield return null;
			while(SingletonMonoBehaviour<SEPlayer>.Instance.IsPlaying(soundPlayLabel))
			{
				yield return null;
			}

			ResumeBGM();
			resumeBGMName = string.Empty;
		}
	}
}
