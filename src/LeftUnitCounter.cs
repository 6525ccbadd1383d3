/*
 * Writes the unit holder's active unit count into a Text; it refreshes only when UpdateCount is
 * called.
 */
using LORBEVIA;
using UnityEngine;
using UnityEngine.UI;

namespace LORBEVIA
{
    public class LeftUnitCounter : MonoBehaviour
    {
        [SerializeField]
        private BattleUnitHolder unitHolder;
        [SerializeField]
        private Text textView;

        public void UpdateCount()
        {
            int count = unitHolder.ActiveUnitCount;
            textView.text = count.ToString();
        }
    }
}
