/*
 * Orders a battle's opening and tutorial steps. SetSequence subscribes one handler to the fade-in
 * event, and that handler unsubscribes itself after it runs: a fresh battle plays the appearance
 * lines, while a resumed battle goes straight to the start jingle. The jingle sets Wait and
 * activates the jingle object, whose event calls StartBattle to set Battle with judging. In the
 * tutorial, the gauge is filled at once; when fever ends, a 0.75 s delay leads to the closing
 * lines and then the home scene.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace LORBEVIA
{
	public class BattleSequencer : MonoBehaviour
	{
		[SerializeField]
		private BattleManager battleManager;

		[SerializeField]
		private BattleEventTrigger battleEventTrigger;

		[SerializeField]
		private SceneList homeScene;

		[SerializeField]
		private SimpleEventReciver startJingle;

		public void Continue()
		{
			battleManager.Continue();
			BattleStartJingle();
		}

		public void Retry()
		{
			battleManager.Retry();
			BattleStartJingle();
		}

		public void SetSequence(bool isResume)
		{
			if(isResume)
			{
				SceneSequencer.OnFadeInFinished += StartResumeBattle;
			}
			else
			{
				SceneSequencer.OnFadeInFinished += StartAppearance;
			}
		}

		private void StartAppearance()
		{
			TriggerAppearance();
			SceneSequencer.OnFadeInFinished -= StartAppearance;
		}

		private void StartResumeBattle()
		{
			BattleStartJingle();
			SceneSequencer.OnFadeInFinished -= StartResumeBattle;
		}

		private void TriggerAppearance()
		{
			bool isTutorialFinished = SingletonMonoBehaviour<UserDataHolder>.Instance.IsFinishedTutorial;
			if(!isTutorialFinished)
			{
				battleManager.IsTutorialBattle = true;
				battleEventTrigger.OnTrigger(EnemySerifData.TriggerType.OnAppearance, OnTutorialSequence_1, true);
			}
			else
			{
				// OnTrigger reports whether lines were played; if none were, the jingle starts
				// now, otherwise BattleStartJingle runs as their callback.
				var serif = battleEventTrigger.OnTrigger(EnemySerifData.TriggerType.OnAppearance, BattleStartJingle, false);
				if(!serif)
				{
					BattleStartJingle();
				}
			}
		}

		private void StartBattle()
		{	
			battleManager.SetCondition(BattleManager.Condition.Battle, true);
		}

		private void BattleStartJingle()
		{
			battleManager.SetCondition(BattleManager.Condition.Wait);
			// StartBattle runs when the jingle object raises its event.
			startJingle.OnEventRecieved.AddListener(StartBattle);
			startJingle.gameObject.SetActive(true);
		}

		public void OnFeverStart()
		{
			if(battleManager.IsTutorialBattle)
			{
				battleEventTrigger.CloseTextFrame();
			}
		}

		/// <summary>
		/// Only in the tutorial does fever ending lead to the closing tutorial lines.
		/// </summary>
		public void OnFeverFinish()
		{
			if(battleManager.IsTutorialBattle)
			{
				battleManager.SetCondition(BattleManager.Condition.Wait);
				StartCoroutine(WaitTutorialFinish());
			}
		}

		private void FinishTutorial()
		{
			battleManager.IsTutorialBattle = false;
			battleManager.SetCondition(BattleManager.Condition.Wait);
			SingletonMonoBehaviour<SceneSequencer>.Instance.StartChangeScene(homeScene);
		}

		/// <summary>
		/// Fills the fever gauge so the tutorial moves straight into fever, then shows the first
		/// tutorial lines.
		/// </summary>
		private void OnTutorialSequence_1()
		{
			battleManager.SetFever();
			battleEventTrigger.OnTrigger(EnemySerifData.TriggerType.OnTuttorialEvent_1, null, true);
			battleManager.SetCondition(BattleManager.Condition.Wait);
		}

		private void OnTutorialSequence_2()
		{
			StartCoroutine(WaitTutorialFinish());
		}

		private IEnumerator WaitTutorialFinish()
		{
			yield return new WaitForSeconds(0.75f);
			battleEventTrigger.OnTrigger(EnemySerifData.TriggerType.OnTuttorialEvent_2, FinishTutorial, false);
		}
	}
}
