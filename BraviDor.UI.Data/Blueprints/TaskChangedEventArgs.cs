/*
 * Carries the three status texts that the blueprint zipper sends with its TaskChanged event:
 * stage, action and item name.
 */
using System;

namespace BraviDor.UI.Data.Blueprints
{
    public class TaskChangedEventArgs : EventArgs
    {
        public string TaskStage { get; set; }

        public string DetailedAction { get; set; }

        public string ActionItem { get; set; }

        /// <summary>
        /// All three are stored as given; the zipper passes empty strings when the save completes.
        /// </summary>
        public TaskChangedEventArgs(string taskStage, string detailedAction, string actionItem)
        {
            TaskStage = taskStage;
            DetailedAction = detailedAction;
            ActionItem = actionItem;
        }
    }
}
