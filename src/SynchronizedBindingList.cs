/*
 * Raises list change events on the thread of the given synchronizing object, so controls bound to
 * the list are updated on their own thread; it also removes the first item equal to a given value.
 */
using System;
using System.ComponentModel;

public class SynchronizedBindingList<T> : BindingList<T>
{
    private ISynchronizeInvoke _synchronizingObject;

    public SynchronizedBindingList(ISynchronizeInvoke synchronizingObject)
    {
        _synchronizingObject = synchronizingObject;
    }

    public void RemoveItemByValue(T item)
    {
        for (int index = 0; index < Count; index++)
        {
            if (this[index].Equals(item))
            {
                RemoveItem(index);
                return;
            }
        }
    }

    private void RaiseListChanged(object sender, ListChangedEventArgs e)
    {
        base.OnListChanged(e);
    }

    protected override void OnListChanged(ListChangedEventArgs e)
    {
        if (_synchronizingObject == null || !_synchronizingObject.InvokeRequired)
        {
            RaiseListChanged(null, e);
            return;
        }

        EventHandler<ListChangedEventArgs> handler = RaiseListChanged;
        // Invoke blocks until RaiseListChanged has run on the owner's thread.
        _synchronizingObject.Invoke(handler, new object[] { null, e });
    }
}
