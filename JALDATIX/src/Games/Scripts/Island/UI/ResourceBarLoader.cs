/*
 * Loads a shared resource bar prefab and mounts it under this object. Its path is built from the
 * enum value's name, so diamond loads Common/Prefabs/diamond. When needButton is off, the bar's
 * click behaviour is stripped and its button child hidden.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Games.Scripts.Island.UI {
	public class ResourceBarLoader : MonoBehaviour
	{
		public enum ResourceBarType
		{
			coins,
			diamond,
			energy,
			medal,
			count,
		}

		public ResourceBarType resourceBarType;
		public bool needButton;

		private Button _resourceBarButton;

		private Action _onClick;

		private void Awake()
		{
			Load();
		}

		[ContextMenu("Load")]
		private void Load()
		{
			// The bar is attached in the load callback, so it appears whenever ResourceManager
			// calls back; a null result leaves nothing attached.
			ResourceManager.LoadUI("Common/Prefabs/" + resourceBarType, delegate(GameObject bar)
			{
				if (bar != null)
				{
					bar.transform.SetParent(transform);
					TransformExtension.Reset(bar.transform);
					_resourceBarButton = bar.GetComponent<Button>();
					// Without a button, the Button component is destroyed at once and the child
					// named Button is deactivated.
					if (!needButton)
					{
						DestroyImmediate(_resourceBarButton);
						// This local variable hides the component's own transform inside this
						// block.
						Transform transform = bar.transform.Find("Button");
						if (transform != null)
						{
							transform.gameObject.SetActive(false);
						}
						if (resourceBarType == ResourceBarType.diamond)
						{
							RectTransform component = bar.transform.Find("Text").GetComponent<RectTransform>();
							// Only the diamond bar shifts its Text horizontally to 10.2 and keeps
							// its y.
							component.anchoredPosition = new Vector2(10.2f, component.anchoredPosition.y);
						}
					}
				}
			});
		}
	}
}
