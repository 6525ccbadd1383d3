using UnityEngine;
using UnityEngine.Timeline;

namespace LORBEVIA
{
	/// <summary>
	/// Timeline用のシーンローダ
	/// </summary>
	public class TimelineSceneLoader : MonoBehaviour, ITimeControl
	{
		[SerializeField]
		protected SceneList sceneList;

		/// <summary>
		/// Changes the scene.
		/// </summary>
		protected virtual void ChangeScene ()
		{
			SingletonMonoBehaviour<SceneSequencer>.Instance.StartChangeScene(sceneList);
		}

		/// <summary>
		/// タイムラインから再生が開始されたとき
		/// </summary>
		public void OnControlTimeStart ()
		{
			ChangeScene();
		}

		/// <summary>
		/// タイムラインから停止されたとき
		/// </summary>
		public void OnControlTimeStop ()
		{
		
		}

		/// <summary>
		/// Timelineにおいて時刻が変更されたとき
		/// </summary>
		public void SetTime (double time)
		{
		
		}
	}
}
