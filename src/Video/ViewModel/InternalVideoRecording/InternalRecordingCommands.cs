/*
 * Exposes the actions of InternalRecordingViewModel, and two of its PreviewPanel, as ICommand
 * properties for data binding. The constructor builds every command once through InitCommands,
 * each as a RelayCommand around a method of the view model. Executing a command calls straight
 * into that method. The only state kept is the view model reference, and nothing rebuilds the
 * commands later.
 */
using ManagedInterfaces;
using System;
using System.Windows.Input;

namespace ZenroRa.Video.ViewModel.InternalVideoRecording
{
    public class InternalRecordingCommands
    {
        /// <summary>
        /// The view model all commands delegate to. It is set before InitCommands runs, because
        /// every command reads it.
        /// </summary>
        private InternalRecordingViewModel internalRecording;
        /// <summary>
        /// The setters are private and are assigned only in InitCommands, so bindings see a fixed
        /// set of command objects.
        /// </summary>
        public ICommand CancelPreviewCommand { get; private set; }
        public ICommand RecordNowCommand { get; private set; }
        public ICommand ShowQueueCommand { get; private set; }
        public ICommand AddToQueueCommand { get; private set; }
        public ICommand VideoPlaybackDetectedCommand { get; private set; }
        public ICommand DownloadWithDefaultFormatCommand { get; private set; }
        public ICommand ShowCommand { get; private set; }
        public ICommand HideCommand { get; private set; }
        public ICommand SkipVideoItemCommand { get; private set; }
        public ICommand StopRecordingCommand { get; private set; }
        public ICommand CancelRecordingCommand { get; private set; }
        public ICommand FullScreenCommand { get; private set; }
        public ICommand EnterMinimizedWindowStateCommand { get; private set; }
        public ICommand EnterNormalWindowStateCommand { get; private set; }
        public ICommand EnterMaximizedWindowStateCommand { get; private set; }
        public ICommand CloseWindowCommand { get; private set; }
        public ICommand NavigateToLinkDebugCommand { get; private set; }

        public InternalRecordingCommands(InternalRecordingViewModel internalRecording)
        {
            this.internalRecording = internalRecording;
            // InitCommands reads internalRecording and its PreviewPanel at once, so both must be
            // non-null when this object is built.
            InitCommands();
        }

        private void InitCommands()
        {
            CancelPreviewCommand =
             new RelayCommand(internalRecording.CancelPreview);

            RecordNowCommand =
              new RelayCommand(internalRecording.RecordNow);

            ShowQueueCommand =
              new RelayCommand(internalRecording.ShowQueue);

            // The async lambda lets the command return to the caller at the first await, without
            // waiting for AddToQueue to finish.
            AddToQueueCommand =
              new RelayCommand(async () => await internalRecording.AddToQueue());

            // A method group on PreviewPanel binds to the PreviewPanel instance present now. If
            // the view model later replaces that panel, this command and
            // DownloadWithDefaultFormatCommand still call the old one.
            VideoPlaybackDetectedCommand =
              new RelayCommand(internalRecording.PreviewPanel.VideoPlaybackDetected);

            DownloadWithDefaultFormatCommand =
              new RelayCommand(internalRecording.PreviewPanel.DownloadWithDefaultFormat);

            ShowCommand =
              new RelayCommand(internalRecording.ViewVideoPanel);

            HideCommand =
              new RelayCommand(internalRecording.HideVideoPanel);

            SkipVideoItemCommand =
              new RelayCommand(internalRecording.SkipVideoItem);

            CancelRecordingCommand =
              new RelayCommand(internalRecording.CancelRecording);

            StopRecordingCommand =
              new RelayCommand(internalRecording.StopRecording);

            FullScreenCommand =
              new RelayCommand(internalRecording.FullScreen);

            EnterMinimizedWindowStateCommand =
                new RelayCommand(internalRecording.EnterMinimizedWindowState);

            EnterNormalWindowStateCommand =
                   new RelayCommand(internalRecording.EnterNormalWindowState);

            EnterMaximizedWindowStateCommand =
                new RelayCommand(internalRecording.EnterMaximizedWindowState);

            CloseWindowCommand =
                new RelayCommand(internalRecording.CloseWindow);

            // This is the only command with a parameter: RelayCommand<string> passes the binding's
            // command parameter to NavigateToLink as the link.
            NavigateToLinkDebugCommand =
                new RelayCommand<string>(internalRecording.NavigateToLink);
        }
    }
}
