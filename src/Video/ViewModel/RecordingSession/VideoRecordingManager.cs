/*
 * Fills the capability flags of a recording object for one capture session, choosing the rules by
 * session kind: method, player app or browser. Each Can flag is paired with a CanChange flag
 * copied from it right after it is set, so a feature that is unavailable also cannot be toggled.
 * For non-method sessions, the shared steps then add GPU encoding, video-as-audio and the
 * recording speed saved for the session's group. They also refresh the browser's states and write
 * one log line.
 */
using Capture;

using TormeraComponents;

using ZenroRa.Video.ViewModel.RecordingSession;
using ZenroRa.Shared.Browsers;

namespace ZenroRa.Video.ViewModel.RecordingSession
{
	public static class VideoRecordingManager
	{
		public static void SetVideoRecordingOptions(
			bool preselectOption, bool isPlayerApp,
			CaptureSessionInfo sessionInfo, VideoRecordingBase videoRecording,
			CompatibleBrowser selectedBrowser,
			VideoSiteHintsSettingsManager settingsManager)
		{
			// Fetches a fresh copy of the saved per-group settings, not the manager's cached
			// object, so reading the speed below cannot change the cache.
			VideoSiteHintSettings settings = settingsManager.ExtractSettings(sessionInfo.GroupName, true);

			// Method sessions return early. The saved speed, the browser state refresh and the log
			// line are applied only to player-app and browser sessions. SetMethodRecordingOptions
			// sets GPU and video-as-audio itself.
			if (sessionInfo.IsMethod)
			{
				SetMethodRecordingOptions(sessionInfo, videoRecording, selectedBrowser);
				return;
			}
			else
			{
				if (isPlayerApp)
				{
					SetPlayerAppRecordingOptions(videoRecording, selectedBrowser);
				}
				else
				{
					SetBrowserRecordingOptions(sessionInfo, videoRecording, selectedBrowser);
				}
			}

			SetGpuRecordingOptions(videoRecording);

			videoRecording.CanRecordVideoAsAudio = true;
			videoRecording.CanChangeRecordVideoAsAudio = videoRecording.CanRecordVideoAsAudio;

			// Sets the speed from the saved settings even when CanChangeRecordingSpeed is false.
			videoRecording.RecordingSpeed = settings.AccurateSpeed;

			if (!isPlayerApp)
			{
				selectedBrowser?.NotifyStates();
			}

			// The log line is skipped when the options are only being preselected.
			if (!preselectOption)
			{
				WriteVideoRecordingSessionConfigLog(videoRecording, sessionInfo.IsMethod, isPlayerApp, sessionInfo.SiteSourceKey, selectedBrowser?.Id ?? string.Empty);
			}
		}

		/// <summary>
		/// Turns off subtitles, forced full HD, surround sound and advanced splitting for method
		/// sessions. Only the speed depends on the browser.
		/// </summary>
		private static void SetMethodRecordingOptions(CaptureSessionInfo sessionInfo, VideoRecordingBase videoRecording, CompatibleBrowser selectedBrowser)
		{
			videoRecording.CanSearchSubtitles = false;
			videoRecording.CanRecordSubtitles = false;
			videoRecording.CanChangeRecordSubtitles = videoRecording.CanRecordSubtitles;

			videoRecording.CanUseForceFullHD = false;
			videoRecording.CanChangeForceFullHD = videoRecording.CanUseForceFullHD;

			videoRecording.CanRecordSurroundSound = false;
			videoRecording.CanChangeRecordSurroundSound = videoRecording.CanRecordSurroundSound;

			// Speed can change only when the source key is not exactly "LiveStreaming" and a
			// selected browser supports speeds. With no browser, the ?? false makes it false, and
			// the speed list becomes null.
			videoRecording.CanChangeRecordingSpeed = !sessionInfo.SiteSourceKey.Equals("LiveStreaming") && (selectedBrowser?.SupportsRecordingSpeeds ?? false);
			videoRecording.SupportedRecordingSpeeds = videoRecording.CanChangeRecordingSpeed ? selectedBrowser?.Browser?.RecordingSpeeds : null;

			SetGpuRecordingOptions(videoRecording);

			videoRecording.CanUseAdvancedSplitting = false;
			videoRecording.CanChangeAdvancedSplitting = videoRecording.CanUseAdvancedSplitting;

			videoRecording.CanRecordVideoAsAudio = true;
			videoRecording.CanChangeRecordVideoAsAudio = videoRecording.CanRecordVideoAsAudio;
		}

		/// <summary>
		/// Copies each capability from the selected browser. A null browser turns every flag off
		/// through ?? false.
		/// </summary>
		private static void SetBrowserRecordingOptions(CaptureSessionInfo sessionInfo, VideoRecordingBase videoRecording, CompatibleBrowser selectedBrowser)
		{
			videoRecording.CanSearchSubtitles = selectedBrowser?.IsAbleSubtitleSearch ?? false;
			videoRecording.CanRecordSubtitles = selectedBrowser?.IsAbleSubtitleCapture ?? false;
			videoRecording.CanChangeRecordSubtitles = videoRecording.CanRecordSubtitles;

			videoRecording.CanUseForceFullHD = selectedBrowser?.IsAbleForceFullHD ?? false;
			videoRecording.CanChangeForceFullHD = videoRecording.CanUseForceFullHD;

			videoRecording.CanRecordSurroundSound = selectedBrowser?.IsAbleSurroundSoundPlayback ?? false;
			videoRecording.CanChangeRecordSurroundSound = videoRecording.CanRecordSurroundSound;

			// A group section with id "live" disables speed changes. Otherwise a null or protected
			// browser gives false; for example, a protected browser that supports speeds still
			// yields false, and SupportedRecordingSpeeds becomes null.
			if (sessionInfo.HasGroupSection && sessionInfo.Section.Id.Equals("live"))
			{
				videoRecording.CanChangeRecordingSpeed = false;
			}
			else
			{
				videoRecording.CanChangeRecordingSpeed = selectedBrowser == null || selectedBrowser.IsProtected ? false : selectedBrowser.SupportsRecordingSpeeds;
			}

			videoRecording.SupportedRecordingSpeeds = videoRecording.CanChangeRecordingSpeed ? selectedBrowser?.Browser?.RecordingSpeeds : null;

			videoRecording.CanUseAdvancedSplitting = selectedBrowser?.IsAdvancedSplittingSupported ?? false;
			videoRecording.CanChangeAdvancedSplitting = videoRecording.CanUseAdvancedSplitting;
		}

		/// <summary>
		/// Player apps get no subtitles, forced full HD, surround sound or speed change. Splitting
		/// and the speed list are left as they were.
		/// </summary>
		private static void SetPlayerAppRecordingOptions(VideoRecordingBase videoRecording, CompatibleBrowser selectedBrowser)
		{
			videoRecording.CanSearchSubtitles = false;
			videoRecording.CanRecordSubtitles = false;
			videoRecording.CanChangeRecordSubtitles = videoRecording.CanRecordSubtitles;

			videoRecording.CanUseForceFullHD = false;
			videoRecording.CanChangeForceFullHD = videoRecording.CanUseForceFullHD;

			videoRecording.CanRecordSurroundSound = false;
			videoRecording.CanChangeRecordSurroundSound = videoRecording.CanRecordSurroundSound;

			videoRecording.CanChangeRecordingSpeed = false;
		}

		/// <summary>
		/// The hardware name is left empty when no GPU acceleration is available, so it is only
		/// shown next to a usable GPU.
		/// </summary>
		private static void SetGpuRecordingOptions(VideoRecordingBase videoRecording)
		{
			videoRecording.CanUseGPUEncoding = EncodingProfilesDataModel.Instance.AnyGPUHardwareAccelerationAvailable();
			videoRecording.GPUEncodingHardwareName = videoRecording.CanUseGPUEncoding ? EncodingHardwareAcceleration.GetGPUEncodingHardwareName() : string.Empty;
			videoRecording.CanChangeUseGPUEncoding = videoRecording.CanUseGPUEncoding;
		}

		/// <summary>
		/// Null or empty names are logged as empty text. The CanUseHighRecordingSpeed field reports
		/// CanChangeRecordingSpeed.
		/// </summary>
		private static void WriteVideoRecordingSessionConfigLog(VideoRecordingBase videoRecording,
			bool isMethod, bool isPlayerApp, string siteSourceKey, string browserName)
		{
			siteSourceKey = string.IsNullOrEmpty(siteSourceKey) ? string.Empty : siteSourceKey;
			browserName = string.IsNullOrEmpty(browserName) ? string.Empty : browserName;

			string log = $"IsMethod = {isMethod}, IsPlayerApp = {isPlayerApp}, SiteSourceKey = {siteSourceKey}, BrowserName = {browserName}, " +
				$"CanRecordSurroundSound = {videoRecording.CanRecordSurroundSound}, " +
				$"CanSearchSubtitles = {videoRecording.CanSearchSubtitles}, " +
				$"CanRecordSubtitles = {videoRecording.CanRecordSubtitles}, " +
				$"CanUseGPUEncoding = {videoRecording.CanUseGPUEncoding}, " +
				$"CanUseForceFullHD = {videoRecording.CanUseForceFullHD}, " +
				$"CanUseHighRecordingSpeed = {videoRecording.CanChangeRecordingSpeed}, " +
				$"CanRecordVideoAsAudio = {videoRecording.CanRecordVideoAsAudio}, " +
				$"CanUseAdvancedSplitting = {videoRecording.CanUseAdvancedSplitting};";

			LogHelper.Info("VideoRecordingManager", "WriteVideoRecordingSessionConfigLog", log);
		}
	}
}
