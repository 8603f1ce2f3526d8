using System.ComponentModel;

namespace Wizard
{
    /// <summary>
    /// One navigation button of the wizard: its text and whether it is enabled and shown. The
    /// wizard's template binds to it.
    /// </summary>
    public class NavigationElement : INotifyPropertyChanged
    {
        private string _text;
        private bool _isEnabled = true;
        private bool _isVisible = true;

        public NavigationElement(string defaultText)
        {
            DefaultText = defaultText;
            _text = defaultText;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string DefaultText { get; }

        public string Text
        {
            get { return _text; }
            set { Set(ref _text, value, nameof(Text)); }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { Set(ref _isEnabled, value, nameof(IsEnabled)); }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set { Set(ref _isVisible, value, nameof(IsVisible)); }
        }

        /// <summary>
        /// Back to the default text, enabled and shown, as on arriving at a page.
        /// </summary>
        internal void Reset()
        {
            Text = DefaultText;
            IsEnabled = true;
            IsVisible = true;
        }

        private void Set<T>(ref T field, T value, string propertyName)
        {
            if (Equals(field, value))
            {
                return;
            }

            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
