/*
 * Selects a sprite by name from the inspector list and writes it to the renderer every LateUpdate,
 * so it overrides sprites set earlier in the frame; before the first SetSprite the renderer is
 * cleared to no sprite.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LORBEVIA
{
	[RequireComponent(typeof(SpriteRenderer))]
	public class SpriteCommands : MonoBehaviour
	{
		private SpriteRenderer spriteRenderer = null;
		private SpriteRenderer Renderer
		{
			get
			{
				if(spriteRenderer == null){spriteRenderer = GetComponent<SpriteRenderer>();}
				return spriteRenderer;
			}
		}

		[SerializeField] private SpriteInfo[] sprites = null;
		private Dictionary<string, Sprite> spriteDictionary = new Dictionary<string, Sprite>();
		private Sprite currentSprite = null;

		/// <summary>
		/// Returns half the sprite's width in its local bounds, not the full width.
		/// </summary>
		public float GetWidth()
		{
			Sprite tempSprite = Renderer.sprite;
			return tempSprite.bounds.extents.x;
		}
		public float GetHeight()
		{
			Sprite tempSprite = Renderer.sprite;
			return tempSprite.bounds.extents.y;
		}

		public void SetSprite(string name)
		{
			currentSprite = GetSprite(name);
		}

		void LateUpdate()
		{
			Renderer.sprite = currentSprite;
		}

		Sprite GetSprite(string name)
		{
			// 辞書未作成なら作成
			if(spriteDictionary.Count == 0)
			{
				// Built on first lookup; a duplicate name throws, and an unknown name throws at
				// the lookup below.
				foreach(SpriteInfo entry in sprites)
				{
					spriteDictionary.Add(entry.spriteName, entry.sprite);
				}
			}

			return spriteDictionary[name];
		}

		//-- データ管理用クラス
		[System.Serializable]
		public class SpriteInfo
		{
			public string spriteName = null;
			public Sprite sprite = null;
		}
	}
}
