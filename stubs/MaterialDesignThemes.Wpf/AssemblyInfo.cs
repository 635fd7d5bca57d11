// Stand-in for MaterialDesignThemes.Wpf (not served by the package registry here): the XAML namespace the program's views use.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://materialdesigninxaml.net/winfx/xaml/themes", "MaterialDesignThemes.Wpf")]
