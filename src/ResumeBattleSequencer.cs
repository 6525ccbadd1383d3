/*
 * Offers to resume an interrupted battle. CreateResumeDialog shows the resume message, and
 * DialogCallback either discards the saved battle data or reports the battle start to the server.
 * On a successful reply, OnComplete applies the returned user data, saves, sets the stage from the
 * saved battle data and changes to battleScene. The connecting overlay is raised before the
 * request and lowered in both the success and failure callbacks.
 */
using UnityEngine;

namespace LORBEVIA
{
    public class ResumeBattleSequencer : MonoBehaviour
    {
        /// <summary>
        /// Message key looked up in MenuMsgTextHolder for the dialog body.
        /// </summary>
        static readonly string ResumeMsg = "BattleResumeMsg1";

        [SerializeField]
        SceneList battleScene;

        /// <summary>
        /// 中断ダイアログの生成
        /// </summary>
        public void CreateResumeDialog() {
            if( SingletonMonoBehaviour<DialogManager>.IsNullInstance ) {
                Utility.DebugLogAssertion( "DialogManager is null." );
                return;
            }

            var element = new DialogElement();

            element.body = SingletonMonoBehaviour<MenuMsgTextHolder>.Instance.GetMsgText( ResumeMsg );

            element.callback = DialogCallback;

            SingletonMonoBehaviour<DialogManager>.Instance.CreateCommonDialog( element );
        }

        void DialogCallback( int idx ) {
            // An index above 0 resumes the battle; 0 or below throws the saved battle away.
            if( idx > 0 ) {
                // Connecting.
                SingletonMonoBehaviour<InteractableCanvasController>.Instance.Connecting( true );

                // 戦闘用初期化
                var battleCondition = SingletonMonoBehaviour<BattleConditionHolder>.Instance;
                var saveData = battleCondition.GetBattleData();

                // The scene change waits for this request, which ends in OnComplete or
                // OnCompleteFailure.
                BattleManager.StartSendBattleStart( saveData.areaNo, saveData.stageNo, saveData.isReAir, OnComplete, OnCompleteFailure );
                // <== サーバー通信
            }
            else {
                SingletonMonoBehaviour<BattleConditionHolder>.Instance.DisposeBattleData();
            }
        }

        void StartChangeScene() {
            // 戦闘用初期化
            var battleCondition = SingletonMonoBehaviour<BattleConditionHolder>.Instance;
            // The saved battle data is read again here, so it must still be held when the reply
            // arrives.
            var saveData = battleCondition.GetBattleData();

            var areaNo = saveData.areaNo;
            var stageNo = saveData.stageNo;
            var isReAir = saveData.isReAir;

            SingletonMonoBehaviour<BattleStageHolder>.Instance.SetStage( areaNo, stageNo, isReAir );
            // シーンチェンジ
            SingletonMonoBehaviour<SceneSequencer>.Instance.StartChangeScene( battleScene );
        }

        public void OnComplete( string resultCode, string msg, string json ) {
            // The overlay is lowered first so that it clears on every outcome, including errors.
            SingletonMonoBehaviour<InteractableCanvasController>.Instance.Connecting( false );

            if( int.Parse( resultCode ) != (int)ServerConnectionHandler.ResultCode.Success ) {
                ServerConnectionHandler.ShowServerErrorDialog( int.Parse( resultCode ) );
                return;
            }

            // A success without a body ends here, and no scene change happens.
            if( json == null ) {
                return;
            }

            var result = JsonUtility.FromJson<ServerDataBaseFormat.ResponseRewardBattleStart>( json );


            var gameData = SingletonMonoBehaviour<GameData>.Instance;
            var saveLoad = gameData.GetSaveLoadManager();
            var saveData = saveLoad.GetSaveData;

            // The data is saved before the scene change so the updated user data persists.
            saveData.ApplyUserData( result.user );

            // 保存
            SingletonMonoBehaviour<GameData>.Instance.GetSaveLoadManager().Save();

            StartChangeScene();
        }

        void OnCompleteFailure( string errorMsg ) {
            SingletonMonoBehaviour<InteractableCanvasController>.Instance.Connecting( false );
        }

    }
}
