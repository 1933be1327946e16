/*
 * Stands in for MahApps.Metro: MetroWindow (a plain Window that can dim its content with an overlay)
 * and the dialog coordinator, which asks the user with plain WPF windows owned by the window whose
 * DataContext is the given context: messages with one to three buttons, a progress dialog, and a text input.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using MahApps.Metro.Controls.Dialogs;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]
[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls.Dialogs")]

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// In this stub a plain Window with an adorner that dims its content; MahApps.Metro's
    /// MetroWindow also draws its own title bar and hosts window commands and flyouts, none of
    /// which exist here.
    /// </summary>
    public class MetroWindow : Window
    {
        private OverlayAdorner overlay;

        /// <summary>Dims the window content and blocks input to it.</summary>
        public void ShowOverlay()
        {
            if (overlay != null || !(Content is UIElement content)) return;
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(content);
            if (layer == null) return;
            overlay = new OverlayAdorner(content);
            layer.Add(overlay);
        }

        public void HideOverlay()
        {
            if (overlay == null) return;
            AdornerLayer.GetAdornerLayer(overlay.AdornedElement)?.Remove(overlay);
            overlay = null;
        }

        private class OverlayAdorner : Adorner
        {
            private static readonly Brush Shade = new SolidColorBrush(Color.FromArgb(0x80, 0, 0, 0));

            public OverlayAdorner(UIElement element) : base(element) { }

            protected override void OnRender(DrawingContext dc) => dc.DrawRectangle(Shade, null, new Rect(RenderSize));
        }
    }
}

namespace MahApps.Metro.Controls.Dialogs
{
    public enum MessageDialogResult { Negative = 0, Affirmative = 1, FirstAuxiliary = 2 }

    public enum MessageDialogStyle { Affirmative, AffirmativeAndNegative, AffirmativeAndNegativeAndSingleAuxiliary }

    public class MetroDialogSettings
    {
        public string AffirmativeButtonText { get; set; } = "确定";
        public string NegativeButtonText { get; set; } = "取消";
        public string FirstAuxiliaryButtonText { get; set; } = "取消";
        public MessageDialogResult DefaultButtonFocus { get; set; } = MessageDialogResult.Affirmative;
    }

    public interface IDialogCoordinator
    {
        Task<MessageDialogResult> ShowMessageAsync(object context, string title, string message,
            MessageDialogStyle style = MessageDialogStyle.Affirmative, MetroDialogSettings settings = null);

        Task<ProgressDialogController> ShowProgressAsync(object context, string title, string message);

        /// <summary>Asks for a line of text; null when the user cancels.</summary>
        string ShowModalInputExternal(object context, string title, string message);
    }

    /// <summary>
    /// Each dialog here is a separate WPF window, owned by a visible window whose DataContext is
    /// the context or else by the main window; MahApps.Metro draws its dialogs inside the
    /// MetroWindow registered for the context through DialogParticipation.
    /// </summary>
    public class DialogCoordinator : IDialogCoordinator
    {
        public static readonly DialogCoordinator Instance = new DialogCoordinator();

        public Task<MessageDialogResult> ShowMessageAsync(object context, string title, string message,
            MessageDialogStyle style = MessageDialogStyle.Affirmative, MetroDialogSettings settings = null)
        {
            settings = settings ?? new MetroDialogSettings();
            return Application.Current.Dispatcher.InvokeAsync(() =>
            {
                var buttons = new[]
                {
                    Tuple.Create(MessageDialogResult.Affirmative, settings.AffirmativeButtonText),
                    Tuple.Create(MessageDialogResult.Negative, settings.NegativeButtonText),
                    Tuple.Create(MessageDialogResult.FirstAuxiliary, settings.FirstAuxiliaryButtonText),
                }.Take((int)style + 1).ToArray();
                // Closing the window without a choice counts as the last button (the cancelling one).
                MessageDialogResult result = buttons.Last().Item1;
                Window window = CreateWindow(context, title, message, out StackPanel panel, out StackPanel buttonBar);
                foreach (var b in buttons)
                {
                    var button = new Button { Content = b.Item2, IsDefault = b.Item1 == settings.DefaultButtonFocus };
                    button.Click += (s, e) => { result = b.Item1; window.Close(); };
                    buttonBar.Children.Add(button);
                }
                window.ShowDialog();
                return result;
            }).Task;
        }

        /// <summary>
        /// Unlike MahApps.Metro, whose ShowProgressAsync also takes an isCancelable flag and dialog
        /// settings, this stub shows no cancel button, so the dialog closes only through
        /// CloseAsync.
        /// </summary>
        public Task<ProgressDialogController> ShowProgressAsync(object context, string title, string message)
        {
            return Application.Current.Dispatcher.InvokeAsync(() =>
            {
                Window window = CreateWindow(context, title, message, out StackPanel panel, out StackPanel buttonBar);
                var bar = new ProgressBar { Height = 16, Minimum = 0, Maximum = 1 };
                panel.Children.Insert(1, bar);
                window.Closing += (s, e) => e.Cancel = window.IsEnabled; // only CloseAsync closes it
                // Like a modal dialog, the owner takes no input until the dialog closes.
                Window owner = window.Owner;
                if (owner != null)
                {
                    owner.IsEnabled = false;
                    window.Closed += (s, e) => owner.IsEnabled = true;
                }
                window.Show();
                return new ProgressDialogController(window, (TextBlock)panel.Children[0], bar);
            }).Task;
        }

        public string ShowModalInputExternal(object context, string title, string message)
        {
            return Application.Current.Dispatcher.Invoke(() =>
            {
                string answer = null;
                Window window = CreateWindow(context, title, message, out StackPanel panel, out StackPanel buttonBar);
                var input = new TextBox();
                panel.Children.Insert(1, input);
                var ok = new Button { Content = "确定", IsDefault = true };
                ok.Click += (s, e) => { answer = input.Text; window.Close(); };
                buttonBar.Children.Add(ok);
                buttonBar.Children.Add(new Button { Content = "取消", IsCancel = true });
                window.Loaded += (s, e) => input.Focus();
                window.ShowDialog();
                return answer;
            });
        }

        private static Window CreateWindow(object context, string title, string message, out StackPanel panel, out StackPanel buttonBar)
        {
            Window owner = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.DataContext == context && w.IsVisible)
                ?? Application.Current.MainWindow;
            buttonBar = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttonBar.Resources.Add(typeof(Button), new Style(typeof(Button))
            {
                Setters = { new Setter(FrameworkElement.MinWidthProperty, 80.0), new Setter(FrameworkElement.MarginProperty, new Thickness(8, 0, 0, 0)) }
            });
            panel = new StackPanel { Margin = new Thickness(16), MinWidth = 360, MaxWidth = 600 };
            panel.Children.Add(new TextBlock { Text = message ?? "", TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 12) });
            panel.Children.Add(buttonBar);
            return new Window
            {
                Title = title ?? "",
                Content = panel,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                Owner = owner != null && owner.IsVisible ? owner : null,
                WindowStartupLocation = owner != null && owner.IsVisible ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen,
            };
        }
    }

    /// <summary>Drives an open progress dialog; callable from any thread.</summary>
    public class ProgressDialogController
    {
        private readonly Window window;
        private readonly TextBlock messageText;
        private readonly ProgressBar bar;

        internal ProgressDialogController(Window window, TextBlock messageText, ProgressBar bar)
        {
            this.window = window;
            this.messageText = messageText;
            this.bar = bar;
        }

        public double Maximum
        {
            get { return window.Dispatcher.Invoke(() => bar.Maximum); }
            set { Run(() => bar.Maximum = value); }
        }

        public void SetIndeterminate() => Run(() => bar.IsIndeterminate = true);

        public void SetProgress(double value) => Run(() => { bar.IsIndeterminate = false; bar.Value = value; });

        public void SetMessage(string message) => Run(() => messageText.Text = message ?? "");

        public void SetTitle(string title) => Run(() => window.Title = title ?? "");

        public Task CloseAsync() => window.Dispatcher.InvokeAsync(() => { window.IsEnabled = false; window.Close(); }).Task;

        private void Run(Action action) => window.Dispatcher.BeginInvoke(action);
    }
}
