/*
 * Test component whose public methods drive shared singletons: random sound effects with a
 * floating random damage number, a looping sound effect under the tag "LoopTest", two BGM playback
 * variants, pause, speed changes and a coin purchase. Start lists the sample data's strings in a
 * Text, and Update shows this session's elapsed time beside the saved play time.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LORBEVIA
{
	/// <summary>
	/// テスト用クラス
	/// </summary>
	public class TestEvleraScene : MonoBehaviour
	{
		[SerializeField]
		private SampleExcelDataList sampleExcelDataList;

		[SerializeField]
		private Text text;

		[SerializeField]
		private Text elapsedTimeText;

		[SerializeField]
		private GameObject damageText; //表示テキスト格納用(インスペクタから設定しておく)

		[SerializeField]
		private Vector3 damageTextPos; //表示テキストを表示させる座標

		[SerializeField]
		private Vector2 damageTextPosRange; //表示テキスト発生位置のランダム範囲

		private bool isHightSpeed;
		private bool isLowSpeed;

		private SaveLoadManager saveLoadManager;
		/// <summary>
		/// Looks up the SaveLoadManager on the object named GameManager on first use and caches it;
		/// if no such object exists, Find returns null and the GetComponent call throws.
		/// </summary>
		public SaveLoadManager GetSaveLoadManager()
		{
			// Unity's bool conversion also treats a destroyed component as missing, so it is
			// looked up again.
			if (!saveLoadManager)
			{
				saveLoadManager = GameObject.Find("GameManager").GetComponent<SaveLoadManager>();
			}
			return this.saveLoadManager;
		}

		public void PlaySE(string fileNames)
		{
			// fileNames is comma-separated; the int Random.Range excludes its maximum, so "a,b,c"
			// picks index 0, 1 or 2.
			var names = fileNames.Split(',');
			SingletonMonoBehaviour<SEPlayer>.Instance.PlayOneShot(names[UnityEngine.Random.Range(0, names.Length)], string.Empty);

			//ダメージテキストが未格納なら何もせず
			if (damageText)
			{

				//ランダムな表示座標のブレを加える
				Vector3 rand = new Vector3(UnityEngine.Random.Range(-damageTextPosRange.x, damageTextPosRange.x), UnityEngine.Random.Range(-damageTextPosRange.y, damageTextPosRange.y), 0.0f);

				//damageTextを指定した座標に発生させる
				GameObject damageTextObj = Instantiate(damageText, transform.position + damageTextPos + rand, Quaternion.identity, transform);
				// The int Random.Range gives a number from 1 to 9999.
				damageTextObj.GetComponent<Text>().text = "" + UnityEngine.Random.Range(1, 10000);
			}

		}

		public void PlayLoopSE(string fileName)
		{
			SingletonMonoBehaviour<SEPlayer>.Instance.PlayLoop(fileName, "LoopTest", 1.0f, 1.0f);
		}

		public void StopLoopSE()
		{
			// Stops by the same "LoopTest" tag that PlayLoopSE uses, so only that loop is
			// affected.
			SingletonMonoBehaviour<SEPlayer>.Instance.StopLoop("LoopTest", 1.0f);
		}

		public void PlayBGM(string fileName)
		{
			SingletonMonoBehaviour<BGMPlayer>.Instance.Play(fileName, 1.0f, 1.0f, 1.0f, true);
		}

		public void PlayBGMCross(string fileName)
		{
			SingletonMonoBehaviour<BGMPlayer>.Instance.Play(fileName, 1.0f, 1.0f, 0.0f, true);
		}

		public void StopBGM()
		{
			SingletonMonoBehaviour<BGMPlayer>.Instance.Stop(1.0f);
		}

		public void Pause()
		{
			SingletonMonoBehaviour<PauseManager>.Instance.Pause();
		}

		public void UnPause()
		{
			SingletonMonoBehaviour<PauseManager>.Instance.UnPause(false);
		}

		public void HightSpeed()
		{
			// Each call flips between applying a 1.5 additional scale and removing it; the flag
			// records which action the next call takes.
			if (isHightSpeed)
			{
				SingletonMonoBehaviour<TimeScaleManager>.Instance.RemoveAdditionalTimeScale();
			}
			else
			{
				SingletonMonoBehaviour<TimeScaleManager>.Instance.SetAdditionalTimeScale(1.5f);
			}
			isHightSpeed = !isHightSpeed;
		}

		public void LowSpeed()
		{
			// Same toggle as HightSpeed with a 0.7 scale, tracked by its own flag.
			if (isLowSpeed)
			{
				SingletonMonoBehaviour<TimeScaleManager>.Instance.RemoveAdditionalTimeScale();
			}
			else
			{
				SingletonMonoBehaviour<TimeScaleManager>.Instance.SetAdditionalTimeScale(0.7f);
			}
			isLowSpeed = !isLowSpeed;
		}



		public void Purchase()
		{
			// Clearing listeners first keeps the log from firing once per earlier Purchase call.
			SingletonMonoBehaviour<Purchaser>.Instance.purchaseEvent.RemoveAllListeners();
			SingletonMonoBehaviour<Purchaser>.Instance.purchaseEvent.AddListener(
				productID =>
				{
					Utility.DebugLog("Purchase Finish");
				}
			);

			// Buys the first entry of the coin product list.
			SingletonMonoBehaviour<Purchaser>.Instance.BuyProductID(Purchaser.CoinProductID[0]);
		}

		public void Record()
		{
		}

		public void StopRecord()
		{
		}

		public void ShowSharingModal()
		{
		}

		// Use this for initialization
		void Start()
		{
			// Start does nothing unless both the Text and the sample data are assigned.
			if (this.text == null)
			{
				return;
			}

			if (this.sampleExcelDataList == null)
			{
				return;
			}

			foreach (var item in this.sampleExcelDataList.list)
			{
				// Each sample string goes on its own line, appended after any existing text.
				this.text.text += item.stringValue;
				this.text.text += "\n";
			}
		}

		// Update is called once per frame
		void Update()
		{
			// Skipped when no elapsed-time Text is assigned.
			if (this.elapsedTimeText)
			{
				this.elapsedTimeText.text = "今回の経過時間\n" + SingletonMonoBehaviour<ElapsedTimeManager>.Instance.GetTime();
				this.elapsedTimeText.text += "\n";
				// Goes through GetSaveLoadManager, so the lookup happens only on the first frame.
				this.elapsedTimeText.text += "保存された経過時間\n" + GetSaveLoadManager().GetSaveData.playTime;
			}
		}
	}
}
