/*
 * Empty serializable class used as per-entry and per-language localization metadata.
 */
using System;
using UnityEngine;

[Serializable]
public sealed class LocalizationMetadata
{

}
