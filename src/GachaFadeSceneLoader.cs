/*
 * Connects a Timeline control clip to a PlayableDirector. When the clip starts, the director
 * plays, unless it is already playing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace LORBEVIA
{
	/// <summary>
	/// ITimeControl requires OnControlTimeStart, OnControlTimeStop and SetTime; only the start
	/// callback does anything.
	/// </summary>
	public class GachaFadeSceneLoader : MonoBehaviour, ITimeControl
	{
		[SerializeField]
		private PlayableDirector director;

		/// <summary>
		/// ImageFadePlayableのOnControlTimeStartからコールされてStartFadeする
		/// ImageFadePlayable calls OnControlTimeStart and StartFade
		/// </summary>
        public void OnControlTimeStart()
        {
			StartFade();
        }

        public void OnControlTimeStop()
        {
        }

        public void SetTime(double time)
        {
        }

		/// <summary>
		/// フェードイン開始
		/// Start fade in
		/// </summary>
        public void StartFade()
        {
            // Returns early while the director is playing, so repeated start callbacks do not
            // restart the fade from the beginning.
            if (director.state == PlayState.Playing)
            {
                return;
            }
            director.Play();
        }
	}
}
