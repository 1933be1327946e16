/*
 * A TextBox whose two dependency properties attach static input filters when they change.
 * IgnoreSpace blocks the space key. InputType picks either a digit filter or a hexadecimal card
 * filter with upper-casing. Handlers are only ever added, in the property-changed callbacks; no
 * code here removes them, so setting a property back leaves its filter in place.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text.RegularExpressions;

namespace PatrolClient.View
{
    /// <summary>
    /// FilterInputTextBox.xaml 的交互逻辑
    /// </summary>
    public partial class FilterInputTextBox : TextBox
    {
        #region 用户不能输入空格

        public bool IgnoreSpace
        {
            get { return (bool)GetValue(IgnoreSpaceProperty); }
            set { SetValue(IgnoreSpaceProperty, value); }
        }

        public static readonly DependencyProperty IgnoreSpaceProperty =
            DependencyProperty.Register("IgnoreSpace", typeof(bool), typeof(FilterInputTextBox), new PropertyMetadata(false, OnIgnoreSpaceChanged));

        public static void OnIgnoreSpaceChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            FilterInputTextBox box = sender as FilterInputTextBox;
            // Only a change to true subscribes the handler.
            if (box.IgnoreSpace)
                box.PreviewKeyDown += NoSpaceTextBox_PreviewKeyDown;
        }

        static void NoSpaceTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Handling the key in the preview stage stops the space before it reaches the text.
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }
        #endregion

        #region 限制输入内容类型

        public string  InputType
        {
            get { return (string)GetValue(InputTypeProperty); }
            set { SetValue(InputTypeProperty, value); }
        }

        public static readonly DependencyProperty InputTypeProperty =
            DependencyProperty.Register("InputType", typeof(string), typeof(FilterInputTextBox), new PropertyMetadata(string.Empty, OnInputTypeChanged));

        public static void OnInputTypeChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            FilterInputTextBox box = sender as FilterInputTextBox;
            // Values other than "Number" and "Card", which are case-sensitive, leave the box
            // unfiltered.
            if (!string.IsNullOrEmpty(box.InputType))
            {
                switch (box.InputType)
                {
                    case "Number":
                        // Turning the input method off limits typing to direct keyboard characters
                        // that the preview filter can check.
                        InputMethod.SetIsInputMethodEnabled(box, false);
                        box.PreviewTextInput += NumbericTextBox_PreviewInput;
                        break;
                    case "Card":
                        InputMethod.SetIsInputMethodEnabled(box, false);
                        box.PreviewTextInput += PatrolCard_PreviewInput;
                        // Letters are upper-cased, so hex digits end up as A-F.
                        box.CharacterCasing = CharacterCasing.Upper;
                        break;
                    default:
                        break;
                }
            }
        }

        private static void NumbericTextBox_PreviewInput(object sender, TextCompositionEventArgs e)
        {
            // Any character outside 0-9 blocks the whole input: "12" passes, while "1a" is
            // rejected.
            Regex re = new Regex("[^0-9]+");
            e.Handled = re.IsMatch(e.Text);
        }

        private static void PatrolCard_PreviewInput(object sender, TextCompositionEventArgs e)
        {
            // The pattern is anchored only at the start, so input passes if its first character is
            // a hex digit: "A" and "7z" pass, while "g" is blocked.
            Regex re = new Regex("^[0-9A-Fa-f]+");
            e.Handled = !re.IsMatch(e.Text);
        }

        #endregion
    }
}
