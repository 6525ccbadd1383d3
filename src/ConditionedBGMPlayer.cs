/*
 * Plays a serialized BGM through BGMPlayer, optionally on Start, with fade-in, fade-out, delay and
 * loop settings. When the user's special mode is on, the conditioned track replaces the normal
 * one, provided it is not an asset-bundle track or bundles are already downloaded. An empty chosen
 * name stops the current BGM instead.
 */
using UnityEngine;

namespace LORBEVIA
{
    // 特定の条件に応じてBGMを鳴らす
    public class ConditionedBGMPlayer : MonoBehaviour
    {
        //条件の関数
        public delegate bool ConditionedFunction();
        
        [SerializeField]
        private bool isPlayOnStart;
        [SerializeField]
        private float bgmFadeinDelay;
        [SerializeField]
        private string bgmFileName = string.Empty;
        [SerializeField]
        private string conditionedBgmFileName = string.Empty;
        [SerializeField]
        private float bgmFadeinDuration = 1f;
        [SerializeField]
        private float bgmFadeoutDuration = 1f;
        [SerializeField]
        private bool bgmLoop = true;

        public string BgmFileName
        {
            get { return bgmFileName;}
        }

        public void PlayBGM()
        {
            if (SingletonMonoBehaviour<BGMPlayer>.IsNullInstance)
            {
                // Without a BGMPlayer, nothing is played or stopped.
                return;
            }
            string playFileName = bgmFileName;
            
            //ステージ2周目以降の場合再生する曲を変える
            if (SingletonMonoBehaviour<UserDataHolder>.Instance.IsEnableSpecialMode)
            {
                //AssetBundle曲であり、DL済みであれば再生
                if(BGMPlayer.IsAssetBundleFile(conditionedBgmFileName) == false || SingletonMonoBehaviour<AssetBundleManager>.Instance.IsDownloaded())
                    playFileName = conditionedBgmFileName; //通常時と別の曲を流す
            }

            if (string.IsNullOrEmpty(playFileName) == false)
            {
                SingletonMonoBehaviour<BGMPlayer>.Instance.Play(playFileName, bgmFadeinDuration, bgmFadeoutDuration, bgmFadeinDelay, bgmLoop);
            }
            else
            {
                // Fades out with the fade-out duration. An empty name can also come from an empty
                // conditioned name picked in special mode.
                SingletonMonoBehaviour<BGMPlayer>.Instance.Stop(bgmFadeoutDuration);
            }
        }
        private void Start()
        {
            if (isPlayOnStart)
            {
                PlayBGM();
            }
        }

        public bool TestExec()
        {
            return false;
        }
    }
}
