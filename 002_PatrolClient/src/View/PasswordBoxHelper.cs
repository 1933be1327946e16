/*
 * PasswordBox.Password is not a dependency property, so it cannot be bound. The attached
 * Password property of this helper can: a change from the view model is written into the box, and
 * every change typed into a bound box is written back to the property (and so to its binding).
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace PatrolClient.View
{
    public static class PasswordBoxHelper
    {
        public static readonly DependencyProperty PasswordProperty = DependencyProperty.RegisterAttached(
            "Password", typeof(string), typeof(PasswordBoxHelper),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPasswordPropertyChanged));

        static PasswordBoxHelper()
        {
            EventManager.RegisterClassHandler(typeof(PasswordBox), PasswordBox.PasswordChangedEvent, new RoutedEventHandler(OnPasswordChanged));
        }

        public static string GetPassword(DependencyObject obj) => (string)obj.GetValue(PasswordProperty);

        public static void SetPassword(DependencyObject obj, string value) => obj.SetValue(PasswordProperty, value);

        private static void OnPasswordPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            string value = (string)e.NewValue ?? "";
            if (d is PasswordBox box && box.Password != value)
            {
                box.Password = value;
            }
        }

        private static void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            var box = (PasswordBox)sender;
            if (BindingOperations.IsDataBound(box, PasswordProperty) && GetPassword(box) != box.Password)
            {
                SetPassword(box, box.Password);
            }
        }
    }
}
