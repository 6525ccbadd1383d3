/*
 * Keeps one background instance under parent matching the current stage, loading it on Start and
 * again whenever the stage holder raises OnStageChanged; OnDestroy unsubscribes unless the holder
 * is already gone.
 */
using UnityEngine;

namespace LORBEVIA
{
	public class BattleStageLoader : MonoBehaviour
	{
		[SerializeField] private Transform parent = null;
		private GameObject backGroundObj = null;
		public GameObject BackGroundObj{ get{ return backGroundObj; } }

		void Start()
		{
			LoadStageData();
			SingletonMonoBehaviour<BattleStageHolder>.Instance.OnStageChanged += LoadStageData;
		}

		void OnDestroy()
		{
			if(SingletonMonoBehaviour<BattleStageHolder>.IsNullInstance)
			{
				return;
			}
			SingletonMonoBehaviour<BattleStageHolder>.Instance.OnStageChanged -= LoadStageData;
		}

		public void LoadStageData()
		{
			if(SingletonMonoBehaviour<BattleStageHolder>.IsNullInstance)
			{
				Utility.DebugLogAssertion("BattleStageHolder is null.");
				return;
			}
			var currentStageinfo = SingletonMonoBehaviour<BattleStageHolder>.Instance.GetCurrentStageinfo();
			// Missing stage info, an empty prefab name or a failed Resources load all return
			// before the old background is touched, so the previous one stays in place.
			if(currentStageinfo == null || string.IsNullOrEmpty(currentStageinfo.backGroundPrefabName))
			{
				return;
			}

			var prefab = (GameObject)Resources.Load(currentStageinfo.BackGroundPath);
			if(prefab == null)
			{
				return;
			}

			//-- 古いバックグラウンドの削除
			if(backGroundObj != null)
			{
				Destroy(backGroundObj);
			}

			//-- 新バックグラウンドの追加
			backGroundObj = Instantiate(prefab, parent, false);
		}
	}
}
