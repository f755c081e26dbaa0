using System.Collections.Generic;
using System.Linq;

using ManagedInterfaces;
using TormeraComponents;
using Capture;

namespace ZenroRa.Video.ViewModel.RecordingSession
{
	public sealed class VideoSiteHintsSettingsStorage
	{
		private AllVideoSiteHintsSettings allSiteHintsSettings;
		private VideoSiteHintSettings siteHintSettings;
		private ICaptureVideoConfig config;

		/// <summary>
		/// <see cref="VideoSiteHintsSettingsStorage"/> Constructor
		/// </summary>
		/// <param name="config"></param>
		public VideoSiteHintsSettingsStorage(ICaptureVideoConfig config)
		{
			this.config = config;

			Initialize();
		}

		/// <summary>
		/// Property that gets or sets FirefoxForceFullHDAddonInstalled value from config
		/// </summary>
		public bool FirefoxForceFullHDAddonInstalled
		{
			get
			{
				return config.FirefoxForceFullHDAddonInstalled;
			}

			set
			{
				config.FirefoxForceFullHDAddonInstalled = value;
			}
		}

		/// <summary>
		/// Property that gets or sets the value of whether to stop showing the RAM warning
		/// </summary>
		public bool DoNotShowRAMLimitsWarningAgain
		{
			get
			{
				return config.DoNotShowRAMLimitsWarningAgain;
			}
			set
			{
				config.DoNotShowRAMLimitsWarningAgain = value;
			}
		}

		private void Initialize()
		{
			try
			{
				// Stored JSON that cannot be parsed clears the config string; the finally block
				// then makes sure an empty collection exists in every case.
				this.allSiteHintsSettings =
						fastJSON.JSON.Instance.ToObject<AllVideoSiteHintsSettings>(this.config.VideoRecordingWithTaggingSettings);
				// Entries with a null or empty SourceName are dropped after loading.
				ClearSettings();
			}
			catch
			{
				this.config.VideoRecordingWithTaggingSettings = string.Empty;
			}
			finally
			{
				if (this.allSiteHintsSettings == null)
				{
					this.allSiteHintsSettings = new AllVideoSiteHintsSettings();
				}
			}

			this.CheckIfNeedToChangeForAll();
		}

		private string GetFullSettingsAsJson(AllVideoSiteHintsSettings settings)
		{
			return fastJSON.JSON.Instance.ToJSON(settings, false);
		}

		private void CheckIfNeedToChangeForAll()
		{
			// The GPU flag is overwritten for every source only when profiles were used in this
			// session, and the result is saved straight back to the config.
			if (EncodingProfilesDataModel.Instance.Video.RecentProfilesInCurrentSession.Count > 0)
			{
				this.ChangeSettingForAll(nameof(VideoSiteHintSettings.IsUsingGPUEncodingEnabled),
					EncodingProfilesDataModel.Instance.Video.SelectedProfile.IsGpuEncodingSupported);
			}
		}

		/// <summary>
		/// Change one setting for all sources
		/// </summary>
		/// <param name="settingName">The name of the setting</param>
		/// <param name="value">The new value of the setting</param>
		public void ChangeSettingForAll(string settingName, bool value)
		{
			if (settingName == nameof(VideoSiteHintSettings.IsUsingGPUEncodingEnabled))
			{ 
				this.ChangeGPUSettingForAll(value);
			}

			this.config.VideoRecordingWithTaggingSettings = this.GetFullSettingsAsJson(this.allSiteHintsSettings);
		}

		private void ChangeGPUSettingForAll(bool value)
		{
			foreach (var setting in allSiteHintsSettings.Settings)
			{
				setting.IsUsingGPUEncodingEnabled = value;
			}
		}

		/// <summary>
		/// Returns SiteHintSettings as an object storing all config data for a particular source
		/// </summary>
		/// <param name="sourceName">Source for which recording settings are retrieved</param>
		/// <param name="getNewCopy"></param>
		/// <returns>SiteHintSettings object associated to a given <paramref name="sourceName"/></returns>
		public VideoSiteHintSettings GetVideoRecordingWithTaggingSettingsAsObject(string sourceName, bool getNewCopy = false)
		{
			// A null source name is treated as an empty one, so null never reaches Equals.
			sourceName = sourceName == null ? string.Empty : sourceName;

			VideoSiteHintSettings res = null;

			foreach (VideoSiteHintSettings siteSettings in this.allSiteHintsSettings.Settings)
			{
				if (siteSettings.SourceName.Equals(sourceName))
				{
					res = siteSettings;
					break;
				}
			}
				
			// An unknown source returns a new default object that is not yet in the list. It is
			// stored only if SetPropertiesForSource later sees it as changed.
			if (res == null)
			{
				// entry for this source not found in config --> create empty entry
				res = new VideoSiteHintSettings()
				{
					SourceName = sourceName
				};
			}

			// The copy carries only the fields in CopySettings, so changes made to it do not reach
			// the stored entry until it is saved.
			if (getNewCopy)
			{
				VideoSiteHintSettings copy = new VideoSiteHintSettings()
				{
					SourceName = sourceName
				};
				this.CopySettings(res, copy);

				return copy;
			}
			else
			{
				return res;
			}
		}

		/// <summary>
		/// Sets the passed settings of the config associated with source <see cref="VideoSiteHintSettings">
		/// to persistent storage <see cref="VideoSiteHintSettings"/></see>.
		/// </summary>
		/// <param name="changedSettings">Config containing the settings</param>
		/// <param name="force">True to force saving settings to config file</param>
		/// <returns>True if updated</returns>
		public bool SetPropertiesForSource(VideoSiteHintSettings changedSettings, bool force = false)
		{
			bool updated = false;

			// The last settings passed in are remembered, whether or not anything is stored.
			this.siteHintSettings = changedSettings;

			// Settings that equal every default are removed rather than stored, so the JSON keeps
			// only sources that differ from the defaults.
			if (force || changedSettings.IsChanged())
			{
				bool sourceFound = false;
				foreach (VideoSiteHintSettings sourceSettings in this.allSiteHintsSettings.Settings)
				{
					if (sourceSettings.SourceName.Equals(changedSettings.SourceName))
					{
						// We found that the source has an associated entry in the config already
						this.CopySettings(changedSettings, sourceSettings);

						sourceFound = true;
						updated = true;
						break;
					}
				}

				if (!sourceFound)
				{
					// A new source's object is added by reference, so later changes made by the
					// caller show up in the stored list.
					this.allSiteHintsSettings.Settings.Add(changedSettings);
					updated = true;
				}
			}
			else
			{
				// Settings don't need to be stored
				this.RemoveSettings(changedSettings);
			}

			// The full JSON is written back on every call, including calls that remove an entry.
			this.config.VideoRecordingWithTaggingSettings = this.GetFullSettingsAsJson(this.allSiteHintsSettings);

			return updated;
		}

		private void RemoveSettings(VideoSiteHintSettings changedSettings)
		{
			for (int i = 0; i < this.allSiteHintsSettings.Settings.Count; i++)
			{
				if (this.allSiteHintsSettings.Settings[i].SourceName.Equals(changedSettings.SourceName))
				{
					this.allSiteHintsSettings.Settings.RemoveAt(i);
					return;
				}
			}
		}

		/// <summary>
		/// BrowserId and SourceName are not copied, so a matched entry keeps its earlier BrowserId.
		/// </summary>
		private void CopySettings(VideoSiteHintSettings from, VideoSiteHintSettings to)
		{
			to.IsRunningWithForcedFullHDEnabled = from.IsRunningWithForcedFullHDEnabled;
			to.IsRecordingSurroundSoundEnabled = from.IsRecordingSurroundSoundEnabled;
			to.SubtitleMode = from.SubtitleMode;
			to.SubtitleLanguage = from.SubtitleLanguage;
			to.IsHighRecordingSpeedEnabled = from.IsHighRecordingSpeedEnabled;
			to.AccurateSpeed = from.AccurateSpeed;
			to.IsAdvancedSplittingEnabled = from.IsAdvancedSplittingEnabled;
			to.IsUsingGPUEncodingEnabled = from.IsUsingGPUEncodingEnabled;
			to.IsFrameRateAutodetectEnabled = from.IsFrameRateAutodetectEnabled;
			to.IsRecordingVideoAsAudioEnabled = from.IsRecordingVideoAsAudioEnabled;
			to.RecordingMode = from.RecordingMode;
			to.IsExpertOptionsEnabled = from.IsExpertOptionsEnabled;
			to.InfoBoxSettings = from.InfoBoxSettings;
		}

		private void ClearSettings()
		{
			// The index moves forward only when nothing was removed; otherwise the element that
			// slid into position i would be skipped.
			for (int i = 0; i < (this.allSiteHintsSettings?.Settings.Count ?? 0);)
			{
				if (string.IsNullOrEmpty(this.allSiteHintsSettings.Settings[i].SourceName))
				{
					this.allSiteHintsSettings.Settings.RemoveAt(i);
				}
				else
				{
					++i;
				}
			}
		}
	}

	/// <summary>
	/// Class that represents an association between a list of entries into a conf file
	/// and a source (url or recording type) name
	/// </summary>
	public class AllVideoSiteHintsSettings
	{
		#region Public Properties

		/// <summary>
		/// The list of settings
		/// </summary>
		public List<VideoSiteHintSettings> Settings { get; set; } = new List<VideoSiteHintSettings>();

		#endregion
	}

	/// <summary>
	/// Class that represents a list of entries into a conf file
	/// </summary>
	public class VideoSiteHintSettings : ZenroRa.Shared.SiteHintSettings.SiteHintSettings
	{
		#region Public Properties

		/// <summary>
		/// Browser ID associated with the source
		/// </summary>
		public string BrowserId { get; set; } = string.Empty;

		public bool IsRunningWithForcedFullHDEnabled { get; set; } = true;

		public bool IsRecordingSurroundSoundEnabled { get; set; }

		/// <summary>
		/// Subtitle mode associated with the source
		/// </summary>
		public VideoRecordingBase.SubtitleModes SubtitleMode { get; set; } = VideoRecordingBase.SubtitleModes.Search;

		/// <summary>
		/// Language associated to the subtitle on the source
		/// </summary>
		public string SubtitleLanguage { get; set; }

		/// <summary>
		/// Speed mode associated with the source
		/// </summary>
		public bool IsHighRecordingSpeedEnabled { get; set; }

		public bool IsAdvancedSplittingEnabled { get; set; } = true;

		public bool IsUsingGPUEncodingEnabled { get; set; } = true;

		public bool IsFrameRateAutodetectEnabled { get; set; } = true;

		public bool IsRecordingVideoAsAudioEnabled { get; set; }

		public bool IsExpertOptionsEnabled { get; set; }

		#endregion

		#region Constructor

		public VideoSiteHintSettings() : base()
		{
			this.RecordingMode = Shared.InfoBox.RecordingModeType.BrowseAndLoad;
		}

		#endregion

		/// <summary>
		/// This is true when any value differs from its default. Defaults: full HD on, surround
		/// off, subtitles Search with no language, mode BrowseAndLoad, splitting on, speed off, GPU
		/// on, FPS autodetect on, video as audio off, expert off.
		/// </summary>
		public override bool IsChanged()
		{
			return
				base.IsChanged() ||
				!this.IsRunningWithForcedFullHDEnabled ||
				this.IsRecordingSurroundSoundEnabled ||
				this.SubtitleMode != VideoRecordingBase.SubtitleModes.Search ||
				!string.IsNullOrEmpty(this.SubtitleLanguage) ||
				this.RecordingMode != Shared.InfoBox.RecordingModeType.BrowseAndLoad ||
				!this.IsAdvancedSplittingEnabled ||
				this.IsHighRecordingSpeedEnabled ||
				!this.IsUsingGPUEncodingEnabled ||
				!this.IsFrameRateAutodetectEnabled ||
				this.IsRecordingVideoAsAudioEnabled ||
				this.IsExpertOptionsEnabled;
		}
	}
}
