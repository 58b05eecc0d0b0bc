/*
 * Holds the type of the screen that was shown before this one.
 */
using System;
using UI;

public class HelpScreenViewInfo : IViewInfo
{
	public Type previousScreenType;
}
