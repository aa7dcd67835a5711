/*
 * Builds small WPF pieces for the installer's views: a modal confirmation dialog that returns the
 * user's choice, and text blocks in which marker tokens inside a message become command buttons
 * styled from application resources.
 */
using Install.View.Windows;
using Install.ViewModel.Windows;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace Install.Utilites
{
    public class Tools
    {
        public enum DialogButtonType
        {
            OK,
            OKCancel
        }
        /// <summary>
        /// Shows ConfirmWindow modally and returns its DialogResult; the call blocks until the
        /// window closes.
        /// </summary>
        public static bool OpenWindowDialog(string Title, string Description, DialogButtonType dialogButton)
        {
            ConfirmWindow window = new ConfirmWindow();
            ConfirmWindowViewModel viewModel = new ConfirmWindowViewModel(Title, Description, dialogButton);
            window.DataContext = viewModel;
            return window.ShowDialog().Value;
        }

        public static TextBlock CreateClickTextBlock(string message, Brush foreground, string mask, string buttonText, ICommand action, string buttonStyleKey = "StyleFontButton")
        {
            // Single-link form: wraps each argument in a one-element array.
            return CreateClickTextBlock(message, foreground, new string[] { mask }, new string[] { buttonText }, new ICommand[] { action }, buttonStyleKey);
        }

        public static TextBlock CreateClickTextBlock(string message, Brush foreground, string[] mask, string[] buttonText, ICommand[] action , string buttonStyleKey)
        {
            TextBlock block = new TextBlock();
            block.TextWrapping = TextWrapping.Wrap;
            block.Foreground = foreground;
            // Null arrays or an empty message give a plain-text block with no buttons.
            if (mask == null || buttonText == null || action == null || string.IsNullOrEmpty(message))
            {
                block.Text = message;
                return block;
            }
            if (mask.Length == 0 || buttonText.Length == 0 || action.Length == 0)
            {
                block.Text = message;
                return block;
            }

            // Splitting on all masks gives one more piece than there are occurrences, and a button
            // follows piece i, so buttons follow the order of appearance, not which mask matched.
            // Example: "Read {a} and {b}." with masks {a},{b} gives "Read ", " and ", "." with
            // buttons after the first two.
            var markArray = message.Split(mask, System.StringSplitOptions.None);

            // Fewer occurrences than masks, including none, falls back to plain text.
            if (markArray != null && markArray.Length > mask.Length)
            {
                for (int i = 0; i < markArray.Length; i ++)
                {
                    block.Inlines.Add(markArray[i]);

                    // A button is added only while texts and commands last and the text is
                    // non-empty; otherwise only the text piece is added.
                    if (i < buttonText.Length && i < action.Length && !string.IsNullOrEmpty(buttonText[i]))
                    {
                        Button button = CreateStyledButton(buttonStyleKey);

                        button.Margin = new Thickness(0, 0, 0, -4);

                        button.Content = buttonText[i];
                        button.Command = action[i];
                        block.Inlines.Add(button);
                    }
                }
            }
            else
            {
                block.Text = message;
            }
            return block;
        }

        public static Button CreateStyledButton(string styleName)
        {
            Button btn = new Button();
            // TryFindResource returns null when the key is missing; anything that is not a Style
            // is ignored, leaving the default button look.
            var btnStyle = Application.Current.TryFindResource(styleName);
            if (btnStyle != null && btnStyle is Style)
            {
                btn.Style = (Style)btnStyle;
            }
            btn.VerticalAlignment = VerticalAlignment.Bottom;
            return btn;
        }
    }
}
