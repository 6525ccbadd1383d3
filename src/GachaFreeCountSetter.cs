/*
 * Shows the free gacha ticket count as a row of digit images. The count is refreshed at Start and
 * whenever GachaTicketHolder raises its update event, and the handler is removed again on destroy.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LORBEVIA
{
    public class GachaFreeCountSetter : MonoBehaviour
    {
        [SerializeField]
        private GameObject[] numberObjects;	//!< 数字オブジェクト ... Numerical objects

        [SerializeField]
        private Sprite[] numberTextures;	//!< 数字テクスチャ ... Numerical texture

		private int prevCount = -1;

        private void Start()
        {
            //! ゲーム中止した時に無料ガチャチケットの枚数がずれているので、
            //! ここで常にゲームからチケット数を読み込ませる
            if (!SingletonMonoBehaviour<GachaTicketHolder>.IsNullInstance)
            {
                SingletonMonoBehaviour<GachaTicketHolder>.Instance.onTicketCountUpdate += this.UpdateCount;
            }

            // ステージジャンプ時に使用
            UpdateCount();
        }

        private void OnDestroy()
        {
            if (!SingletonMonoBehaviour<GachaTicketHolder>.IsNullInstance)
            {
                SingletonMonoBehaviour<GachaTicketHolder>.Instance.onTicketCountUpdate -= this.UpdateCount;
            }
        }


        /// <summary>
        /// 数値更新
        /// </summary>
        private void UpdateCount()
        {
			// The count is already limited to GachaManager.FREE_GACHA_MAX before it reaches the
			// digit layout.
			UpdateCount(GachaManager.GetFreeGachaCount());
        }


		/// <summary>
		/// 数値更新
		/// </summary>
		private void UpdateCount(int count)
		{
			char[] cs = count.ToString().ToCharArray();

			// 配列の数を越えた数値になった場合は'9'で補う
			if (cs.Length > numberObjects.Length)
			{
				cs = new char[numberObjects.Length];
				for (int i = 0; i < cs.Length; i++)
				{
					cs[i] = '9';
				}
			}

			// アクティブになっている数字オブジェクトすべてにテクスチャを当てる
			for (int i = 0; i < numberObjects.Length; ++i)
			{
				// すべての桁が埋まっていない場合は一の位から順に数字を割り当てていく
				if (i >= cs.Length)
				{
					// 借りられなかったゲームオブジェクトは非表示にする
					numberObjects[i].SetActive(false);
				}
				else
				{
					// 小さい数字から順に当てていく
					numberObjects[i].SetActive(true);
					// The character minus '0' gives the digit value used as the sprite index.
					numberObjects[i].GetComponent<Image>().sprite = numberTextures[cs[i] - '0'];
				}
			}
		}
    }
}
