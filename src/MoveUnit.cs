using UnityEngine;

namespace LORBEVIA
{
	/// <summary>
	/// 移動オブジェクト
	/// </summary>
	public class MoveUnit : MonoBehaviour
	{
		/// <summary>
		/// アニメーション動作中
		/// </summary>
		private bool isOnAnimation;
		public bool IsOnAnimation { get { return isOnAnimation; } }

		/// <summary>
		/// 目標地点
		/// </summary>
		private Vector3 targetPosition;

		/// <summary>
		/// ビュー切り替え
		/// </summary>
		/// <param name="dir">方向</param>
		/// <param name="startPos">開始地点</param>
		public void ChangeView ( Vector3 dir, Vector3 startPos, float scrollTime )
		{
			// 再生中スルー
			if ( isOnAnimation )
			{
				return;
			}
			
			// ビューを開始地点に移動し
			// 開始地点から目標地点への移動を開始
			isOnAnimation = true;
			transform.localPosition = startPos;
			targetPosition = transform.localPosition + dir;
			Move( targetPosition, scrollTime );
		}
		
		/// <summary>
		/// アニメーションを再生する
		/// </summary>
		private void Move ( Vector3 to, float scrollTime )
		{
			System.Collections.Hashtable ht = new System.Collections.Hashtable();

			ht.Add( "position", to );
			ht.Add( "time", scrollTime );
			ht.Add( "islocal", true );
			ht.Add( "oncompletetarget", gameObject );
			ht.Add( "oncomplete", "OnAnimationFinished" );

			// 移動
			iTween.MoveTo( this.gameObject, ht );
		}
		
		/// <summary>
		/// 切り替えアニメーションが完了
		/// </summary>
		private void OnAnimationFinished ()
		{
			// 座標を強制補正
			transform.localPosition = targetPosition;
			isOnAnimation = false;
		}
	}
}
