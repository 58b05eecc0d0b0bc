/*
 * Extends the standard UI button with click gating, sounds, analytics tagging, view navigation and
 * optional recolouring of extra graphics. A set of private properties re-exposes the base
 * Selectable and Button fields with Inspect attributes, and the predicate methods near the end of
 * the class are what those attributes' string arguments name. At runtime, Awake recolours and
 * wires the analytics listener. OnPointerDown and OnPointerClick then apply the same four gates
 * (pending click delay, UI transition, on-screen prompt, single-click already used). A click that
 * passes them plays audio, may close the parent View, and opens the configured menu View.
 * ResetClick clears both the single-click flag and any pending delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Audio;
using Inspector;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    [IgnoreBase]
    public class UButton : Button
    {
        public delegate void ButtonClickAnalyticEventHandler(string tag);

        /// <summary>
        /// Static, so one subscription receives clicks from every UButton instance; the handler
        /// gets that button's analyticButtonClick tag.
        /// </summary>
        public static event ButtonClickAnalyticEventHandler OnButtonClicked;

        /// <summary>
        /// Left empty, Awake registers no analytics listener, so setting this after Awake has no
        /// effect on whether the event is raised.
        /// </summary>
        public string analyticButtonClick = string.Empty;

        #region Properties

        /// <summary>
        /// Wraps the base interactable flag so that changing it also refreshes the adjustedGraphics
        /// colours when colorWhenDisabled is set.
        /// </summary>
        [Inspect(-10)]
        public bool Interactable
        {
            get
            {
                return interactable;
            }
            set
            {
                interactable = value;

                if (colorWhenDisabled)
                {
                    Colorize();
                }
            }
        }

        [Inspect(-9)]
        private Transition Transition
        {
            get
            {
                return transition;
            }

            set
            {
                transition = value;
            }
        }

        [Inspect("IsColorOrSprite")]
        private Graphic TargetGraphic
        {
            get
            {
                return targetGraphic;
            }
            set
            {
                targetGraphic = value;
            }
        }

        [Inspect("IsColor")]
        private Color NormalColor
        {
            get
            {
                return colors.normalColor;
            }
            set
            {
                // ColorBlock is a struct returned by value, so the copy is edited and then
                // assigned back through the base property; editing colors.normalColor in place
                // would not persist.
                ColorBlock tempColors = colors;
                tempColors.normalColor = value;
                colors = tempColors;
            }
        }

        [Inspect("IsColor")]
        private Color HighlightedColor
        {
            get
            {
                return colors.highlightedColor;
            }
            set
            {
                ColorBlock tempColors = colors;
                tempColors.highlightedColor = value;
                colors = tempColors;
            }
        }

        [Inspect("IsColor")]
        private Color PressedColor
        {
            get
            {
                return colors.pressedColor;
            }
            set
            {
                ColorBlock tempColors = colors;
                tempColors.pressedColor = value;
                colors = tempColors;
            }
        }

        [Inspect("IsColor")]
        private Color DisabledColor
        {
            get
            {
                return colors.disabledColor;
            }
            set
            {
                ColorBlock tempColors = colors;
                tempColors.disabledColor = value;
                colors = tempColors;
            }
        }

        [Inspect("IsColor")]
        [RangeValue(1.0f, 5.0f)]
        private float ColorMultiplier
        {
            get
            {
                return colors.colorMultiplier;
            }
            set
            {
                ColorBlock tempColors = colors;
                tempColors.colorMultiplier = value;
                colors = tempColors;
            }
        }

        [Inspect("IsColor")]
        private float FadeDuration
        {
            get
            {
                return colors.fadeDuration;
            }
            set
            {
                ColorBlock tempColors = colors;
                tempColors.fadeDuration = value;
                colors = tempColors;
            }
        }

        /// <summary>
        /// When true, Colorize tints every graphic in adjustedGraphics according to the
        /// interactable state, both in Awake and whenever Interactable is set.
        /// </summary>
        [SerializeField]
        [Inspect("IsSprite")]
        private bool colorWhenDisabled;

        [SerializeField]
        [Inspect("ColorWhenDisabled")]
        private Color initialColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);

        [SerializeField]
        [Inspect("ColorWhenDisabled")]
        private Color adjustedColor = new Color(1.0f, 1.0f, 1.0f, 0.5f);

        [SerializeField]
        [Inspect("ColorWhenDisabled")]
        private List<Graphic> adjustedGraphics = new List<Graphic>();

        [Inspect("IsSprite")]
        private Sprite HighlightedSprite
        {
            get
            {
                return spriteState.highlightedSprite;
            }
            set
            {
                SpriteState tempSprites = spriteState;
                tempSprites.highlightedSprite = value;
                spriteState = tempSprites;
            }
        }

        [Inspect("IsSprite")]
        private Sprite PressedSprite
        {
            get
            {
                return spriteState.pressedSprite;
            }
            set
            {
                SpriteState tempSprites = spriteState;
                tempSprites.pressedSprite = value;
                spriteState = tempSprites;
            }
        }

        [Inspect("IsSprite")]
        private Sprite DisabledSprite
        {
            get
            {
                return spriteState.disabledSprite;
            }
            set
            {
                SpriteState tempSprites = spriteState;
                tempSprites.disabledSprite = value;
                spriteState = tempSprites;
            }
        }

        /// <summary>
        /// Read-only accessor that the Inspect("ColorWhenDisabled") attributes above name.
        /// </summary>
        private bool ColorWhenDisabled
        {
            get
            {
                return colorWhenDisabled;
            }
        }

        [Inspect("IsAnimation", -8)]
        private string NormalTrigger
        {
            get
            {
                return animationTriggers.normalTrigger;
            }
            set
            {
                AnimationTriggers tempTriggers = animationTriggers;
                tempTriggers.normalTrigger = value;
                animationTriggers = tempTriggers;
            }
        }

        [Inspect("IsAnimation", -8)]
        private string HighlightedTrigger
        {
            get
            {
                return animationTriggers.highlightedTrigger;
            }
            set
            {
                AnimationTriggers tempTriggers = animationTriggers;
                tempTriggers.highlightedTrigger = value;
                animationTriggers = tempTriggers;
            }
        }

        [Inspect("IsAnimation", -8)]
        private string PressedTrigger
        {
            get
            {
                return animationTriggers.pressedTrigger;
            }
            set
            {
                AnimationTriggers tempTriggers = animationTriggers;
                tempTriggers.pressedTrigger = value;
                animationTriggers = tempTriggers;
            }
        }

        [Inspect("IsAnimation", -8)]
        private string DisabledTrigger
        {
            get
            {
                return animationTriggers.disabledTrigger;
            }
            set
            {
                AnimationTriggers tempTriggers = animationTriggers;
                tempTriggers.disabledTrigger = value;
                animationTriggers = tempTriggers;
            }
        }

        [Inspect]
        private Navigation.Mode Navigation
        {
            get
            {
                return navigation.mode;
            }
            set
            {
                // Navigation is also a struct, so the same copy, edit and reassign pattern is used
                // for the mode and all four explicit targets.
                Navigation tempNav = navigation;
                tempNav.mode = value;
                navigation = tempNav;
            }
        }

        [Inspect("IsExplicit")]
        private Selectable SelectOnUp
        {
            get
            {
                return navigation.selectOnUp;
            }
            set
            {
                Navigation tempNav = navigation;
                tempNav.selectOnUp = value;
                navigation = tempNav;
            }
        }

        [Inspect("IsExplicit")]
        private Selectable SelectOnDown
        {
            get
            {
                return navigation.selectOnDown;
            }
            set
            {
                Navigation tempNav = navigation;
                tempNav.selectOnDown = value;
                navigation = tempNav;
            }
        }

        [Inspect("IsExplicit")]
        private Selectable SelectOnLeft
        {
            get
            {
                return navigation.selectOnLeft;
            }
            set
            {
                Navigation tempNav = navigation;
                tempNav.selectOnLeft = value;
                navigation = tempNav;
            }
        }

        [Inspect("IsExplicit")]
        private Selectable SelectOnRight
        {
            get
            {
                return navigation.selectOnRight;
            }
            set
            {
                Navigation tempNav = navigation;
                tempNav.selectOnRight = value;
                navigation = tempNav;
            }
        }

        /// <summary>
        /// Exposes the base onClick event, to which Awake adds the analytics listener.
        /// </summary>
        [Inspect(10)]
        private ButtonClickedEvent m_OnClick
        {
            get
            {
                return onClick;
            }
            set
            {
                onClick = value;
            }
        }

        #endregion

        [Inspect]
        [SerializeField]
        [Inspector.Expandable(false)]
        protected Audio.AudioItem audio;

        [Inspect]
        [SerializeField]
        [Inspector.Expandable(false)]
        protected Audio.AudioItem audioNonInteractable;

        [Inspect(3)]
        [SerializeField]
        private ViewLayers layer = ViewLayers.Main;

        /// <summary>
        /// When set, a successful click closes the nearest View found among this object and its
        /// parents before any menu is shown.
        /// </summary>
        [SerializeField]
        private bool closeView;

        [SerializeField]
        public bool disabledOnTransition;

        [SerializeField]
        public bool disabledWhenPromptActive;

        /// <summary>
        /// With singleClickOnly, the first interactable click sets hasSingleClicked, and every
        /// later press is ignored until ResetClick is called.
        /// </summary>
        [SerializeField]
        private bool singleClickOnly;
        public bool hasSingleClicked;

        /// <summary>
        /// Seconds during which further presses are ignored after an interactable click; 0 or less
        /// disables the delay. clickDelayCoroutine is non-null exactly while that wait runs.
        /// </summary>
        [SerializeField]
        public float delayBetweenClicks = 0.0f;
        public Coroutine clickDelayCoroutine = null;

        /// <summary>
        /// Stored as an assembly-qualified name string in menu so that it can be serialized. The
        /// getter re-resolves it on each read, and returns null when the string is empty or
        /// Type.GetType cannot resolve it.
        /// </summary>
        [Inspect(2)]
        [Restrict("GetMenuType")]
        [Inspector.Expandable(false)]
        private System.Type Menu
        {
            get
            {
                if(string.IsNullOrEmpty(menu))
                {
                    return null;
                }

                return System.Type.GetType(menu);
            }
            set
            {
                if(value == null)
                {
                    menu = string.Empty;
                }
                else
                {
                    menu = value.AssemblyQualifiedName;
                }
            }
        }

        [UnityEngine.HideInInspector]
        [SerializeField]
        private string menu;

        /// <summary>
        /// Colouring here makes adjustedGraphics match the initial interactable state before any
        /// setter call.
        /// </summary>
        private void Awake()
        {
            if(colorWhenDisabled)
            {
                Colorize();
            }

            if(analyticButtonClick != string.Empty)
            {
                // The listener reads analyticButtonClick at click time, so the tag sent is the
                // field's value at that moment, not its value in Awake.
                onClick.AddListener(delegate { SendAnalyticButtonClicked(analyticButtonClick); });
            }
        }

        private void SendAnalyticButtonClicked(string tag)
        {
            // Raising the event with no subscribers would throw, so it is skipped when no handler
            // is attached.
            if(OnButtonClicked != null)
            {
                OnButtonClicked(tag);
            }
        }

        private void Colorize()
        {
            // For example, with Interactable false and the defaults, every listed graphic becomes
            // white at alpha 0.5.
            for(int i = 0; i < adjustedGraphics.Count; ++i)
            {
                adjustedGraphics[i].color = Interactable ? initialColor : adjustedColor;
            }
        }

        private IList GetMenuType()
        {
            // The leading null entry gives the Menu selector a "no menu" choice. The scan adds
            // every loaded type assignable to View, including View itself.
            List<Type> controlTypes = new List<Type>() { null };

            foreach(var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                controlTypes.AddRange(assembly.GetTypes().Where(x => typeof(View).IsAssignableFrom(x)));
            }

            return controlTypes;
        }

        /// <summary>
        /// Rejecting the press here as well keeps the button from showing its pressed state when
        /// the matching click would be ignored.
        /// </summary>
        public override void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
        {
            if(clickDelayCoroutine != null)
                return;

            if(disabledOnTransition && UIManager.Transitioning)
            {
                return;
            }

            if(disabledWhenPromptActive && UIManager.PromptOnScreen)
            {
                return;
            }

            if(singleClickOnly && hasSingleClicked)
            {
                return;
            }

            base.OnPointerDown(eventData);
        }

        /// <summary>
        /// The four checks below must stay identical to those in OnPointerDown so that press
        /// feedback and click handling agree.
        /// </summary>
        public override void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
        {
            // If already dealing with a click then return
            if(clickDelayCoroutine != null)
                return;

            if(disabledOnTransition && UIManager.Transitioning)
            {
                return;
            }

            if(disabledWhenPromptActive && UIManager.PromptOnScreen)
            {
                return;
            }

            if(singleClickOnly && hasSingleClicked)
            {
                return;
            }

            // The base call invokes onClick, and with it the analytics listener, only when the
            // button is active and interactable.
            base.OnPointerClick(eventData);

            // A non-interactable click returns before hasSingleClicked or the delay are set, so it
            // never uses up a single-click button.
            if(!Interactable)
            {
                if(audioNonInteractable != null)
                {
                    AudioManager.Play(audioNonInteractable);
                }
                return;
            }
            hasSingleClicked = true;

            // For example, with delayBetweenClicks 0.5, clicks are dropped for half a second,
            // until WaitForClickAsync clears the coroutine field.
            if(delayBetweenClicks > 0.0f)
            {
                clickDelayCoroutine = StartCoroutine(WaitForClickAsync());
            }

            if(audio != null)
            {
                AudioManager.Play(audio);
            }

            // If need to close the view
            if(closeView)
            {
                var view = this.GetComponentInParent<View>();
                if(view != null)
                {
                    UIManager.CloseView(view);
                }
            }

            // Show this button's menu level
            var menuView = Menu;
            if(menuView != null)
            {
                UIManager.ShowView(menuView, layer, null);
            }
        }

        /// <summary>
        /// Each of these predicates compares the current transition or navigation mode. They are
        /// named by the Inspect attributes above.
        /// </summary>
        private bool IsColor()
        {
            return transition == Transition.ColorTint;
        }

        private bool IsColorOrSprite()
        {
            return transition == Transition.ColorTint || transition == Transition.SpriteSwap;
        }

        private bool IsSprite()
        {
            return transition == Transition.SpriteSwap;
        }

        private bool IsAnimation()
        {
            return transition == Transition.Animation;
        }

        protected bool IsExplicit()
        {
            return navigation.mode == UnityEngine.UI.Navigation.Mode.Explicit;
        }

        /// <summary>
        /// Stopping the coroutine and nulling the field reopens clicks at once. Without the null,
        /// the gates would keep rejecting input.
        /// </summary>
        public void ResetClick()
        {
            hasSingleClicked = false;
            if(clickDelayCoroutine != null)
            {
                StopCoroutine(clickDelayCoroutine);
                clickDelayCoroutine = null;
            }
        }

        /// <summary>
        /// Started by OnPointerClick; clearing the field at the end is what lets the gates pass
        /// clicks again.
        /// </summary>
        public IEnumerator WaitForClickAsync()
        {
            // Wait a fixed amount of time
            yield return new WaitForSeconds(delayBetweenClicks);

            // Stop blocking clicks
            clickDelayCoroutine = null;
        }
    }
}
