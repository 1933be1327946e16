/*
 * Prism trigger action that answers an interaction request by wrapping the WindowContent element
 * in a borderless window owned by the main window and showing it. Invoke receives the raised
 * request and asks GetWindow for the window. It then hooks a Closed handler that detaches the
 * content and runs the request's callback, and can position the window over the associated element
 * once the window has sized itself. GetWindow turns on IsModal and CenterOverAssociatedObject
 * before Invoke reads them, so with the default GetWindow every popup is modal and centred
 * whatever the XAML sets.
 */
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using PatrolClient.Utils;
using PatrolClient.ViewModel;
using System;
using System.Windows;
using System.Windows.Interactivity;

namespace PatrolClient.View
{
    public class PopupWindowAction : TriggerAction<FrameworkElement>
    {
        public static readonly DependencyProperty WindowContentProperty
            = DependencyProperty.Register("WindowContent", typeof(FrameworkElement), typeof(PopupWindowAction), new PropertyMetadata(null));
        public static readonly DependencyProperty IsModalProperty
            = DependencyProperty.Register("IsModal", typeof(bool), typeof(PopupWindowAction), new PropertyMetadata(false));
        public static readonly DependencyProperty CenterOverAssociatedObjectProperty
            = DependencyProperty.Register("CenterOverAssociatedObject", typeof(bool), typeof(PopupWindowAction), new PropertyMetadata(false));


        public FrameworkElement WindowContent
        {
            get { return (FrameworkElement)this.GetValue(WindowContentProperty); }
            set { this.SetValue(WindowContentProperty, value); }
        }
        public bool IsModal
        {
            get { return (bool)this.GetValue(IsModalProperty); }
            set { this.SetValue(IsModalProperty, value); }
        }
        public bool CenterOverAssociatedObject
        {
            get { return (bool)this.GetValue(CenterOverAssociatedObjectProperty); }
            set { this.SetValue(CenterOverAssociatedObjectProperty, value); }
        }


        protected override void Invoke(object parameter)
        {
            InteractionRequestedEventArgs args = parameter as InteractionRequestedEventArgs;
            if (args == null)
            {
                return;
            }
            // An element can have only one parent, so content still held by an open popup means
            // one is already showing and the request is dropped.
            if (this.WindowContent != null && this.WindowContent.Parent != null)
            {
                return;
            }

            Window wrapperWindow = this.GetWindow(args.Context);
            wrapperWindow.SizeToContent = SizeToContent.WidthAndHeight;
            Action callback = args.Callback;
            // Declared first so the lambda can refer to itself and unsubscribe, leaving no handler
            // on the window after it closes.
            EventHandler handler = null;
            handler = (object o, EventArgs e) =>
            {
                wrapperWindow.Closed -= handler;
                // Clearing Content frees WindowContent from this window, so the parent check above
                // lets the next request reuse it.
                wrapperWindow.Content = null;
                if (callback != null)
                {
                    callback();
                }
            };
            wrapperWindow.Closed += handler;

            if (this.CenterOverAssociatedObject && this.AssociatedObject != null)
            {
                SizeChangedEventHandler sizeHandler = null;
                // Runs once, on the first size change after SizeToContent has measured the window.
                // The popup is centred horizontally and sits a fifth of the spare height down. For
                // an 800-high element and a 300-high window, Top is the element's screen Y plus
                // 100; for widths 1000 and 400, Left is X plus 300.
                sizeHandler = (object o, SizeChangedEventArgs e) =>
                {
                    wrapperWindow.SizeChanged -= sizeHandler;
                    FrameworkElement associatedElement = this.AssociatedObject;
                    Point locationFromScreen = associatedElement.PointToScreen(new Point(0, 0));
                    wrapperWindow.Top = locationFromScreen.Y + (associatedElement.ActualHeight - wrapperWindow.ActualHeight) / 5;
                    wrapperWindow.Left = locationFromScreen.X + (associatedElement.ActualWidth - wrapperWindow.ActualWidth) / 2;
                };
                wrapperWindow.SizeChanged += sizeHandler;
            }

            if (this.IsModal)
            {
                // ShowDialog blocks until the window closes, so the Closed handler and the
                // callback have run before Invoke returns.
                wrapperWindow.ShowDialog();
            }
            else
            {
                wrapperWindow.Show();
            }
        }

        protected virtual Window GetWindow(INotification notification)
        {
            Window wrapperWindow = null;
            // These overwrite the action's own dependency properties, so the values stay set for
            // later invocations as well.
            this.CenterOverAssociatedObject = true;
            this.IsModal = true;
            if (this.WindowContent != null)
            {
                wrapperWindow = new Window
                {
                    WindowStyle = WindowStyle.None,
                    Owner = MainWindow.Instance,
                    ShowInTaskbar = false,
                    DataContext = notification,
                    Title = notification.Title
                };
                // A popup view model receives delegates that hide and reshow this window without
                // closing it, so hiding does not trigger the callback.
                AbstractPopupViewModel vm=notification as AbstractPopupViewModel;
                if (vm!=null)
                {
                    vm.Hide = () => {
                        wrapperWindow.Hide();
                    };
                    vm.Show = () => {
                        wrapperWindow.Show();
                    };
                }

                // A failure while loading the style dictionary or preparing the content is only
                // logged, and the window is still returned. If the dictionary load throws,
                // PrepareContentForWindow is skipped and the window has no content.
                try
                {
                    //在content中设置样式会有很多麻烦，这里统一设置外边框样式
                    ResourceDictionary dic = Application.LoadComponent(new Uri(@"/Resource/Styles/WindowStyle.xaml", UriKind.RelativeOrAbsolute)) as ResourceDictionary;
                    if (dic != null)
                    {
                        // Removes any dictionaries already merged so only the shared window style
                        // applies.
                        if (wrapperWindow.Resources.MergedDictionaries.Count > 0)
                        {
                            wrapperWindow.Resources.MergedDictionaries.Clear();
                        }
                        wrapperWindow.Resources.MergedDictionaries.Add(dic);
                    }
                    this.PrepareContentForWindow(notification, wrapperWindow);
                }catch(Exception ex)
                {
                    DBug.w(ex);
                }
            }
            else
            {
                throw new Exception("窗口内容为空");
            }
            return wrapperWindow;
        }

        /// <summary>
        /// 初始化弹出窗口的属性。
        /// </summary>
        protected virtual void PrepareContentForWindow(INotification notification, Window wrapperWindow)
        {
            if (this.WindowContent == null)
            {
                return;
            }
            wrapperWindow.Content = this.WindowContent;
            // Both the content element and its DataContext may implement IInteractionRequestAware.
            // Each one that does receives the notification and a FinishInteraction that closes the
            // window, so either the view or the view model can end the popup.
            IInteractionRequestAware interactionRequestAware = this.WindowContent as IInteractionRequestAware;
            if (interactionRequestAware != null)
            {
                interactionRequestAware.Notification = notification;
                interactionRequestAware.FinishInteraction = new Action(() => {
                    wrapperWindow.Close();
                });
            }
            interactionRequestAware = this.WindowContent.DataContext as IInteractionRequestAware;
            if (interactionRequestAware != null)
            {
                interactionRequestAware.Notification = notification;
                interactionRequestAware.FinishInteraction = new Action(() => {
                    wrapperWindow.Close();
                });
            }
        }
    }
}
