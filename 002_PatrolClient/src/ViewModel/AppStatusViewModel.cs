/*
 * Drives the status bar at the foot of the main window: one message line that shows an info, an
 * error or a progress text and otherwise the copyright line, and the company block with the
 * station's expiry notice. A timed message goes back to the copyright line (or to an empty line)
 * when its time is up, unless a newer message has replaced it. Callers may be on any thread.
 */
using Microsoft.Practices.Prism.Mvvm;
using PatrolClient.Utils;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace PatrolClient.ViewModel
{
    class AppStatusViewModel : BindableBase
    {
        private static AppStatusViewModel instance;
        /// <summary>
        /// Created on first read; log out sets it to null so the next session gets a new one.
        /// </summary>
        public static AppStatusViewModel Instance
        {
            get => instance = instance ?? new AppStatusViewModel();
            set => instance = value;
        }

        public CompanyViewModel CompanyVM { get; } = new CompanyViewModel();

        public string Copyright { get; } = IniFileUtil.ReadString(IniFileUtil.Section_CompanyInfo, LanKey.COMPANY_COPYRIGHT);

        private string _Message;
        public string Message
        {
            get => _Message;
            set => SetProperty(ref _Message, value);
        }

        private bool _IsError;
        public bool IsError
        {
            get => _IsError;
            set => SetProperty(ref _IsError, value);
        }

        private Visibility _ProgressVisibility = Visibility.Collapsed;
        public Visibility ProgressVisibility
        {
            get => _ProgressVisibility;
            set => SetProperty(ref _ProgressVisibility, value);
        }

        private bool _IsIndeterminate;
        public bool IsIndeterminate
        {
            get => _IsIndeterminate;
            set => SetProperty(ref _IsIndeterminate, value);
        }

        private int _ProgressValue;
        public int ProgressValue
        {
            get => _ProgressValue;
            set => SetProperty(ref _ProgressValue, value);
        }

        /// <summary>
        /// Raised by every message, so a timer only acts while its own message is still shown.
        /// </summary>
        private int messageId;

        private AppStatusViewModel()
        {
            ShowCopyright(true);
        }

        /// <summary>
        /// Shows the text; with seconds above 0 it goes back to the copyright line (or, when
        /// thenCopyright is false, to an empty line) after that time.
        /// </summary>
        public void ShowInfo(string info, int seconds = 0, bool thenCopyright = true)
        {
            Show(info, false, seconds, thenCopyright);
        }

        public void ShowError(string error, int seconds = 0, bool thenCopyright = true)
        {
            Show(error, true, seconds, thenCopyright);
        }

        /// <summary>
        /// Shows the text with a progress bar. Without a duration the bar runs indeterminate;
        /// with one it fills over that many milliseconds and waits at 99 until the next message.
        /// </summary>
        public void ShowProgress(string text, int milliseconds = 0)
        {
            int id = Show(text, false, 0, false);
            IsIndeterminate = milliseconds <= 0;
            ProgressValue = 0;
            ProgressVisibility = Visibility.Visible;
            if (milliseconds <= 0) return;
            Task.Run(async () =>
            {
                for (int i = 1; i < 100 && id == messageId; i++)
                {
                    await Task.Delay(milliseconds / 100);
                    if (id == messageId) ProgressValue = i;
                }
            });
        }

        /// <summary>
        /// Ends any message or progress and shows the copyright line, or an empty line when show
        /// is false.
        /// </summary>
        public void ShowCopyright(bool show)
        {
            Show(show ? Copyright : null, false, 0, false);
        }

        private int Show(string text, bool isError, int seconds, bool thenCopyright)
        {
            int id = Interlocked.Increment(ref messageId);
            ProgressVisibility = Visibility.Collapsed;
            IsError = isError;
            Message = text;
            if (seconds > 0)
            {
                Task.Delay(seconds * 1000).ContinueWith(t =>
                {
                    if (id == messageId) ShowCopyright(thenCopyright);
                });
            }
            return id;
        }
    }

    /// <summary>
    /// The company block of the status bar: the company name and the notice that the station's
    /// service is about to expire or has expired (set by AppStationsViewModel after loading).
    /// </summary>
    class CompanyViewModel : BindableBase
    {
        public string CompanyName { get; } = IniFileUtil.ReadString(IniFileUtil.Section_CompanyInfo, LanKey.COMPANY_NAME);

        private string _ExpirationTips;
        public string ExpirationTips
        {
            get => _ExpirationTips;
            set => SetProperty(ref _ExpirationTips, value);
        }

        public void NotifyExpiration(DateTime createDate, DateTime expiredDate, string paymentTelephone)
        {
            int days = (int)Math.Ceiling((expiredDate - DateTime.Now).TotalDays);
            string tips = days > 0
                ? $"站点服务期限 {createDate:yyyy-MM-dd} 至 {expiredDate:yyyy-MM-dd},还剩 {days} 天到期,请及时续费"
                : $"站点服务已于 {expiredDate:yyyy-MM-dd} 到期,请及时续费";
            if (!string.IsNullOrEmpty(paymentTelephone))
            {
                tips += $",续费电话:{paymentTelephone}";
            }
            ExpirationTips = tips;
        }
    }
}
