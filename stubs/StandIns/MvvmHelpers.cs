// Stand-in for MvvmHelpers: the view model base, the range collection and the grouping the app uses.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace MvvmHelpers
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName] string propertyName = "")
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value)) return false;
            backingStore = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "") =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public class ObservableRangeCollection<T> : ObservableCollection<T>
    {
        public ObservableRangeCollection() { }
        public ObservableRangeCollection(IEnumerable<T> items) : base(items) { }

        public void AddRange(IEnumerable<T> items)
        {
            foreach (var item in items) Items.Add(item);
            // This stub raises only a Reset event. The library also raises PropertyChanged for
            // Count and Item[].
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public void ReplaceRange(IEnumerable<T> items)
        {
            var list = items.ToList();
            Items.Clear();
            AddRange(list);
        }
    }

    public class Grouping<TKey, TItem>(TKey key, IEnumerable<TItem> items) : ObservableRangeCollection<TItem>(items)
    {
        public TKey Key { get; } = key;
    }
}
