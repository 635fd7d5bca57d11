// Stand-in for MaterialDesignThemes.Wpf (not served by the package registry here): only the members this program calls.
// DialogHost shows its DialogContent over its own content while IsOpen.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MaterialDesignThemes.Wpf
{
    public class DialogHost : ContentControl
    {
        public static readonly DependencyProperty IsOpenProperty =
            DependencyProperty.Register(nameof(IsOpen), typeof(bool), typeof(DialogHost), new PropertyMetadata(false));

        public static readonly DependencyProperty DialogContentProperty =
            DependencyProperty.Register(nameof(DialogContent), typeof(object), typeof(DialogHost), new PropertyMetadata(null));

        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }

        public object DialogContent
        {
            get => GetValue(DialogContentProperty);
            set => SetValue(DialogContentProperty, value);
        }

        public DialogHost()
        {
            var grid = new FrameworkElementFactory(typeof(Grid));
            var content = new FrameworkElementFactory(typeof(ContentPresenter));
            grid.AppendChild(content);

            var overlay = new FrameworkElementFactory(typeof(Border));
            overlay.SetValue(Border.BackgroundProperty, new SolidColorBrush(Color.FromArgb(0x80, 0, 0, 0)));
            overlay.SetBinding(VisibilityProperty, new System.Windows.Data.Binding(nameof(IsOpen))
            {
                RelativeSource = System.Windows.Data.RelativeSource.TemplatedParent,
                Converter = new BooleanToVisibilityConverter()
            });
            var dialog = new FrameworkElementFactory(typeof(ContentPresenter));
            dialog.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Center);
            dialog.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
            dialog.SetBinding(ContentPresenter.ContentProperty, new System.Windows.Data.Binding(nameof(DialogContent))
            {
                RelativeSource = System.Windows.Data.RelativeSource.TemplatedParent
            });
            overlay.AppendChild(dialog);
            grid.AppendChild(overlay);

            Template = new ControlTemplate(typeof(DialogHost)) { VisualTree = grid };
        }

        /// <summary>
        /// The library's ShowDialog returns a task that finishes only when the dialog is closed,
        /// carrying the close result; this stub returns a task that has already finished with null
        /// as soon as IsOpen is set.
        /// </summary>
        public Task<object> ShowDialog(object content)
        {
            if (content != null)
                DialogContent = content;
            IsOpen = true;
            return Task.FromResult<object>(null);
        }
    }

    public static class DialogHostEx
    {
        public static Task<object> ShowDialog(this DialogHost dialogHost, object content) => dialogHost.ShowDialog(content);
    }
}
