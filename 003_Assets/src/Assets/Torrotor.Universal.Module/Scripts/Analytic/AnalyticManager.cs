using LocalyticsUnity;
using System.Collections.Generic;
using UI;

public class AnalyticManager : Manager<AnalyticManager>
{
    // Localytics tag method to call analytic's server a custom Localytics tag
    // Event name is for report section and attributes lists are used to filter the data in reports.
    public void tagEventWithAttributes(string eventName, Dictionary<string, string> attributes)
    {
        Localytics.TagEvent(eventName, attributes);
    }

	public void tagScreen(string screenName)
	{
		Localytics.TagScreen(screenName);
	}

	private void Start()
	{
		// Must stay paired with the unsubscribe in OnDestroy.
		View.OnShowView += ScreenShowed;
	}

	private void OnDestroy()
	{
		View.OnShowView -= ScreenShowed;
	}

	private void ScreenShowed(string tag)
	{
		tagScreen(tag);
		// Every shown view sends both a screen tag and a custom event.
		AnalyticEvent("screen-views", "screen-views", tag);
	}

	//Global Event with custom parameter
	public void AnalyticEvent(string eventName, string attribute, string value)
	{
		Dictionary<string, string> attributes = new Dictionary<string, string>();
		attributes.Add(attribute, value);
		
		tagEventWithAttributes(eventName, attributes);
	}
}
