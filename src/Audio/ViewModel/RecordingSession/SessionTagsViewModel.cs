/*
 * Binds album and year text to the data model's current session tags. Edits write through to the
 * tags object and push it to the model only while the view model is enabled. Enable toggles that
 * state and reports to the model whether session tags are active. Reset clears both text fields
 * and the tags.
 */
using ManagedInterfaces;
using System;
using System.Windows.Input;

namespace ZenroRa.Audio.ViewModel.RecordingSession
{
    public class SessionTagsViewModel : BindableObject
    {
        private Capture.ICaptureAudioDataModel audioDataModel;
        private Capture.SessionTags sessionTags;

        private bool isEnabled;
        public bool IsEnabled 
        { 
            get => isEnabled;
            set => SetAndNotify(ref isEnabled, value);
        }

        private string album = string.Empty;
        public string Album 
        { 
            get => album; 
            set
            {
                if (SetAndNotify(ref album, value))
                {
                    FillTags();
                }
            }
        }

        private string year = string.Empty;
        public string Year
        {
            get => year;
            set
            {
                if (SetAndNotify(ref year, value))
                {
                    FillTags();
                }
            }
        }

        public ICommand ResetTagsCommand { get; private set; }

        public SessionTagsViewModel(Capture.ICaptureAudioDataModel audioDataModel)
        {
            this.audioDataModel = audioDataModel;
            // The model's tags object is kept and mutated in place, then handed back through
            // SetCurrentSessionTags.
            sessionTags = audioDataModel.CurrentSessionTags;

            ResetTagsCommand = new RelayCommand(Reset, null);

            Init();
        }

        private void Init()
        {
            // Init runs while IsEnabled is still false, so these setters reach FillTags but it
            // does nothing, and the model is not updated at construction.
            Album = sessionTags.Album;
            // A year of zero or less is shown as empty text.
            Year = sessionTags.Year > 0 ? (sessionTags.Year).ToString() : string.Empty;
        }

        public void Enable(bool enable)
        {
            if (IsEnabled != enable)
            {
                IsEnabled = enable;
                if(IsEnabled)
                {
                    // Enabling pushes the current text at once, because edits made while disabled
                    // were not written.
                    FillTags();
                }
                audioDataModel.SetIsSessionTagsActive(enable);
            }
        }

        private void FillTags()
        {
            if (IsEnabled)
            {
                sessionTags.Album = Album;

                // Empty or unparsable year text leaves the previously stored year unchanged; for
                // example "abc" keeps it.
                if (Int32.TryParse(Year, out int year))
                {
                    sessionTags.Year = year;
                }

                // Every write while enabled turns auto-increment of track numbers on.
                sessionTags.AutoIncrementTrackNumber = true;
                audioDataModel.SetCurrentSessionTags(sessionTags);
            }
        }
        private void Reset()
        {
            // Clearing the fields may trigger FillTags when enabled. sessionTags.Reset then clears
            // the tags and the model receives the reset tags in every case.
            Album = string.Empty;
            Year = string.Empty;
            sessionTags.Reset();
            audioDataModel.SetCurrentSessionTags(sessionTags);
        }
    }
}
