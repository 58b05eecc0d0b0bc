// Stand-in for Unity's UnityEngine.UI.Selectable and its settings (transition, colors, sprites, triggers, navigation) kept as state.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour, IPointerDownHandler
	{
		public enum Transition { None, ColorTint, SpriteSwap, Animation }

		[SerializeField] bool m_Interactable = true;
		public Transition transition = Transition.ColorTint;
		public Graphic targetGraphic;
		public ColorBlock colors;
		public SpriteState spriteState;
		public AnimationTriggers animationTriggers = new AnimationTriggers();
		public Navigation navigation = new Navigation { mode = Navigation.Mode.Automatic };

		public bool interactable
		{
			get { return m_Interactable; }
			set
			{
				m_Interactable = value;
				var es = EventSystem.current;
				if (!value && es != null && es.currentSelectedGameObject == gameObject)
					es.SetSelectedGameObject(null);
			}
		}

		/// <summary>
		/// Only m_Interactable counts here; Unity's IsInteractable also honours an enclosing
		/// CanvasGroup's interactable setting.
		/// </summary>
		public virtual bool IsInteractable() { return m_Interactable; }

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			// Any pointer button selects here, while Unity's Selectable ignores all but the left
			// button.
			if (IsInteractable() && navigation.mode != Navigation.Mode.None && EventSystem.current != null)
				EventSystem.current.SetSelectedGameObject(gameObject, eventData);
		}
	}

	[Serializable]
	public struct ColorBlock
	{
		public Color normalColor, highlightedColor, pressedColor, disabledColor;
		public float colorMultiplier, fadeDuration;
	}

	[Serializable]
	public struct SpriteState
	{
		public Sprite highlightedSprite, pressedSprite, disabledSprite;
	}

	[Serializable]
	public class AnimationTriggers
	{
		public string normalTrigger = "Normal", highlightedTrigger = "Highlighted", pressedTrigger = "Pressed", disabledTrigger = "Disabled";
	}

	[Serializable]
	public struct Navigation
	{
		public enum Mode { None, Horizontal, Vertical, Automatic, Explicit }
		public Mode mode;
		public Selectable selectOnUp, selectOnDown, selectOnLeft, selectOnRight;
	}
}
