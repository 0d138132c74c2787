/*
 * A serializable map from ids to order numbers, where Set adds a new id or overwrites an existing
 * one.
 */
using System;
using System.Collections.Generic;

namespace BraviDor.UI.Data.Blueprints
{
    [Serializable]
    public class OrderNumberDictionary
    {
        private readonly Dictionary<Guid, int> _orderNumbers = new Dictionary<Guid, int>();

        public int Get(Guid id)
        {
            // An unknown id reads as 0, which cannot be told apart from an id explicitly set to 0.
            if (!_orderNumbers.ContainsKey(id)) return 0;

            return _orderNumbers[id];
        }

        public void Set(Guid id, int orderNumber)
        {
            if (_orderNumbers.ContainsKey(id))
            {
                _orderNumbers[id] = orderNumber;
                return;
            }

            _orderNumbers.Add(id, orderNumber);
        }
    }
}
