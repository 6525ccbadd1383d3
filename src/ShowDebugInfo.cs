/*
 * Rebuilds a debug Text every frame from the save data and the current session. It shows total
 * play time, then for ads, paid gacha and free gacha a grand total followed by per-stage counts
 * laid out two to a row. Each per-stage label is derived from the stage index as two numbers,
 * three stages per group.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;


namespace LORBEVIA
{
	/// <summary>
	/// ShowDebugInfo.
	/// </summary>
	[RequireComponent(typeof(Text))]
	public class ShowDebugInfo : MonoBehaviour
	{
		/// <summary>
		/// Text.
		/// </summary>
		[SerializeField]
		private Text text;

		/// <summary>
		/// Update.
		/// </summary>
		private void Update()
		{
			// Called every frame, so the play time shown tracks the running session.
			this.UpdateText();
		}

		/// <summary>
		/// テキストの更新
		/// </summary>
		private void UpdateText()
		{
			SaveLoadManager.SaveData gameData = SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().GetSaveData;
			float currentPlayTime = SingletonMonoBehaviour<ElapsedTimeManager>.Instance.GetTime();
			// Adds saved play time to this session's time; for example 90061 seconds shows as
			// 1日1時1分1秒.
			TimeSpan ts = TimeSpan.FromSeconds(gameData.playTime + currentPlayTime);

			// Cleared first because every later step appends to text.
			text.text = string.Empty;

			StringBuilder strbld = new StringBuilder();
			strbld.Length = 0;
			strbld.AppendFormat("トータルプレイ時間 : {0:d}日{1:d}時{2:d}分{3:d}秒\n", ts.Days, ts.Hours, ts.Minutes, ts.Seconds);

			text.text += strbld.ToString();

			int sumAdCount = 0;
			foreach (int count in gameData.debugShowAdCounts)
			{
				sumAdCount += count;
			}
			text.text += "\n";
			// Clearing Length lets the one builder be reused for each formatted line.
			strbld.Length = 0;
			strbld.AppendFormat("広告表示回数 : {0:d}回\n", sumAdCount);
			text.text += strbld.ToString();
			for (int i = 0; i < SingletonMonoBehaviour<GameData>.Instance.ProgressingStageIdxMax(); i++)
			{
				// The check does not depend on i, so either every stage row prints or none does;
				// rows appear only when the list holds more entries than ProgressingStageIdxMax
				// returns.
				if (gameData.debugShowAdCounts.Count <= SingletonMonoBehaviour<GameData>.Instance.ProgressingStageIdxMax())
				{
					continue;
				}
				strbld.Length = 0;
				// Index i becomes a two-part label: i = 4 gives "2-2", i = 5 gives "2-3".
				strbld.AppendFormat("{0:d}-{1:d} : {2:d}回", i / 3 + 1, i % 3 + 1, gameData.debugShowAdCounts[i]);
				text.text += strbld.ToString();
				// Even indexes are followed by spaces and odd ones by a newline, giving two
				// entries per row.
				if (i % 2 == 0)
				{
					text.text += "    ";
				}
				else
				{
					text.text += "\n";
				}
			}

			int sumPaidGachaCount = 0;
			foreach (int count in gameData.debugPaidGachaCounts)
			{
				sumPaidGachaCount += count;
			}
			text.text += "\n";
			strbld.Length = 0;
			strbld.AppendFormat("トータル有料ガチャ回数 : {0:d}回\n", sumPaidGachaCount);
			text.text += strbld.ToString();
			// Same row layout and all-or-nothing length check as the ad counts, applied to paid
			// gacha counts.
			for (int i = 0; i < SingletonMonoBehaviour<GameData>.Instance.ProgressingStageIdxMax(); i++)
			{
				if (gameData.debugPaidGachaCounts.Count <= SingletonMonoBehaviour<GameData>.Instance.ProgressingStageIdxMax())
				{
					continue;
				}
				strbld.Length = 0;
				strbld.AppendFormat("{0:d}-{1:d} : {2:d}回", i / 3 + 1, i % 3 + 1, gameData.debugPaidGachaCounts[i]);
				text.text += strbld.ToString();
				if (i % 2 == 0)
				{
					text.text += "    ";
				}
				else
				{
					text.text += "\n";
				}
			}

			int sumFreeGachaCount = 0;
			foreach (int count in gameData.debugFreeGachaCounts)
			{
				sumFreeGachaCount += count;
			}
			text.text += "\n";
			strbld.Length = 0;
			strbld.AppendFormat("トータル無料ガチャ回数 : {0:d}回\n", sumFreeGachaCount);
			text.text += strbld.ToString();
			// Same pattern again for free gacha counts.
			for (int i = 0; i < SingletonMonoBehaviour<GameData>.Instance.ProgressingStageIdxMax(); i++)
			{
				if (gameData.debugFreeGachaCounts.Count <= SingletonMonoBehaviour<GameData>.Instance.ProgressingStageIdxMax())
				{
					continue;
				}
				strbld.Length = 0;
				strbld.AppendFormat("{0:d}-{1:d} : {2:d}回", i / 3 + 1, i % 3 + 1, gameData.debugFreeGachaCounts[i]);
				text.text += strbld.ToString();
				if (i % 2 == 0)
				{
					text.text += "    ";
				}
				else
				{
					text.text += "\n";
				}
			}
		}
	}
}
