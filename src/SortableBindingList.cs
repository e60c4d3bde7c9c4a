/*
 * A thread-marshalling binding list that also sorts in place by one property, as a bound grid
 * requests when a column header is clicked. The sort reorders the inner list with a comparer built
 * from the property and direction, then raises one Reset so bound controls reload.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

public sealed class SortableBindingList<T> : SynchronizedBindingList<T>
{
    private ListSortDirection _sortDirection;
    private PropertyDescriptor _sortProperty;
    private bool _isSorted;

    public SortableBindingList(ISynchronizeInvoke synchronizingObject)
        : base(synchronizingObject)
    {
    }

    protected override void ApplySortCore(PropertyDescriptor property, ListSortDirection direction)
    {
        // The base list comes from BindingList's parameterless constructor, whose inner list is a
        // List<T>, so this cast succeeds here.
        List<T> items = Items as List<T>;
        if (items != null)
        {
            _sortDirection = direction;
            _sortProperty = property;
            // List.Sort is not stable, so rows with equal values may change order between sorts.
            items.Sort(new PropertyComparer<T>(_sortProperty, _sortDirection));
            _isSorted = true;
            // The Reset goes through SynchronizedBindingList, so a sort from another thread
            // reaches bound controls on their own thread.
            OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
        }
    }

    protected override bool IsSortedCore
    {
        get { return _isSorted; }
    }

    protected override bool SupportsSortingCore
    {
        get { return true; }
    }

    protected override ListSortDirection SortDirectionCore
    {
        get { return _sortDirection; }
    }

    protected override PropertyDescriptor SortPropertyCore
    {
        get { return _sortProperty; }
    }

    internal sealed class PropertyComparer<TItem> : IComparer<TItem>
    {
        private PropertyDescriptor _property;
        private ListSortDirection _direction;

        public PropertyComparer(PropertyDescriptor property, ListSortDirection direction)
        {
            _property = property;
            _direction = direction;
        }

        public int Compare(TItem x, TItem y)
        {
            object xValue = GetPropertyValue(x, _property);
            object yValue = GetPropertyValue(y, _property);
            if (_direction == ListSortDirection.Ascending)
            {
                return CompareAscending(xValue, yValue);
            }
            return CompareDescending(xValue, yValue);
        }

        public bool AreEqual(TItem x, TItem y)
        {
            return x.Equals(y);
        }

        public int GetValueHash(TItem obj)
        {
            return obj.GetHashCode();
        }

        private int CompareAscending(object xValue, object yValue)
        {
            // Nulls sort first in ascending order: the values 3, null, 1 give null, 1, 3, and
            // descending gives 3, 1, null.
            if (xValue == null && yValue == null)
            {
                return 0;
            }
            if (xValue == null)
            {
                return -1;
            }
            if (yValue == null)
            {
                return 1;
            }

            int result;
            // Values that are not IComparable fall back to Equals and then to comparing their
            // ToString texts with the current culture.
            if (xValue is IComparable)
            {
                result = ((IComparable)xValue).CompareTo(yValue);
            }
            else if (xValue.Equals(yValue))
            {
                result = 0;
            }
            else
            {
                result = xValue.ToString().CompareTo(yValue.ToString());
            }
            return result;
        }

        private int CompareDescending(object xValue, object yValue)
        {
            return CompareAscending(xValue, yValue) * -1;
        }

        private object GetPropertyValue(TItem value, PropertyDescriptor property)
        {
            return property.GetValue(value);
        }
    }
}
