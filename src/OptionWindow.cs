/*
 * Binds the option screen's controls to the BGM and SE players' master volumes, UserDataHolder's
 * play speed and its special-mode flag. Start copies current values into the sliders and toggles
 * and seeds oldSEVolume and oldVoiceVolume. Each slider callback then writes straight back to its
 * player and switches on an "off" handle image at the lowest setting. SE and voice changes start a
 * sample-playing coroutine that is limited by a running flag and a minimum volume change. Turning
 * special mode on requires downloaded asset bundles, and a mask over the purchase toggles leads
 * non-special users to the shop.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using static LORBEVIA.ServerDataBaseFormat;

namespace LORBEVIA
{
	public class OptionWindow : MonoBehaviour
	{

		[SerializeField]
		private Slider bgmSlider;
		[SerializeField]
		private Slider seSlider;
		[SerializeField]
		private Slider voiceSlider;
		[SerializeField]
		private Slider speedSlider;
		/// <summary>
		/// Index 0 is on for normal mode and index 1 for special mode; every place that sets them
		/// keeps the two opposite.
		/// </summary>
		[SerializeField]
		private Toggle[] purchaseToggle;
		[SerializeField]
		private Image bgmSliderHandleOff;
		[SerializeField]
		private Image seSliderHandleOff;
		[SerializeField]
		private Image voiceSliderHandleOff;
		[SerializeField]
		private Image speedSliderHandleOff;
		/// <summary>
		/// Active, covering the toggles, whenever GameData.IsSpecial() is false; touching it calls
		/// OnPurchaseMask.
		/// </summary>
		[SerializeField]
		private GameObject purchaseMask;

		[SerializeField]
		private string sampleSE = "se001";
		/// <summary>
		/// SampleVoicePlay picks one of these at random each time it plays.
		/// </summary>
		[SerializeField]
		private string[] sampleVoice = { "sample001", "sample002", "sample003", "sample004", "sample005" };

		private bool isRunningSampleSEPlay = false;
		private bool isRunningSampleVoicePlay = false;

		/// <summary>
		/// Volume at which the last sample played. A new sample plays only after the slider moves
		/// at least VolumeThreshold away from it.
		/// </summary>
		private float oldSEVolume;
		private float oldVoiceVolume;
		/// <summary>
		/// Example: last sample at 0.50; a move to 0.53 differs by 0.03 and plays nothing, while a
		/// move to 0.56 plays a sample and stores 0.56.
		/// </summary>
		private static readonly float VolumeThreshold = 0.05f;
		/// <summary>
		/// Seconds the running flag stays set after a sample, so further slider moves within that
		/// time do not start overlapping samples.
		/// </summary>
		private static readonly float SamplePlayWaitTime = 0.7f;

		void Start()
		{
			bgmSlider.value = SingletonMonoBehaviour<BGMPlayer>.Instance.MasterVolume;

			seSlider.value = oldSEVolume = SingletonMonoBehaviour<SEPlayer>.Instance.SEMasterVolume;
			voiceSlider.value = oldVoiceVolume = SingletonMonoBehaviour<SEPlayer>.Instance.VoiceMasterVolume;

			// Non-special users always see speed 1, whatever PlaySpeed holds.
			speedSlider.value = SingletonMonoBehaviour<GameData>.Instance.IsSpecial() ? SingletonMonoBehaviour<UserDataHolder>.Instance.PlaySpeed : 1f;

			purchaseToggle[0].isOn = SingletonMonoBehaviour<UserDataHolder>.Instance.IsEnableSpecialMode ? false : true;
			purchaseToggle[1].isOn = SingletonMonoBehaviour<UserDataHolder>.Instance.IsEnableSpecialMode ? true : false;
			purchaseMask.SetActive(SingletonMonoBehaviour<GameData>.Instance.IsSpecial() ? false : true);
		}

		public void BGMValueChanged(float value)
		{
			// Unity raises onValueChanged when Start assigns slider.value; that call carries the
			// player's own value and returns here without reapplying it.
			if (SingletonMonoBehaviour<BGMPlayer>.Instance.MasterVolume == value)
			{
				return;
			}
			SingletonMonoBehaviour<BGMPlayer>.Instance.MasterVolume = value;        // BGMはリアルタイムに反映させたいので、直接BGMPlayerにセットする

			// At zero the off handle image is shown; any positive value hides it.
			if (value > 0)
			{
				bgmSliderHandleOff.enabled = false;
			}
			else
			{
				bgmSliderHandleOff.enabled = true;
			}
		}

		public void SEValueChanged(float value)
		{
			if (SingletonMonoBehaviour<SEPlayer>.Instance.SEMasterVolume == value)
			{
				return;
			}
			SingletonMonoBehaviour<SEPlayer>.Instance.SEMasterVolume = value;		// SEはリアルタイムに反映させたいので、直接SEPlayerにセットする

			if (value > 0)
			{
				// Started on every positive change; SampleSEPlay itself drops calls that come too
				// soon or change the volume too little.
				this.StartCoroutine(this.SampleSEPlay(OptionWindow.SamplePlayWaitTime));
				seSliderHandleOff.enabled = false;
			}
			else
			{
				seSliderHandleOff.enabled = true;
			}
		}

		private IEnumerator SampleSEPlay(float margin)
		{
			// Another sample is still inside its wait, so this call is ignored.
			if (isRunningSampleSEPlay)
			{
				yield break;
			}
			// Compares against the level of the last sample, not the previous slider value, so
			// slow drags still add up to a sample once the total change reaches the threshold.
			if (Mathf.Abs(SingletonMonoBehaviour<SEPlayer>.Instance.SEMasterVolume - this.oldSEVolume) < OptionWindow.VolumeThreshold)
			{
				yield break;
			}
			isRunningSampleSEPlay = true;

			SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(sampleSE);
			// Recorded after playing so the next threshold check measures from this level.
			oldSEVolume = SingletonMonoBehaviour<SEPlayer>.Instance.SEMasterVolume;
			yield return new WaitForSeconds(margin);
			isRunningSampleSEPlay = false;
		}

		public void VoiceValueChanged(float value)
		{
			if (SingletonMonoBehaviour<SEPlayer>.Instance.VoiceMasterVolume == value)
			{
				return;
			}
			SingletonMonoBehaviour<SEPlayer>.Instance.VoiceMasterVolume = value;     // Voiceはリアルタイムに反映させたいので、直接SEPlayerにセットする

			if (value > 0)
			{
				this.StartCoroutine(this.SampleVoicePlay(OptionWindow.SamplePlayWaitTime));
				voiceSliderHandleOff.enabled = false;
			}
			else
			{
				voiceSliderHandleOff.enabled = true;
			}
		}

		public void SpeedValueChanged(float value)
		{
			// The off handle shows at speed 1 or below; the value is stored without any range
			// check.
			if (value > 1)
			{
				speedSliderHandleOff.enabled = false;
			}
			else
			{
				speedSliderHandleOff.enabled = true;
			}

			SingletonMonoBehaviour<UserDataHolder>.Instance.PlaySpeed = value;
		}

		public void SpecialModeChanged(bool value)
		{
			// Enabling special mode needs the asset bundles already downloaded. Otherwise an error
			// dialog offers a restart, and the toggles are forced back to the normal-mode
			// position.
			if (value && !SingletonMonoBehaviour<AssetBundleManager>.Instance.IsDownloaded())
			{
				DialogElement element = new DialogElement();
				element.header = SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText("DownloadErrorMsgHeader");
				element.body = string.Format(SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText("DownloadErrorMsgBody3"), AssetBundleManager.TOTAL_FILESIZE_MB);
				element.callback = this.DownloadErrorDialogCallback;

				SingletonMonoBehaviour<DialogManager>.Instance.CreateCommonDialog(element);
				purchaseToggle[0].isOn = true;
				purchaseToggle[1].isOn = false;
			}
			else
			{
				// Stores the mode and replays the conditioned BGM so the music matches the new
				// mode at once.
				SingletonMonoBehaviour<UserDataHolder>.Instance.IsSpecialMode = value;
				GetComponent<ConditionedBGMPlayer>().PlayBGM();
			}
		}
		public void OnPurchaseMask()
		{
			Utility.DebugLog("### On Touch Mask...");
			// Special users get no shop prompt; when no DialogManager exists an assertion is
			// logged and nothing is shown.
			if (!SingletonMonoBehaviour<GameData>.Instance.IsSpecial())
			{
				if (SingletonMonoBehaviour<DialogManager>.IsNullInstance)
				{
					Utility.DebugLogAssertion("DialogManager is null.");
					return;
				}
				DialogElement dialogElement = new DialogElement();
				dialogElement.header = SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText("OptionShopInductionHeader");
				dialogElement.body = SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText("OptionShopInductionMsg");
				dialogElement.callback = this.ShopInductionDialogCallback;

				SingletonMonoBehaviour<DialogManager>.Instance.CreateCommonDialog(dialogElement);
			}
		}

		private void ShopInductionDialogCallback(int idx)
		{
			// Any button index above 0 calls AddScene on the attached SimpleSceneLoader; 0 or
			// below does nothing.
			if (idx > 0)
			{
				GetComponent<SimpleSceneLoader>().AddScene();
			}
			else
			{
				return;
			}
		}

		private bool OnSpecialItemPurchased(bool isCompleted)
		{
			purchaseToggle[0].isOn = SingletonMonoBehaviour<UserDataHolder>.Instance.IsEnableSpecialMode ? false : true;
			purchaseToggle[1].isOn = SingletonMonoBehaviour<UserDataHolder>.Instance.IsEnableSpecialMode ? true : false;
			purchaseMask.SetActive(SingletonMonoBehaviour<GameData>.Instance.IsSpecial() ? false : true);
			return isCompleted;
		}
		private void DownloadErrorDialogCallback(int idx)
		{
			// On a positive index it removes the current scene, sets special mode, clears the
			// access token, sets isNormalSplash in the save, and restarts from the title sequence,
			// in that order.
			if (idx > 0)
			{
				GetComponent<SimpleSceneLoader>().RemoveCurrentScene();
				SingletonMonoBehaviour<UserDataHolder>.Instance.IsSpecialMode = true;
				SingletonMonoBehaviour<UserDataHolder>.Instance.ServerDataAccessToken = null;
				SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().GetSaveData.isNormalSplash = true;
				SingletonMonoBehaviour<SceneSequencer>.Instance.StartTitle();
			}
			else
			{
				return;
			}
		}

		private IEnumerator SampleVoicePlay(float margin)
		{
			if (isRunningSampleVoicePlay)
			{
				yield break;
			}
			if (Mathf.Abs(SingletonMonoBehaviour<SEPlayer>.Instance.VoiceMasterVolume - this.oldVoiceVolume) < OptionWindow.VolumeThreshold)
			{
				yield break;
			}

			isRunningSampleVoicePlay = true;

			// Random.Range with int bounds excludes the upper bound, so indices 0 to 4 are chosen.
			SingletonMonoBehaviour<SEPlayer>.Instance.PlayVoice(sampleVoice[Random.Range(0, 5)]);
			oldVoiceVolume = SingletonMonoBehaviour<SEPlayer>.Instance.VoiceMasterVolume;
			yield return new WaitForSeconds(margin);
			isRunningSampleVoicePlay = false;
		}
	}
}
