/*
 * Keeps recording settings per source and works out how they meet the current recording's
 * capabilities. Stored settings are read through VideoSiteHintsSettingsStorage, with one entry
 * cached for the last source asked for. Saved flags are then cut back to what the recording can
 * do, persisted, and pushed into the recording through its Switch methods. AutoApplySavedSettings
 * runs these steps in order: fix, switch, then publish a snapshot of the chosen settings on the
 * data model. SaveRecordingSettings goes the other way and copies the recording's current choices
 * into the stored entry.
 */
using ManagedConfig;
using Capture;
using ZenroRa.Shared.Browsers;
using BelsaTra.Utils;
using TormeraComponents;

namespace ZenroRa.Video.ViewModel.RecordingSession
{
	public class VideoSiteHintsSettingsManager
	{
		/// <summary>
		/// The object for storing and retrieving siteHint settings
		/// from persistent storage
		/// </summary>
		public VideoSiteHintsSettingsStorage SettingsStorage { get; private set; }

		/// <summary>
		/// Instance of CaptureVideoDataModel
		/// </summary>
		private ICaptureVideoDataModel videoDataModel;
		/// <summary>
		/// Setting values that correspond to the actually used 
		/// recording config
		/// </summary>
		private VideoSiteHintSettings actualSiteHintSettings;

		public VideoSiteHintsSettingsManager(ICaptureVideoDataModel videoDataModel)
		{
			this.videoDataModel = videoDataModel;
			this.SettingsStorage = new VideoSiteHintsSettingsStorage(videoDataModel.Config);
		}

		/// <summary>
		/// Returns the actually used config as a settings object
		/// </summary>
		/// <returns>Actually used settings</returns>
		public VideoSiteHintSettings ExtractSettings(string sourceName, bool getNewCopy = false)
		{
			// A copy is built from storage and the cache is left untouched, so a caller may edit
			// it freely. The non-copy path returns the storage's own list entry, or a new default
			// entry that is not yet stored.
			if (getNewCopy)
			{
				return this.SettingsStorage.GetVideoRecordingWithTaggingSettingsAsObject(sourceName, getNewCopy: true);
			}

			// The cache is reused only while the source name matches. Storage maps a null name to
			// empty, and an empty name never equals null, so a null name reloads the entry on
			// every call.
			if (this.actualSiteHintSettings == null || !this.actualSiteHintSettings.SourceName.Equals(sourceName))
			{
				this.ExtractNewActualSettings(sourceName);
			}

			return this.actualSiteHintSettings;
		}

		private void ExtractNewActualSettings(string sourceName)
		{
			this.actualSiteHintSettings =
				this.SettingsStorage.GetVideoRecordingWithTaggingSettingsAsObject(sourceName);
		}

		/// <summary>
		/// Storage keeps the entry when force is set or IsChanged reports a non-default value, and
		/// removes it otherwise. After an update, storage copies into its own entry, so the cache
		/// then holds that entry rather than the object passed in.
		/// </summary>
		public void SaveSettings(VideoSiteHintSettings siteHintSettings, bool force = false)
		{
			// The cache is refreshed after an update and after a removal alike, so it never keeps
			// an entry that storage no longer holds.
			this.SettingsStorage.SetPropertiesForSource(siteHintSettings, force);

			this.ExtractNewActualSettings(siteHintSettings.SourceName);
		}

		/// <summary>
		/// Runs before saved settings are applied, so that only options the recording supports are
		/// switched on. GPU use also requires the selected encoding profile to support it.
		/// </summary>
		public void FixSavedSettings(VideoSiteHintSettings siteHintSettings, VideoRecordingBase videoRecording)
		{
			bool isGPUEncodingSupported = 
				EncodingProfilesDataModel.Instance.Video.SelectedProfile.IsGpuEncodingSupported;

			// SettingsComparer can only clear a flag, never set one. For example, with
			// CanUseForceFullHD false and a saved true, the result is false; a saved false stays
			// false.
			siteHintSettings.IsRunningWithForcedFullHDEnabled = SettingsComparer(videoRecording.CanUseForceFullHD, siteHintSettings.IsRunningWithForcedFullHDEnabled); 
			siteHintSettings.IsRecordingSurroundSoundEnabled = SettingsComparer(videoRecording.CanRecordSurroundSound, siteHintSettings.IsRecordingSurroundSoundEnabled);

			// A subtitle mode whose capability is missing falls back to None. External needs
			// subtitle capture and Search needs subtitle search.
			if ((!videoRecording.CanRecordSubtitles && siteHintSettings.SubtitleMode == VideoRecordingBase.SubtitleModes.External) ||
				(!videoRecording.CanSearchSubtitles && siteHintSettings.SubtitleMode == VideoRecordingBase.SubtitleModes.Search))
			{
				siteHintSettings.SubtitleMode = VideoRecordingBase.SubtitleModes.None;
			}

			siteHintSettings.IsHighRecordingSpeedEnabled = SettingsComparer(videoRecording.CanChangeRecordingSpeed, siteHintSettings.IsHighRecordingSpeedEnabled);
			// With high speed off, the speed is reset to 1 unless it is already within MathUtils
			// tolerance of 1.
			if (!siteHintSettings.IsHighRecordingSpeedEnabled)
			{
				if (!MathUtils.AlmostEquals(siteHintSettings.AccurateSpeed, 1))
				{
					siteHintSettings.AccurateSpeed = 1;
				}
			}

			siteHintSettings.IsUsingGPUEncodingEnabled = 
				SettingsComparer(videoRecording.CanUseGPUEncoding && isGPUEncodingSupported, siteHintSettings.IsUsingGPUEncodingEnabled);
			siteHintSettings.IsAdvancedSplittingEnabled = SettingsComparer(videoRecording.CanUseAdvancedSplitting, siteHintSettings.IsAdvancedSplittingEnabled);
			siteHintSettings.IsRecordingVideoAsAudioEnabled = SettingsComparer(videoRecording.CanRecordVideoAsAudio, siteHintSettings.IsRecordingVideoAsAudioEnabled);

			// Expert options are recomputed rather than kept. They are on when the GPU flag
			// differs from profile support or FPS autodetection is off. For example, a profile
			// that supports GPU with the flag cleared above gives true.
			siteHintSettings.IsExpertOptionsEnabled = isGPUEncodingSupported != siteHintSettings.IsUsingGPUEncodingEnabled ||
				!ManagedConfig.CaptureConfig.Instance.VideoHookingAutodetectFPS;

			// Saves without force, so an entry left at all defaults is removed from storage.
			SaveSettings(siteHintSettings);
		}

		private bool SettingsComparer(bool possibility, bool current)
		{
			if (!possibility && current)
			{
				return false;
			}
			else
			{
				return current;
			}
		}

		/// <summary>
		/// Copies the recording's current choices only when at least one compared value differs, so
		/// an unchanged session does not rewrite the config.
		/// </summary>
		public void SaveRecordingSettings(VideoSiteHintSettings siteHintSettings,
			VideoRecordingBase videoRecording, string browserId)
		{
			if (this.AreRecordingSettingsChanged(siteHintSettings, videoRecording, browserId))
			{
				siteHintSettings.BrowserId = browserId;
				siteHintSettings.IsRecordingSurroundSoundEnabled = videoRecording.IsRecordingSurroundSoundEnabled;
				siteHintSettings.SubtitleMode = videoRecording.SubtitleMode;
				siteHintSettings.SubtitleLanguage = videoRecording.SubtitleLanguage;
				siteHintSettings.IsUsingGPUEncodingEnabled = videoRecording.IsUsingGPUEncodingEnabled;
				siteHintSettings.IsRunningWithForcedFullHDEnabled = videoRecording.IsForceFullHDEnabled;
				siteHintSettings.IsAdvancedSplittingEnabled = videoRecording.IsAdvancedSplittingEnabled;
				siteHintSettings.IsRecordingVideoAsAudioEnabled = videoRecording.IsRecordingVideoAsAudioEnabled;
				siteHintSettings.IsHighRecordingSpeedEnabled = videoRecording.IsHighRecordingSpeedEnabled;
				siteHintSettings.AccurateSpeed = videoRecording.RecordingSpeed;
				siteHintSettings.IsExpertOptionsEnabled = videoRecording.IsExpertOptionsEnabled;

				SaveSettings(siteHintSettings);
			}
		}

		/// <summary>
		/// The speed is compared exactly with !=, unlike the tolerance check in FixSavedSettings.
		/// </summary>
		private bool AreRecordingSettingsChanged(VideoSiteHintSettings siteHintSettings, VideoRecordingBase videoRecording, string browserId)
		{
			return
				siteHintSettings.BrowserId != browserId ||
				siteHintSettings.IsRecordingSurroundSoundEnabled != videoRecording.IsRecordingSurroundSoundEnabled ||
				siteHintSettings.SubtitleMode != videoRecording.SubtitleMode ||
				siteHintSettings.SubtitleLanguage != videoRecording.SubtitleLanguage ||
				siteHintSettings.IsUsingGPUEncodingEnabled != videoRecording.IsUsingGPUEncodingEnabled ||
				siteHintSettings.IsHighRecordingSpeedEnabled != videoRecording.IsHighRecordingSpeedEnabled ||
				siteHintSettings.IsAdvancedSplittingEnabled != videoRecording.IsAdvancedSplittingEnabled ||
				siteHintSettings.IsRecordingVideoAsAudioEnabled != videoRecording.IsRecordingVideoAsAudioEnabled ||
				siteHintSettings.IsRunningWithForcedFullHDEnabled != videoRecording.IsForceFullHDEnabled ||
				siteHintSettings.AccurateSpeed != videoRecording.RecordingSpeed || 
				siteHintSettings.IsExpertOptionsEnabled != videoRecording.IsExpertOptionsEnabled;
		}

		/// <summary>
		/// Only the GPU flag can block auto-apply. It blocks when the selected profile lacks GPU
		/// support or GPU acceleration cannot be switched. With GPU off, the result is always true.
		/// </summary>
		public bool CanAutoApplySavedSettings(VideoSiteHintSettings siteHintSettings)
		{
			if (siteHintSettings.IsUsingGPUEncodingEnabled)
			{
				if (!EncodingProfilesDataModel.Instance.Video.SelectedProfile.IsGpuEncodingSupported ||
					!EncodingHardwareAcceleration.CanSwitchGPUHardwareAcceleration(siteHintSettings.IsUsingGPUEncodingEnabled))
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Does nothing when the session cannot change its recording settings. FixSavedSettings
		/// runs first, and it also saves, so every Switch call below gets a value the recording
		/// supports.
		/// </summary>
		public void AutoApplySavedSettings(VideoSession videoSession, VideoRecordingBase videoRecording, VideoSiteHintSettings siteHintSettings)
		{
			if (videoSession.CanChangeRecordingSettings)
			{
				this.FixSavedSettings(siteHintSettings, videoRecording);

				videoRecording.SwitchAdvancedSplitting(false, siteHintSettings.IsAdvancedSplittingEnabled);
				videoRecording.SwitchRecordVideoAsAudio(false, siteHintSettings.IsRecordingVideoAsAudioEnabled);
				videoRecording.SwitchHighSpeedRecordingState(false, siteHintSettings.IsHighRecordingSpeedEnabled);
				videoRecording.SwitchHighSpeedRecordingValue(false, siteHintSettings.AccurateSpeed);
				videoRecording.SwitchForceFullHD(false, siteHintSettings.IsRunningWithForcedFullHDEnabled);
				videoRecording.SwitchRecordSurroundSound(false, siteHintSettings.IsRecordingSurroundSoundEnabled);
				videoRecording.SwitchRecordSubtitles(false, siteHintSettings.SubtitleMode, siteHintSettings.SubtitleLanguage);

				videoRecording.SwitchGPUEncoding(false, siteHintSettings.IsUsingGPUEncodingEnabled);

				this.LogSelectedCaptureSettings(videoSession.Type, siteHintSettings.SourceName);
			}
		}

		/// <summary>
		/// Builds a snapshot from the data model's current recording, not from saved settings. Each
		/// enabled value is reported false when its capability is off. The snapshot is then stored
		/// on the data model through a cast to CommonAudioVideoDataModel, which throws
		/// InvalidCastException for any other model type.
		/// </summary>
		public void LogSelectedCaptureSettings(CaptureSessionMethod captureMethod, string sourceName)
		{
			CaptureSessionSettings selectedCaptureSettings = new CaptureSessionSettings(captureMethod, sourceName);

			VideoRecordingBase videoRecording = this.videoDataModel.VideoRecording;

			selectedCaptureSettings.CanRecordSurroundSound = videoRecording.CanRecordSurroundSound;
			selectedCaptureSettings.IsRecordingSurroundSoundEnabled = 
				videoRecording.CanRecordSurroundSound ? videoRecording.IsRecordingSurroundSoundEnabled : false;

			selectedCaptureSettings.CanRecordSubtitles = videoRecording.CanRecordSubtitles;

			// Uses the same subtitle fallback as FixSavedSettings, but applies it only to the
			// snapshot.
			if ((!videoRecording.CanRecordSubtitles && videoRecording.SubtitleMode == VideoRecordingBase.SubtitleModes.External) ||
				(!videoRecording.CanSearchSubtitles && videoRecording.SubtitleMode == VideoRecordingBase.SubtitleModes.Search))
			{
				selectedCaptureSettings.SubtitleMode = VideoRecordingBase.SubtitleModes.None;
			}
			else
			{
				selectedCaptureSettings.SubtitleMode = videoRecording.SubtitleMode;
			}

			selectedCaptureSettings.SubtitleLanguages = videoRecording.JoinedSubtitleLanguages;

			selectedCaptureSettings.CanUseGPUEncoding = videoRecording.CanUseGPUEncoding;
			selectedCaptureSettings.IsUsingGPUEncodingEnabled = videoRecording.CanUseGPUEncoding ? videoRecording.IsUsingGPUEncodingEnabled : false;

			selectedCaptureSettings.CanUseForceFullHD = videoRecording.CanUseForceFullHD;
			selectedCaptureSettings.IsRunningWithForcedFullHD = 
				videoRecording.CanUseForceFullHD ? videoRecording.IsForceFullHDEnabled : false;

			selectedCaptureSettings.CanChangeRecordingSpeed = videoRecording.CanChangeRecordingSpeed;
			selectedCaptureSettings.IsHighRecordingSpeedEnabled =
				videoRecording.CanChangeRecordingSpeed ? videoRecording.IsHighRecordingSpeedEnabled : false;
			// The speed follows IsHighRecordingSpeedEnabled alone, without the
			// CanChangeRecordingSpeed gate used just above. With high speed off it reports 1.0.
			selectedCaptureSettings.VideoRecordingSpeed = videoRecording.IsHighRecordingSpeedEnabled ? videoRecording.RecordingSpeed : 1.0;


			selectedCaptureSettings.CanUseAdvancedSplitting = videoRecording.CanUseAdvancedSplitting;
			selectedCaptureSettings.IsRunningWithAdvancedSplitting = 
				videoRecording.CanUseAdvancedSplitting ? videoRecording.IsAdvancedSplittingEnabled : false;

			selectedCaptureSettings.IsFramerateAutodetectionEnabled = videoRecording.IsAutodetectFps;

			selectedCaptureSettings.CanRecordVideoAsAudio = videoRecording.CanRecordVideoAsAudio;
			// Video-as-audio is gated on CanChangeRecordVideoAsAudio, while the lines above gate
			// on the Can flags.
			selectedCaptureSettings.IsRecordingVideoAsAudioEnabled =
				videoRecording.CanChangeRecordVideoAsAudio ? videoRecording.IsRecordingVideoAsAudioEnabled : false;

			((CommonAudioVideoDataModel)this.videoDataModel).SelectedCaptureSettings = selectedCaptureSettings;
		}
	}
}
