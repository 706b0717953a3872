/*
 * Gives an item an observable collection of the lists it belongs to.
 */
using System.Collections.ObjectModel;

namespace IxdeTia.DataViews
{
    public interface IBelongsToList<T>
    {
        ObservableCollection<T> BelongsToList { get; set; }
    }
}
