/*
 * Supplies the INotifyPropertyChanged plumbing that the view models inherit: OnPropertyChanged
 * raises PropertyChanged with the caller's member name unless a name is passed.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

    
namespace TR.Zenrenor.Weigh.Viewmodels;

public partial class BaseViewModel : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    public BaseViewModel() { }

    protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
