/*
 * Button backed by its own XAML that adds a string dependency property, ProgressText, which
 * defaults to a Chinese loading message.
 */
using System.Windows;
using System.Windows.Controls;

namespace PatrolClient.View
{
    /// <summary>
    /// ProgressButton.xaml 的交互逻辑
    /// </summary>
    public partial class ProgressButton : Button
    {
        public string ProgressText
        {
            get { return (string)GetValue(ProgressTextProperty); }
            set { SetValue(ProgressTextProperty, value); }
        }

        /// <summary>
        /// Registering it with ProgressButton as owner lets it be set and bound from XAML like any
        /// dependency property.
        /// </summary>
        public static readonly DependencyProperty ProgressTextProperty =
            DependencyProperty.Register("ProgressText", typeof(string), typeof(ProgressButton), new PropertyMetadata("载入中..."));

        public ProgressButton()
        {
            InitializeComponent();
        }
    }
}
