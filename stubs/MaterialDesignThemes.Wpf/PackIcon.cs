// Stand-in for MaterialDesignThemes.Wpf (not served by the package registry here): PackIcon shows its Kind as plain text.
using System.Windows;
using System.Windows.Controls;

namespace MaterialDesignThemes.Wpf
{
    public class PackIcon : ContentControl
    {
        public static readonly DependencyProperty KindProperty =
            DependencyProperty.Register(nameof(Kind), typeof(string), typeof(PackIcon),
                new PropertyMetadata(null, (d, e) => ((PackIcon)d).Content = e.NewValue));

        /// <summary>
        /// Kind is a plain string here, while the library's PackIcon takes a PackIconKind enum
        /// value.
        /// </summary>
        public string Kind
        {
            get => (string)GetValue(KindProperty);
            set => SetValue(KindProperty, value);
        }
    }

    public static class HintAssist
    {
        public static readonly DependencyProperty HintProperty =
            DependencyProperty.RegisterAttached("Hint", typeof(object), typeof(HintAssist), new PropertyMetadata(null));

        public static void SetHint(DependencyObject element, object value) => element.SetValue(HintProperty, value);

        public static object GetHint(DependencyObject element) => element.GetValue(HintProperty);
    }
}
