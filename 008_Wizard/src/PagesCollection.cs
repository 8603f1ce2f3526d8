/*
 * Keeps the visited pages in an observable list plus a current page, raising PropertyChanged only
 * when the current page actually changes.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Wizard
{
    public class PagesCollection<TItem> : ObservableCollection<TItem>
    {
        private TItem _currentPage;

        public TItem CurrentPage
        {
            get { return _currentPage; }

            set
            {
                if (Equals(_currentPage, value))
                {
                    return;
                }

                _currentPage = value;

                OnPropertyChanged(new PropertyChangedEventArgs(nameof(CurrentPage)));
            }
        }

        public void AddCurrent(TItem newPage)
        {
            Add(newPage);

            CurrentPage = newPage;
        }

        public void ReplaceCurrent(TItem newPage)
        {
            var index = IndexOf(CurrentPage);

            if (index == -1)
            {
                throw new ArgumentException();
            }

            // Inserting before removing keeps the new page in the old slot: for [A, B, C] with B
            // current, Insert gives [A, X, B, C] and Remove gives [A, X, C].
            Insert(index, newPage);
            Remove(CurrentPage);

            CurrentPage = newPage;
        }
    }
}
