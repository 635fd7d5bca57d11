using System.ComponentModel;
using TR.Zenrenor.Weigh.Common;
using TR.Zenrenor.Weigh.Services;

namespace TR.Zenrenor.Weigh.Viewmodels
{
    public partial class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        public BaseViewModel() { }

        /// <summary>
        /// Raises PropertyChanged for one property; callers pass the exact bound property name, or
        /// bindings on that name won't refresh.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Switches the shared language to English, then re-announces every localized property so
        /// bound labels re-read their text. A localized property left off this list keeps showing
        /// the old language until it changes for another reason.
        /// </summary>
        public void setEn()
        {
            Language.currentLanguage = Common.Common.EN;
            OnPropertyChanged(nameof(messageEN));
            OnPropertyChanged(nameof(messageES));
            OnPropertyChanged(nameof(TabQualities));
            OnPropertyChanged(nameof(TabProducts));
            OnPropertyChanged(nameof(TabCalibrate));
            OnPropertyChanged(nameof(TabSettings));
            OnPropertyChanged(nameof(TabDiagnostics));
            OnPropertyChanged(nameof(TabExit));
            OnPropertyChanged(nameof(SettingsTitle));
            OnPropertyChanged(nameof(LanguageTitle));
            OnPropertyChanged(nameof(SerialPortsTitle));
            OnPropertyChanged(nameof(TitleProducts));
            OnPropertyChanged(nameof(SpWeighings));
        }

        /// <summary>
        /// Spanish counterpart of setEn; the two lists of notified properties must stay identical
        /// or one language switch misses labels.
        /// </summary>
        public void setEs()
        {
            Language.currentLanguage = Common.Common.ES;
            OnPropertyChanged(nameof(messageEN));
            OnPropertyChanged(nameof(messageES));
            OnPropertyChanged(nameof(TabQualities));
            OnPropertyChanged(nameof(TabProducts));
            OnPropertyChanged(nameof(TabCalibrate));
            OnPropertyChanged(nameof(TabSettings));
            OnPropertyChanged(nameof(TabDiagnostics));
            OnPropertyChanged(nameof(TabExit));
            OnPropertyChanged(nameof(SettingsTitle));
            OnPropertyChanged(nameof(LanguageTitle));
            OnPropertyChanged(nameof(SerialPortsTitle));
            OnPropertyChanged(nameof(TitleProducts));
            OnPropertyChanged(nameof(SpWeighings));
        }
    }
}
