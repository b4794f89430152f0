// Stand-in for the missing platform: a collection that refuses null items.
using System.Collections.ObjectModel;

namespace FendaVia.Em2s.Collections;

public class NonNullItemCollection<T> : Collection<T>
{
    protected override void InsertItem(int index, T item) => base.InsertItem(index, item ?? throw new ArgumentNullException(nameof(item)));

    protected override void SetItem(int index, T item) => base.SetItem(index, item ?? throw new ArgumentNullException(nameof(item)));
}
