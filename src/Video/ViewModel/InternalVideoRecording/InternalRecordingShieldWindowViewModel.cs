/*
 * Wraps an optional shield window behind bindable panel flags. SetShieldWindow attaches the
 * window; the show, activate, fullscreen, events and resize calls forward to it and do nothing
 * while none is attached. CloseWindow closes and detaches the window, then restores the flags to
 * their starting values. The forwarding calls never touch the flags; only bindings and that reset
 * change them.
 */
using ManagedInterfaces;
using System;

namespace ZenroRa.Video.ViewModel.InternalVideoRecording
{
    public class InternalRecordingShieldWindowViewModel : BindableObject
    {
        private Boolean isShieldWindowActive;
        /// <summary>
        /// The events-block panel starts active, and ResetSettings restores that.
        /// </summary>
        private Boolean isEventsBlockPanelActive = true;
        private Boolean isEventsCatchPanelActive;
        private Boolean isControlPanelActive;
        private Boolean isFullscreenActivated;

        public IInternalRecordingShieldWindow ShieldWindow { get; private set; }

        public Boolean IsShieldWindowActive
        {
            get { return this.isShieldWindowActive; }
            set { this.SetAndNotify(ref this.isShieldWindowActive, value); }
        }

        public Boolean IsEventsBlockPanelActive
        {
            get { return this.isEventsBlockPanelActive; }
            set { this.SetAndNotify(ref this.isEventsBlockPanelActive, value); }
        }

        public Boolean IsEventsCatchPanelActive
        {
            get { return this.isEventsCatchPanelActive; }
            set { this.SetAndNotify(ref this.isEventsCatchPanelActive, value); }
        }

        public Boolean IsControlPanelActive
        {
            get { return this.isControlPanelActive; }
            set { this.SetAndNotify(ref this.isControlPanelActive, value); }
        }

        public Boolean IsFullscreenActivated
        {
            get { return this.isFullscreenActivated; }
            set { this.SetAndNotify(ref this.isFullscreenActivated, value); }
        }

        public InternalRecordingShieldWindowViewModel()
        {
        }

        /// <summary>
        /// Replaces any attached window without closing it.
        /// </summary>
        public void SetShieldWindow(IInternalRecordingShieldWindow shieldWindow)
        {
            this.ShieldWindow = shieldWindow;
        }

        /// <summary>
        /// True from SetShieldWindow until CloseWindow drops the reference.
        /// </summary>
        public Boolean IsCreated()
        {
            return this.ShieldWindow != null;
        }

        public void ShowWindow()
        {
            this.ShieldWindow?.ShowWindow();
        }

        public void CloseWindow()
        {
            this.ShieldWindow?.CloseWindow();
            // Clearing the reference makes IsCreated false and turns the forwarding calls into
            // no-ops until a new window is attached.
            this.ShieldWindow = null;
            this.ResetSettings();
        }

        public void ActivateShield()
        {
            this.ShieldWindow?.ActivateShield();
        }

        public void DeactivateShield()
        {
            this.ShieldWindow?.DeactivateShield();
        }

        public void ActivateFullscreen(Boolean activate)
        {
            this.ShieldWindow?.ActivateFullscreen(activate);
        }

        public void ActivateEventsDetection(Boolean activate)
        {
            this.ShieldWindow?.ActivateEventsDetection(activate);
        }

        public void ChangeLocationAndSize()
        {
            this.ShieldWindow?.ChangeLocationAndSize();
        }

        private void ResetSettings()
        {
            this.IsShieldWindowActive = false;
            this.IsEventsBlockPanelActive = true;
            this.IsEventsCatchPanelActive = false;
            this.IsControlPanelActive = false;
            this.IsFullscreenActivated = false;
        }
    }
}
