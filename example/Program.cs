// The host's part: fills the stand-in capture engine with two sites, a plugin and a browser, then runs
// a few jobs of the library and prints what they compute.
using System;
using System.Collections.Generic;
using System.Linq;
using Capture;
using ManagedInterfaces;
using ZenroRa.Audio.ViewModel.RecordingSession;
using ZenroRa.Plugins;
using ZenroRa.Shared.Browsers;
using ZenroRa.Shared.DownloadLinks;
using ZenroRa.Shared.InfoBox;
using ZenroRa.Video.ViewModel.LinkDownloading;

// The engine keeps references to these two data models, so sites and link descriptions added to
// audio and video later are still seen through engine, and its InfoBoxSettings reads them when it
// is asked.
var audio = new CaptureAudioDataModel();
var video = new CaptureVideoDataModel();
var engine = new CaptureDataModel(audio, video);
// Only the audio model holds this site, so audio info box lookups by the key tunes.example find
// it. Its offer leaves the high-speed option off.
var tunes = new SiteSessionInfo { GroupName = "Tunes", SiteName = "Tunes", SiteSourceKey = "tunes.example", Method = CaptureSessionMethod.StreamCapture };
tunes.InfoBoxOffer = new AudioInfoBoxSettings { ShowBackgroundRecordingOption = true, ShowDragAndDropOption = true, ShowNormalSpeedOption = true, ShowTaggingByOriginalStreamingServiceOption = true };
audio.Sites.Add(tunes);
engine.DomainRecognizer.RegisterDomain("tunes.example", "tunes.example");
var browser = new SiteHintBrowser { Id = "chrome", Name = "Chrome", IsInstalled = true };
video.Sites.Add(new SiteSessionInfo { GroupName = "Clips", SiteName = "Clips", SiteSourceKey = "clips.example", Browsers = new List<SiteHintBrowser> { browser } });
// Only clips.example is marked for direct download. The tunes key is registered without that flag.
engine.DomainRecognizer.RegisterDomain("clips.example", "clips.example", directDownload: true);
var plugins = new PluginsOperations();
// The plugin is tied to a site by its source key, which has to match a key registered with the
// DomainRecognizer.
plugins.Plugins.Add(new PluginManaged { PluginName = "Clips plugin", AssociatedSourceKey = "clips.example" });

const string clip = "https://clips.example/v/42";
// The clip is listed twice, and unknown.example is registered nowhere, so the recognizer gives an
// empty key for that host.
string pasted = $"https://www.tunes.example/song/7\r\n{clip}\r\nhttps://unknown.example/x\r\n{clip}";
Console.WriteLine("Links in pasted text:");
foreach (string link in LinksResolver.GetUniqueLinks(pasted))
{
    Console.WriteLine($"  {link} -> {LinksResolver.GetLinkType(link, engine)}");
}
Console.WriteLine("Plugins for it: " + string.Join(", ", PluginsOperationsHelper.GetPluginsFromInfo(pasted, plugins, engine).Select(p => p.PluginName)));
// Of the sites in the video model, only the clips site lists a browser.
Console.WriteLine("Browsers of all video sites: " + string.Join(", ", CompatibleBrowsersHelper.GetUniqueBrowsersFromAllVideoSiteHints(video).Select(b => b.Name)));

var manager = new AudioSiteHintsSettingsManager(audio);
// The saved settings are keyed by the source name Tunes, the site's SiteName, rather than by its
// domain key.
manager.SaveSettings(new AudioSiteHintSettings { SourceName = "Tunes", RecordingMode = RecordingModeType.DragAndDrop });
var box = InfoBoxLauncher.CreateAudioInfoBox(new InfoBoxInputSettings(InfoBoxType.VideoSource, InfoBoxMode.Capture)
{
    SessionInfo = LinksResolver.GetSiteHintByLink(true, "https://tunes.example/song/7", engine), InfoBoxSettings = engine.InfoBoxSettings, AudioSettingsManager = manager,
});
Console.WriteLine($"\nAudio info box shown: {box.NeedToShowInfoBox(InfoBoxMode.Capture, CaptureSessionMethod.StreamCapture)}");
Console.WriteLine($"  header: {box.InfoBoxHeader}\n  critical settings: {box.ActiveCriticalSettings}");
var options = box.AudioInfoBoxOptions;
Console.WriteLine($"  offered: background {options.IsBackgroundRecordingOptionEnabled}, drag and drop {options.IsDragAndDropOptionEnabled}, "
    + $"normal speed {options.IsNormalSpeedOptionEnabled}, high speed {options.IsHighSpeedOptionEnabled}, service tags {options.IsTaggingByOriginalStreamingServiceEnabled}");
// The user's choice is changed from drag and drop to background recording before the settings are
// applied, and the print that follows reads audio.Config to show the result.
options.IsDragAndDropOptionSelected = false;
options.IsBackgroundRecordingOptionSelected = true;
box.DoNotShowAgain = true;
box.ApplySelectedSettings();
Console.WriteLine("  stored settings: " + audio.Config.SoundRecordingWithTaggingSettings);

// Lookups use the exact URL string as the key, so this key must equal the clip URL passed to the
// view model below.
video.LinkDescriptions[clip] = new LinkDescription
{
    Url = clip,
    AlternativeQualityFormats =
    {
        new TormeraComponents.AlternativeQualityFormat { VideoWidth = 1280, VideoHeight = 720, IsHd = true, FileExtension = "mp4" },
        new TormeraComponents.AlternativeQualityFormat { VideoWidth = 1920, VideoHeight = 1080, IsHd = true, FileExtension = "mp4", IsDefault = true },
    },
};
var quality = new DownloadVideoQualitySelectionViewModel(video, new EncodingProfiles.ConversionSettings { AudioProfile = { FileExtension = "mp3" } }, clip, new CapturedItem());
var rows = quality.GetQualityItemList(quality.GetQualityFormats());
Console.WriteLine($"\nQuality rows for {clip}:");
rows.ForEach(r => Console.WriteLine($"  [{r.Grouping}] {r.InputSize} {r.InputFormat}{(r.IsSelected ? " (default)" : string.Empty)}"));
// The stub data model only records each download request. Single() then throws unless exactly one
// download was recorded.
quality.DownloadItem(rows.First(r => r.IsSelected));
var download = video.Downloads.Single();
// QualityFormats can be null, so the count falls back to 0.
Console.WriteLine($"Download asked for: {download.Url}, {download.QualityFormats?.Count ?? 0} primary formats, as audio: {download.AsAudio}");
