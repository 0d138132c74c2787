/*
 * A serializable list of links from variables to collections. A variable is identified by its Id
 * plus ParentId. LinkVariableToCollection updates an existing link instead of adding a second one,
 * so it keeps one link per variable, and collections are matched by Id.
 */
using System.Collections.Generic;
using System.Linq;

namespace BraviDor.UI.Data.Blueprints
{
    [System.Serializable]
    public class CollectionLinks : List<VariableLinkToCollection>
    {
        public List<VariableLinkToCollection> GetCollectionLinks(UiCollection collection)
        {
            return this.Where(link => link.Collection.Id == collection.Id).ToList();
        }

        public VariableLinkToCollection GetVariableToCollectionLink(UiVariable variable)
        {
            if (variable == null) return null;
            // Both Id and ParentId must match, so variables that share an Id under different
            // parents get separate links.
            return this.FirstOrDefault(link => link.LinkedVariable.Variable.Id == variable.Variable.Id &&
                                               link.LinkedVariable.Variable.ParentId == variable.Variable.ParentId);
        }

        public bool IsVariableLinkedToCollection(UiVariable variable)
        {
            return GetVariableToCollectionLink(variable) != null;
        }

        public void LinkVariableToCollection(UiVariable variable, UiCollection collection, CollectionLinkComputer computer, CollectionLinkProperty property, string separator = "")
        {
            // A null variable or collection makes this a no-op, so a link is never created
            // half-filled.
            if (collection == null || variable == null)
                return;

            var link = GetVariableToCollectionLink(variable);
            if (link == null)
            {
                link = new VariableLinkToCollection()
                {
                    Collection = collection,
                    Computer = computer,
                    Property = property,
                    Separator = separator,
                    LinkedVariable = variable
                };
                this.Add(link);
            }
            else
            {
                // The existing link keeps its original LinkedVariable object; only the four
                // settings are replaced.
                link.Collection = collection;
                link.Computer = computer;
                link.Property = property;
                link.Separator = separator;
            }
        }

        public void UnlinkVariableFromCollection(UiVariable variable)
        {
            if (variable == null)
                return;

            var link = GetVariableToCollectionLink(variable);
            if (link != null)
            {
                this.Remove(link);
            }
        }
    }
}
