/*
 * Holds one clipboard entry: a data object, the object it came from and a ClipboardAction, all set
 * together by SetObject, whose action defaults to Copy.
 */
namespace BraviDor.UI.Data.Clipboard
{
    public class ClipboardObject
    {
        public object Parent { get; set; }

        public object DataObject { get; set; }

        public ClipboardAction Action;

        /// <summary>
        /// An entry counts as empty when it is null or has no DataObject, even if Parent is set.
        /// </summary>
        public static bool IsNullOrEmpty(ClipboardObject clipboardObject)
        {
            return clipboardObject == null || clipboardObject.DataObject == null;
        }

        public void SetObject(object parent, object dataObject, ClipboardAction action = ClipboardAction.Copy)
        {
            this.Parent = parent;
            this.DataObject = dataObject;

            this.Action = action;
        }
    }
}
