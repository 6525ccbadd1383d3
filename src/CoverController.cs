/*
 * Collects every RawImage on this object and its descendants and hides them on Start. It shows
 * them again once a scene other than this object's own becomes active, unless that scene is named
 * "GameStart".
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace LORBEVIA
{
    public class CoverController : MonoBehaviour 
    {
        private List<RawImage> images = new List<RawImage>();

        void Start()
        {
            // The list is built only once, so children added later are not covered.
            AddList(transform);
            SetEnabledAll(false);
        }

        void Update()
        {
            if (SceneManager.GetActiveScene() != gameObject.scene)
            {
                if (SceneManager.GetActiveScene().name != "GameStart")
                {
                    SetEnabledAll(true);
                    // Destroys only this component, so the images stay visible and the scene check
                    // stops.
                    Destroy(this);
                }
            }
        }

        void AddList(Transform trans)
        {
            RawImage image = trans.GetComponent<RawImage>();

            if (image != null)
            {
                images.Add(image);
            }
            
            foreach (Transform child in trans)
            {
                AddList(child);
            }
        }

        void SetEnabledAll(bool enable)
        {
            foreach (RawImage image in images)
            {
                if (image.enabled != enable)
                {
                    image.enabled = enable;
                }
            }
        }
    }
}
