// Stand-in for the Unity engine's UI components, with only the members that the game's scripts call.
using System;
using System.Collections.Generic;

namespace UnityEngine {

	public enum TextAnchor { MiddleCenter }
}

namespace UnityEngine.UI {

	public class Graphic : MonoBehaviour {
		public Color color = Color.white;
		public bool raycastTarget = true;
	}

	public class Image : Graphic {
		public Sprite sprite;

		// Sizes the rect to the sprite's, about the pivot.
		public void SetNativeSize() {
			if (sprite == null) {
				return;
			}
			RectTransform rt = (RectTransform) transform;
			Vector2 size = sprite.rect.size;
			rt.offsetMin = new Vector2(-size.x * rt.pivot.x, -size.y * rt.pivot.y);
			rt.offsetMax = new Vector2(size.x * (1 - rt.pivot.x), size.y * (1 - rt.pivot.y));
		}
	}

	public class Text : Graphic {
		public string text;
		public Font font;
		public int fontSize = 14;
		public TextAnchor alignment;
	}

	public class Button : MonoBehaviour {
		public Image image;
		public readonly ButtonClickedEvent onClick = new ButtonClickedEvent();

		public class ButtonClickedEvent {
			readonly List<Action> listeners = new List<Action>();

			public void AddListener(Action call) {
				listeners.Add(call);
			}

			internal void Invoke() {
				foreach (Action call in listeners.ToArray()) {
					call();
				}
			}
		}
	}

	public class Mask : MonoBehaviour {
		public bool showMaskGraphic = true;
	}

	public class ScrollRect : MonoBehaviour {
		public RectTransform content;
		public bool horizontal = true;
	}
}
