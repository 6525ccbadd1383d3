/*
 * Builds the stage select panels only once: the first CreateView creates one panel per front/back
 * stage pair under the contents parent and keeps their scripts, and later calls do nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LORBEVIA
{
    public class StageSelectPanelCreator : MonoBehaviour
    {
        [Serializable]
        public class StageDataSet
        {
            public StageData frontStage;
            public StageData backStage;
        }

        [SerializeField]
        private StageDataSet[] stages;

        [SerializeField]
        private Transform contentsParent;

        [SerializeField]
        private GameObject panelPrefab;

        private List<StageSelectPanel> panelList = null;

        public StageSelectPanel[] Panels
        {
            get
            {
                // Null until CreateView has run; after that, each read returns a new array copy.
                if(panelList == null) {
                    return null;
                }

                return panelList.ToArray();
            }
        }

        public void CreateView()
        {
            // The list also serves as the built-once flag, so repeated calls do not create
            // duplicate panels.
            if(panelList == null) {
                panelList = new List<StageSelectPanel>();
                CreatePanel();
            }
        }

        private void CreatePanel()
        {
            foreach(var stage in stages) {
                GameObject panel = Instantiate(panelPrefab, contentsParent, false);
                StageSelectPanel panelScript = panel.GetComponent<StageSelectPanel>();
                // Each pair is handed to a single panel as its front and back stage.
                panelScript.SetStageData(stage.frontStage, stage.backStage);
                panelList.Add(panelScript);
            }
        }
    }
}
