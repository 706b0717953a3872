// Stand-in for the AlphaChiTech virtualizing collection (not served here): a read-only observable
// list whose items come page by page from a PaginationManager; Clear makes it read again.
namespace AlphaChiTech.Virtualization
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using AlphaChiTech.Virtualization.Pageing;
    using AlphaChiTech.VirtualizingCollection;

    public class VirtualizingObservableCollection<T> : IList<T>, IList, IReadOnlyList<T>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        readonly PaginationManager<T> pager;

        public VirtualizingObservableCollection(PaginationManager<T> pager)
        {
            this.pager = pager ?? throw new ArgumentNullException(nameof(pager));
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        public int Count => pager.GetCount();

        public bool IsReadOnly => true;

        public T this[int index]
        {
            get => pager.GetAt(index);
            set => throw new NotSupportedException();
        }

        /// <summary>Forgets what was read; the count and the items are read from the provider again.</summary>
        public void Clear()
        {
            pager.Reset();
            VirtualizationManager.Instance.RunOnUi(() =>
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Count)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Item[]"));
                CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            });
        }

        public int IndexOf(T item) => pager.IndexOf(item);

        public bool Contains(T item) => IndexOf(item) >= 0;

        public void CopyTo(T[] array, int arrayIndex)
        {
            for (var i = 0; i < Count; i++)
                array[arrayIndex + i] = this[i];
        }

        public IEnumerator<T> GetEnumerator()
        {
            var count = Count;
            for (var i = 0; i < count; i++)
                yield return this[i];
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public void Add(T item) => throw new NotSupportedException();

        public void Insert(int index, T item) => throw new NotSupportedException();

        public bool Remove(T item) => throw new NotSupportedException();

        public void RemoveAt(int index) => throw new NotSupportedException();

        object IList.this[int index]
        {
            get => this[index];
            set => throw new NotSupportedException();
        }

        bool IList.IsFixedSize => false;

        bool ICollection.IsSynchronized => false;

        object ICollection.SyncRoot => this;

        int IList.Add(object value) => throw new NotSupportedException();

        bool IList.Contains(object value) => value is T item && Contains(item);

        int IList.IndexOf(object value) => value is T item ? IndexOf(item) : -1;

        void IList.Insert(int index, object value) => throw new NotSupportedException();

        void IList.Remove(object value) => throw new NotSupportedException();

        void ICollection.CopyTo(Array array, int index)
        {
            for (var i = 0; i < Count; i++)
                array.SetValue(this[i], index + i);
        }
    }
}
