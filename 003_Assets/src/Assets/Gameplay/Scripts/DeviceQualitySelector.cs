using Inspector;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// Quality selector based on the current device
/// </summary>
[AddComponentMenu("")]
public class DeviceQualitySelector : QualitySelector
{
	/// <summary>
	/// Dictionary of category for device
	/// </summary>
	[System.Serializable]
	private class CategoryForDeviceDictionary : UDictionary<QualityManager.Device, QualityManager.Category>
	{
	}

	/// <summary>
	/// Category for device
	/// </summary>
	[SerializeField]
	[Inspect]
	private CategoryForDeviceDictionary categoryForDevice = new CategoryForDeviceDictionary();

	/// <summary>
	/// Current category
	/// </summary>
	private QualityManager.Category currentCategory;

	/// <summary>
	/// Current device
	/// </summary>
	private QualityManager.Device currentDevice;

	/// <summary>
	/// Whether the editor device is overridden
	/// </summary>
	public bool overrideEditorDevice;

	/// <summary>
	/// Overridden editor device
	/// </summary>
	public QualityManager.Device overridedEditorDevice;

	/// <summary>
	/// Gets the current category
	/// </summary>
	public QualityManager.Category CurrentCategory
	{
		get { return currentCategory; }
	}

	/// <summary>
	/// Gets the current device
	/// </summary>
	public QualityManager.Device CurrentDevice
	{
		get { return currentDevice; }
	}

	/// <summary>
	/// Init this instance
	/// </summary>
	public override void Init()
	{
		// Device check
		DetectDevice();

		// Select a category
		SelectCategory();
	}

	/// <summary>
	/// Detects the current device
	/// </summary>
	private void DetectDevice()
	{
		currentDevice = QualityManager.Device.DeviceUnknown;

#if UNITY_EDITOR
		if (overrideEditorDevice)
		{
			currentDevice = overridedEditorDevice;
			return;
		}
#endif

		if (SystemInfo.processorCount <= 2)
		{
			currentDevice = QualityManager.Device.AndroidS3;
		}
		else if (SystemInfo.processorCount <= 4)
		{		
			if (SystemInfo.processorFrequency < 1800f && SystemInfo.systemMemorySize <= 2000f)
			{
				currentDevice = QualityManager.Device.AndroidS3;
			}
			else if (SystemInfo.processorFrequency <= 1900f && SystemInfo.systemMemorySize <= 2000f)
			{
				currentDevice = QualityManager.Device.AndroidS4;
			}
			else if (SystemInfo.processorFrequency <= 2000f && SystemInfo.systemMemorySize <= 2000f)
			{
				currentDevice = QualityManager.Device.AndroidS5;
			}
			else if (SystemInfo.processorFrequency <= 2000f && SystemInfo.systemMemorySize <= 3000f)
			{
				currentDevice = QualityManager.Device.AndroidS6;
			}
			else if (SystemInfo.processorFrequency <= 2200 && SystemInfo.systemMemorySize <= 4000f)
			{
				currentDevice = QualityManager.Device.AndroidS7;
			}
			else
			{
				currentDevice = QualityManager.Device.AndroidUnknown;
			}
		}
		else
		{
			currentDevice = QualityManager.Device.AndroidUnknown;
		}
	}

	/// <summary>
	/// Selects a category
	/// </summary>
	private void SelectCategory()
	{
		// Sort the device range list
		var range = new List<int>(categoryForDevice.Count);
		foreach (KeyValuePair<QualityManager.Device, QualityManager.Category> item in categoryForDevice)
		{
			range.Add((int)item.Key);
		}
		range.Sort();

		// Select the device range
		bool categorySelected = false;
		for (int i = 0; i < range.Count; i++)
		{
			if (currentDevice <= (QualityManager.Device)range[i])
			{
				currentCategory = categoryForDevice[(QualityManager.Device)range[i]];
				categorySelected = true;
				break;
			}
		}

		// If a category was selected
		if (categorySelected)
		{
			// Select the device category
			Manager<QualityManager>.Instance.SetQualityLevel(currentCategory);
		}
	}
}
