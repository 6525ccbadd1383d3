/*
 * Asset holding a list of scene path strings set in the inspector, returned as the same list
 * instance rather than a copy.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LORBEVIA
{
    [CreateAssetMenu(menuName = "LORBEVIA/SceneList")]
    public class SceneList : ScriptableObject
    {
        [SerializeField]
        private List<string> scenePaths;
        public List<string> ScenePaths {
            get { return scenePaths; }
        }
    }
}
