/*
 * Shows a number one digit per Text, with index 0 as the ones place, animating only the digits
 * that changed since the last call.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LORBEVIA
{
	public class CountUpViewer : MonoBehaviour
	{
		[SerializeField] private Text[] digitTexts = null;

		private int prevNumber = 0;

		public void SetNumber(int number)
		{
			// Values above the digit capacity are clamped, e.g. three texts show 1234 as 999.
			int maxDisp = (int)Mathf.Pow(10,digitTexts.Length) - 1;
			number = number > maxDisp ? maxDisp : number;
		
			for(int i=0;i<digitTexts.Length;i++)
			{
				int disp = GetDigitNumber(number, i+1);
				int prevDisp = GetDigitNumber(prevNumber, i+1);

				if(disp != prevDisp)
				{
					AnimationOrder(digitTexts[i], disp);
				}
			}

			prevNumber = number;
		}

		private void AnimationOrder(Text text, int number)
		{
			text.text = number.ToString();
			iTween.Stop(text.gameObject);
			text.transform.localScale = Vector3.one;
			iTween.PunchScale(text.gameObject, iTween.Hash("x", 1.6f, "y", 1.6f, "delay", 0.01f, "time", 0.4f, "ignoretimescale", true));
		}

		private int GetDigitNumber(int number, int digit)
		{
			// For 472 and digit 2: 472 / 10 = 47.2, floored to 47, then 47 % 10 = 7.
			var temp = number / Mathf.Pow(10, digit-1);
			return Mathf.FloorToInt(temp) % 10;
		}
	}
}
