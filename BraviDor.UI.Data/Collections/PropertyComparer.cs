/*
 * Sorts items of type T by one property read through a PropertyDescriptor. Values are compared
 * with the default Comparer for that property's type, and the sign is flipped for descending
 * order. The constructor and SetPropertyAndDirection both set the descriptor and the direction, so
 * one instance can be reused for a new sort.
 */
namespace BraviDor.UI.Data.Collections
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Reflection;

    public class PropertyComparer<T> : IComparer<T>
    {
        private IComparer comparer;
        private PropertyDescriptor propertyDescriptor;
        private int reverse;

        public PropertyComparer(PropertyDescriptor property, ListSortDirection direction)
        {
            this.SetPropertyDescriptor(property);
            this.SetListSortDirection(direction);
        }

        #region IComparer<T> Members

        public int Compare(T x, T y)
        {
            // Multiplying by reverse (1 or -1) turns the order around. If x holds 3 and y holds 5,
            // the default comparer gives a negative result, and descending makes it positive, so y
            // sorts first.
            return reverse * comparer.Compare(propertyDescriptor.GetValue(x), propertyDescriptor.GetValue(y));
        }

        #endregion IComparer<T> Members

        private void SetPropertyDescriptor(PropertyDescriptor descriptor)
        {
            this.propertyDescriptor = descriptor;
            // The comparer follows the property's type, so SetPropertyAndDirection rebuilds it.
            Type comparerForPropertyType = typeof(Comparer<>).MakeGenericType(descriptor.PropertyType);
            // Reads the static Default property of Comparer<PropertyType> by reflection because
            // the type is known only at run time; for an int property this yields
            // Comparer<int>.Default.
            this.comparer = (IComparer)comparerForPropertyType.InvokeMember("Default", BindingFlags.GetProperty | BindingFlags.Static | BindingFlags.Public, null, null, null);
        }

        private void SetListSortDirection(ListSortDirection direction)
        {
            this.reverse = direction == ListSortDirection.Ascending ? 1 : -1;
        }

        public void SetPropertyAndDirection(PropertyDescriptor descriptor, ListSortDirection direction)
        {
            this.SetPropertyDescriptor(descriptor);
            this.SetListSortDirection(direction);
        }

    }
}
