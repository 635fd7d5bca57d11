using System.Windows;

namespace TR.Zenrenor.Weigh
{
    /// <summary>
    /// App
    /// </summary>
    public partial class App : Application
    {
    }
}
