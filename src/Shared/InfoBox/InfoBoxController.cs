/*
 * Base bindable model for info box dialogs, which derived controllers extend. The constructor
 * copies InfoBoxInputSettings: video types take name, key and method from the session info, and
 * the Plugin type builds them from its plugins. RefreshInfoBox recomputes header, description and
 * warning sections header in that order. The base NeedToShowInfoBox returns false, so
 * InfoBoxLauncher.LaunchInfoBox never opens the dialog for a controller that does not override it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ManagedInterfaces;
using BelsaTra.Utils;
using Capture;

namespace ZenroRa.Shared.InfoBox
{
    public class InfoBoxController : BindableObject, IInfoBoxController
    {
        private bool isAudio;
        private bool isInfoBoxVisible;
        private bool isOptionsSectionPossible;
        private bool doNotShowAgain;
        private InfoBoxType infoBoxType;
        private InfoBoxMode infoBoxMode;
        private CaptureSessionInfo sessionInfo;
        private CaptureSessionMethod sourceType;
        /// <summary>
        /// Set only for the two video types; it stays null for Plugin.
        /// </summary>
        protected IInfoBoxSettings InfoBoxSettingsExtractor { get; private set; }
        private List<WarningSection> actualWarningSections = new List<WarningSection>();
        private string agreementText = string.Empty;
        private string infoBoxHeader = string.Empty;
        private string infoBoxDescription = string.Empty;
        private string infoBoxWarningSectionsHeader = string.Empty;
        public string SourceName { get; private set; } = string.Empty;
        public string SiteSourceKey { get; private set; } = string.Empty;
        public bool DirectLinkDownload { get; private set; }
        public Window LinkedWindow { get; set; }

        public bool IsAudio { get => this.isAudio; set => this.SetAndNotify(ref this.isAudio, value); }
        public bool IsInfoBoxVisible { get => isInfoBoxVisible; set => SetAndNotify(ref isInfoBoxVisible, value); }
        public bool IsOptionsSectionPossible { get => isOptionsSectionPossible; set => SetAndNotify(ref isOptionsSectionPossible, value); }
        public bool DoNotShowAgain { get => doNotShowAgain; set => SetAndNotify(ref doNotShowAgain, value); }
        public List<WarningSection> ActualWarningSections { get => actualWarningSections; set => SetAndNotify(ref actualWarningSections, value); }
        /// <summary>
        /// A plain property with no change notification, unlike the bound ones around it.
        /// </summary>
        public string ActiveCriticalSettings { get; set; } = string.Empty;
        public InfoBoxType Type { get => infoBoxType; set => SetAndNotify(ref infoBoxType, value); }
        public InfoBoxMode Mode { get => infoBoxMode; set => SetAndNotify(ref infoBoxMode, value); }
        public CaptureSessionInfo SessionInfo { get => sessionInfo; set => SetAndNotify(ref sessionInfo, value); }
        public CaptureSessionMethod SourceType { get => sourceType; set => SetAndNotify(ref sourceType, value); }
        public string AgreementText { get => agreementText; protected set => SetAndNotify(ref agreementText, value); }
        public string InfoBoxHeader { get => infoBoxHeader; protected set => SetAndNotify(ref infoBoxHeader, value); }
        public string InfoBoxDescription { get => infoBoxDescription; protected set => SetAndNotify(ref infoBoxDescription, value); }
        public string InfoBoxWarningSectionsHeader { get => infoBoxWarningSectionsHeader; protected set => SetAndNotify(ref infoBoxWarningSectionsHeader, value); }

        public InfoBoxController(InfoBoxInputSettings settings)
        {
            InitInfoBoxController(settings);
        }

        private void InitInfoBoxController(InfoBoxInputSettings settings)
        {
            Type = settings.InfoBoxType;
            Mode = settings.InfoBoxMode;
            DirectLinkDownload = settings.SupportDirectLinkDownload;
            // Video types need a non-null SessionInfo, since it is dereferenced right away.
            if (Type == InfoBoxType.VideoSource || Type == InfoBoxType.VideoSite)
            {
                SessionInfo = settings.SessionInfo;
                InfoBoxSettingsExtractor = settings.InfoBoxSettings;
                SourceName = SessionInfo.GroupName;
                SiteSourceKey = SessionInfo.SiteSourceKey;
                SourceType = SessionInfo.Method;
            }
            else if (Type == InfoBoxType.Plugin)
            {
                // With several plugins the name is joined, e.g. "A, B", and SiteSourceKey stays
                // empty. One plugin supplies both values, and none leaves both empty.
                if (settings.Plugins.Count > 1)
                {
                    List<string> siteHintNames = settings.Plugins.Select(p => p.PluginName).ToList();
                    SourceName = string.Join(", ", siteHintNames);
                }
                else
                {
                    IPluginManaged plugin = settings.Plugins.FirstOrDefault();
                    if (plugin != null)
                    {
                        SourceName = plugin.PluginName;
                        SiteSourceKey = plugin.AssociatedSourceKey;
                    }
                }
                // Because plugins get unknown, no warning sections header is produced for them.
                SourceType = CaptureSessionMethod.unknown;
            }
        }

        public virtual void SetInfoBoxHeader() { }
        public virtual void SetInfoBoxDescription() { }
        /// <summary>
        /// SettingsChanged mode takes priority over the source type. Other methods, and all
        /// non-video types, give an empty header.
        /// </summary>
        public virtual void SetInfoBoxWarningSectionsHeader()
        {
            string infoBoxWarningSectionsHeader = string.Empty;
            if (Type == InfoBoxType.VideoSource || Type == InfoBoxType.VideoSite)
            {
                if (Mode == InfoBoxMode.SettingsChanged)
                {
                    infoBoxWarningSectionsHeader = string.Format(GUIUtils.GetStringResource("Capture_InfoBox_SettingsChanged_Description_Format"), this.SourceName);
                }
                else if (SourceType == CaptureSessionMethod.desktopvideo || SourceType == CaptureSessionMethod.anyscreen)
                {
                    infoBoxWarningSectionsHeader = string.Format(GUIUtils.GetStringResource("Capture_InfoBox_SelectRecordingOptions_Description_Format"), this.SourceName);
                }
                else if (SourceType == CaptureSessionMethod.copypastelink || SourceType == CaptureSessionMethod.url)
                {
                    infoBoxWarningSectionsHeader = string.Format(GUIUtils.GetStringResource("Capture_InfoBox_LoadFromSource_Description_Format"), this.SourceName);
                }
            }
            // Assigned once at the end, so listeners see a single change.
            InfoBoxWarningSectionsHeader = infoBoxWarningSectionsHeader;
        }
        public virtual void LoadInfoBox() { }
        public virtual void RefreshInfoBox()
        {
            SetInfoBoxHeader();
            SetInfoBoxDescription();
            SetInfoBoxWarningSectionsHeader();
        }
        /// <summary>
        /// Passes the current Mode and SourceType, so derived classes only need to override the
        /// two-argument overload.
        /// </summary>
        public virtual bool NeedToShowInfoBox()
        {
            return NeedToShowInfoBox(Mode, SourceType);
        }
        public virtual bool NeedToShowInfoBox(InfoBoxMode infoBoxMode, CaptureSessionMethod sessionType)
        {
            return false;
        }
        public virtual void ApplySelectedSettings() { }
        public virtual bool IsInfoBoxFilled() { return false; }
        public void SetLinkedWindow(Window window)
        {
            this.LinkedWindow = window;
        }
        public void SetAgreementText(string text)
        {
            // Empty text gives the footer without agreement; otherwise the text is formatted into
            // the standard footer.
            AgreementText = string.IsNullOrEmpty(text) ? GUIUtils.GetStringResource("Capture_InfoBox_TEXT_FOOTER_WithoutAgreementText") : string.Format(GUIUtils.GetStringResource("Capture_InfoBox_TEXT_FOOTER"), text);
        }
    }
}
