using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// A UButton that keeps an on/off state, shown by its toggled graphic; in a group, only one toggle is on.
public class UToggleButton : UButton
{
    [SerializeField]
    private bool toggleState;
    [SerializeField]
    private Graphic toggledGraphic;
    [SerializeField]
    private UToggleButtonGroup group;

    public bool ToggleState
    {
        get { return toggleState; }
        set
        {
            toggleState = value;
            if (toggledGraphic != null)
            {
                toggledGraphic.enabled = value;
            }
            if (value && group != null)
            {
                group.NotifyToggleOn(this);
            }
        }
    }

    public UToggleButtonGroup Group
    {
        get { return group; }
        set { group = value; }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        if (group != null)
        {
            group.RegisterToggle(this);
        }
        if (toggledGraphic != null)
        {
            toggledGraphic.enabled = toggleState;
        }
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        bool clickedBefore = hasSingleClicked;
        hasSingleClicked = false;
        base.OnPointerClick(eventData);
        if (hasSingleClicked)
        {
            // in a group a click turns the toggle on; alone it flips
            ToggleState = group != null || !toggleState;
        }
        else
        {
            hasSingleClicked = clickedBefore;
        }
    }
}
