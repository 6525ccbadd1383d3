/*
 * Drives shader properties on a UI Image from two serialized values. Start replaces the Image's
 * material with its own copy, so the changes reach only this Image. Each frame, Update writes
 * floatValue or colorValue into every listed property name, according to the entry's type.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LORBEVIA
{
    public class ImageMatPropertySetter : MonoBehaviour
    {
        public enum UsePropertyType
        {
            FloatValue,
            ColorValue,
        }

        [System.Serializable]
        public class PropertyInfo
        {
            public UsePropertyType propertyType;
            public string propertyName;
        }

        [SerializeField]
        private PropertyInfo[] useProperties;

        [Header("[Properties]")]
        public float floatValue;

        public Color colorValue = Color.white;

        private Material mat;

        void Start()
        {
            // Needs an Image on the same GameObject; Update relies on mat, which only Start sets.
            var image = GetComponent<Image>();
            mat = Instantiate(image.material);
            image.material = mat;
        }

        void OnDestroy()
        {
            if (mat != null)
            {
                Destroy(mat);
            }
        }

        void Update()
        {
            // Every entry of a type gets the same value, so two FloatValue entries both receive
            // floatValue.
            foreach (var info in useProperties)
            {
                SetProperty(info);
            }
        }

        void SetProperty(PropertyInfo info)
        {
            var name = info.propertyName;
            switch (info.propertyType)
            {
                case UsePropertyType.FloatValue:
                    mat.SetFloat(name, floatValue);
                    break;
                case UsePropertyType.ColorValue:
                    mat.SetColor(name, colorValue);
                    break;
            }
        }
    }
}
