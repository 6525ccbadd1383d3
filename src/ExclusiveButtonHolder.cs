/*
 * Holds the one set of buttons that every ExclusiveButtonAdapter registers into and locks
 * together.
 */
using System.Collections.Generic;
using UnityEngine.UI;

namespace LORBEVIA
{
    public class ExclusiveButtonHolder : SingletonMonoBehaviour<ExclusiveButtonHolder>
    {
        HashSet<Button> buttons = new HashSet<Button>();
        public HashSet<Button> Buttons { get { return buttons; } }
    }
}
