/*
 * Holds a URL and whether it is valid. Setting a new Url runs CheckUrl, which validates it with
 * UriHelper.IsUrlValid and writes back the possibly rewritten URL.
 */
using ManagedInterfaces;
using BelsaTra.Utils;

namespace ZenroRa.Shared.DownloadLinks
{
    public class UrlChecker : BindableObject
    {
        private bool isUrlCorrect;

        private string url = string.Empty;
        public string Url
        {
            get => url;
            set
            {
                // SetAndNotify gates the check, so the write-back in CheckUrl re-checks only if
                // the URL was rewritten.
                if (this.SetAndNotify(ref this.url, value))
                {
                    CheckUrl();
                }
            }
        }

        public bool IsUrlCorrect { get => isUrlCorrect; set => SetAndNotify(ref isUrlCorrect, value); }

        public UrlChecker() { }
        public UrlChecker(string urlToCheck)
        {
            this.Url = urlToCheck;
            CheckUrl();
        }

        public void CheckUrl()
        {
            var url = this.Url;
            IsUrlCorrect = UriHelper.IsUrlValid(ref url, true);
            Url = url;
        }
    }
}
