/*
 * Names the two clipboard operations: copying an item or cutting it.
 */
namespace BraviDor.UI.Data.Clipboard
{
    public enum ClipboardAction
    {
        Copy,
        Cut,
    }
}
