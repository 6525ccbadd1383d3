/*
 * A singleton that shows a background image while a connection or a scene load is active.
 * Connecting and SceneLoading each set their own flag, and the image stays on while either flag is
 * set. The image gets bgImageAlpha only while connecting; during a scene load alone it is
 * transparent but still catches raycasts. The connecting indicator and the touch-control lock
 * follow the connecting flag only.
 */
namespace LORBEVIA
{
	using UnityEngine;
	using UnityEngine.UI;

	public class InteractableCanvasController : SingletonMonoBehaviour<InteractableCanvasController>
	{
		[SerializeField]
		private Image bgImage;
		[SerializeField]
		private GameObject connecting;

		[SerializeField]
		private float bgImageAlpha = 0.25f;

		private bool isConnecting = false;
		private bool isSceneLoading = false;

		public bool IsInteractableCanvas { get { return (this.isConnecting || this.isSceneLoading); } }
		public bool IsConnecting { get { return this.isConnecting; } }

		public void Connecting(bool on)
		{
			this.isConnecting = on;

			if (this.isConnecting || this.isSceneLoading)
			{
				ImageEnabled(true);
			}
			else
			{
				ImageEnabled(false);
			}

			if (this.isConnecting)
			{
				SingletonMonoBehaviour<TouchControlManager>.Instance.IsDisableTouchControl = true;
			}
			else
			{
				SingletonMonoBehaviour<TouchControlManager>.Instance.IsDisableTouchControl = false;
			}
		}

		public void SceneLoading(bool on)
		{
			this.isSceneLoading = on;

			if (this.isConnecting || this.isSceneLoading)
			{
				ImageEnabled(true);
			}
			else
			{
				ImageEnabled(false);
			}
		}

		private void ImageEnabled(bool enable)
		{
			if (this.bgImage)
			{
				// raycastTarget follows enable, so the image blocks input even when fully
				// transparent.
				this.bgImage.raycastTarget = enable;
				this.bgImage.enabled = enable;
				if (this.isConnecting)
				{
					Color tempColor = this.bgImage.color;
					tempColor.a = this.bgImageAlpha;
					this.bgImage.color = tempColor;
				}
				else
				{
					Color tempColor = this.bgImage.color;
					tempColor.a = 0.0f;
					this.bgImage.color = tempColor;
				}
			}
			if (connecting)
			{
				// The indicator needs both the image to be on and the connecting flag to be set; a
				// scene load alone keeps it hidden.
				this.connecting.SetActive((enable && this.isConnecting));
			}
		}

		private void Start()
		{
			ImageEnabled(false);
		}
	}
}
