/*
 * Init keeps the previous language and system language from a QuitPopupInfo. Cancel restores both,
 * saves the locale and returns to the language popup.
 */
namespace UI
{
	using UnityEngine;
	using Audio;
	using Localization;
	using TMPro;
	using Utility;

	public class QuitPopup : View
	{
		private string previousLanguage;
		private string previousSystemLanguage;

		public override void Init(IViewInfo viewInfo)
		{
			base.Init(viewInfo);

			// Any other view info type leaves both strings null.
			QuitPopupInfo quitPopupInfo = viewInfo as QuitPopupInfo;
			if (quitPopupInfo != null)
			{
				this.previousLanguage = quitPopupInfo.previousLanguage;
				this.previousSystemLanguage = quitPopupInfo.previousSystemLanguage;
			}
		}

		public void Cancel()
		{
			SystemLanguage systemLanguage;
			EnumUtility.TryParse(this.previousSystemLanguage, false, out systemLanguage);
			TMP_Settings.CurrentSystemLanguage = systemLanguage;
			LocalizationManager.Load(this.previousLanguage);
			LocalizationManager.SaveLocale();

			UIManager.ShowView<LanguagePopup>(ViewLayers.Main);
		}
	}

	public class QuitPopupInfo : IViewInfo
	{
		public string previousLanguage;
		public string previousSystemLanguage;
	}
}
