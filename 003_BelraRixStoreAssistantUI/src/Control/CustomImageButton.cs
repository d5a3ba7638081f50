/*
 * Builds a button whose content is a vertical stack, made once in the constructor, with an image
 * above a centred caption. The Image and Text dependency properties feed that content through
 * bindings whose Source is the button itself, so they update it whatever DataContext the button
 * has.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace BelraRix.StoreAssistant.UI.Control
{
    /// <summary>
    /// A button that shows an image above its caption.
    /// </summary>
    public class CustomImageButton : Button
    {
        #region Dependency Properties

        /// <summary>
        /// Registered without metadata, so both default to null and have no change callback; the
        /// constructor's bindings are their only link to the content.
        /// </summary>
        public static readonly DependencyProperty ImageProperty =
            DependencyProperty.Register("Image", typeof(ImageSource), typeof(CustomImageButton));

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(CustomImageButton));

        #endregion

        #region Constructor

        public CustomImageButton()
        {
            System.Windows.Controls.Image image = new System.Windows.Controls.Image();
            // Stretch.None draws the image at its own pixel size.
            image.Stretch = Stretch.None;
            image.SetBinding(System.Windows.Controls.Image.SourceProperty, new Binding("Image") { Source = this });

            TextBlock text = new TextBlock();
            text.HorizontalAlignment = HorizontalAlignment.Center;
            text.SetBinding(TextBlock.TextProperty, new Binding("Text") { Source = this });

            StackPanel content = new StackPanel();
            content.Children.Add(image);
            content.Children.Add(text);
            // Content set later, for example in XAML, replaces this panel, and Image and Text then
            // show nothing.
            this.Content = content;
        }

        #endregion

        #region Properties

        public ImageSource Image
        {
            get { return (ImageSource)this.GetValue(ImageProperty); }
            set { this.SetValue(ImageProperty, value); }
        }

        public string Text
        {
            get { return (string)this.GetValue(TextProperty); }
            set { this.SetValue(TextProperty, value); }
        }

        #endregion
    }
}
