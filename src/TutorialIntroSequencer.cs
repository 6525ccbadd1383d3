/*
 * On start, resets the additional time scale to 1 and waits until every tutorial timeline with a
 * valid graph has finished. It then waits a set delay, raises OnFinished and loads the next scene
 * list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Playables;

namespace LORBEVIA
{
    public class TutorialIntroSequencer : MonoBehaviour
    {
        [SerializeField]
        private SimpleSceneLoader nextSceneLoader = null;

        [SerializeField]
        private PlayableDirector[] finishCheckEventAnimations = null;

        [SerializeField]
        private float sceneChangeWaitTime = 0f;

        public UnityEvent OnFinished;

        private void Start()
        {
            StartCoroutine(GoToNextSequenceProc());

            // スキップボタンで抜けるとタイムスケールが変わったままなので、ここでリセットしておく。
            SingletonMonoBehaviour<TimeScaleManager>.Instance.SetAdditionalTimeScale(1f);
        }

        private IEnumerator GoToNextSequenceProc()
        {
            bool finished = true;

            do {
                finished = true;

                // The array must be assigned, since it is looped over with no null check; an empty
                // array finishes after one frame.
                foreach(var anim in finishCheckEventAnimations) {
                    if(anim.playableGraph.IsValid()) {
                        if(!anim.playableGraph.IsDone()) {
                            finished = false;
                        }
                    }
                }
                yield return null;

            } while(!finished);

            // This delay runs on scaled time, so it depends on the time scale reset in Start.
            yield return new WaitForSeconds(sceneChangeWaitTime);

            OnFinished.Invoke();

            nextSceneLoader.LoadSceneList();
        }        
    }
}
