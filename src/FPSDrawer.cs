/*
 * Debug-only label that shows the current frame rate, read from a CalculateFPS component on the
 * same object, while the FreeDebugSwitch toggle is on. It blanks itself otherwise.
 */
namespace LORBEVIA 
{
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// フレームレート表示用
	/// </summary>
	public class FPSDrawer : MonoBehaviour 
	{
		// フレームレート計算
		CalculateFPS calculateFPS;

		// UIテキスト
		Text text;
		
		// Called from Unity.
		void Start()
		{
			// Components are fetched before the debug-build check, which destroys the object
			// outside debug builds.
			calculateFPS = GetComponent<CalculateFPS>();
			text = GetComponent<Text>();

			if (Debug.isDebugBuild == false){
				Destroy(gameObject);
				return;
			}
		}

		// Called from Unity.
		void Update()
		{
			// フレームレート表示スイッチが有効な場合のみフレームレートを描く
			if(SingletonMonoBehaviour<FreeDebugSwitch>.IsNullInstance == false
			&& SingletonMonoBehaviour<FreeDebugSwitch>.Instance.IsEnableDrawFPS)
			{
				text.text = "FPS : " + calculateFPS.Current;
			}
			else
			{
				// The text is cleared every frame while the switch is off or the switch object is
				// absent.
				text.text = string.Empty;
			}
		}
	}
}
