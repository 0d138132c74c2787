/*
 * Lists the hyperlink target kinds, with None meaning no target.
 */
namespace BraviDor.UI.Data.Hyperlinks
{
    public enum UiHyperlinkType
    {
        None,
        Collection,
        Layer,
        Media,
    }
}
