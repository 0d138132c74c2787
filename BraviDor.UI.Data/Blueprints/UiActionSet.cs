/*
 * Holds an action set with its items kept apart in ActionItems. The set itself is a clone with its
 * own item list emptied. Save adds each item through the manager under the set's ParentId.
 */
using System;
using System.Collections.Generic;
using BraviDor.Data;

namespace BraviDor.UI.Data.Blueprints
{
    [Serializable]
    public class UiActionSet
    {
        public ActionSet ActionSet { get; set; }
        /// <summary>
        /// ParentId reads and writes the cloned ActionSet directly, so changing it also changes
        /// where Save adds the items.
        /// </summary>
        public Guid ParentId
        {
            get
            {
                return ActionSet.ParentId;
            }
            set
            {
                ActionSet.ParentId = value;
            }
        }
        public List<ActionItem> ActionItems { get; set; }

        /// <summary>
        /// This makes sure ActionItems exists before LoadActionSet fills it.
        /// </summary>
        private UiActionSet()
        {
            ActionItems = new List<ActionItem>();
        }

        public UiActionSet(ActionSet actionSet)
            : this()
        {
            LoadActionSet(actionSet);
        }

        private void LoadActionSet(ActionSet actionSet)
        {
            // The items are copied out before cloning, so ActionItems still holds them after the
            // clone's list is cleared.
            ActionItems.AddRange(actionSet.ActionItems);

            ActionSet = (ActionSet) actionSet.Clone();
            ActionSet.ActionItems.Clear();
        }

        public void Save()
        {
            foreach (ActionItem ai in ActionItems)
            {
                // Each item is added separately, in list order, with the set's current ParentId.
                UIDataController.Controller.Manager.AddActionItem(ActionSet.ParentId, ai);
            }
        }
    }
}
