/*
 * Models a tree of tracked items for display, each with a name, icon, selection flag, child items
 * and a list of recorded changes. The generic base ties an item to one typed data object. The
 * Package, Collection and Layer subclasses copy that object's Name once, when they are
 * constructed.
 */
using System.Collections.Generic;
using System.Drawing;
using BraviDor.Data;

namespace BraviDor.UI.Entities
{
    public class UiDtapPackageTrackObject : UiDtapTrackObject<Package>
    {
        public UiDtapPackageTrackObject(Package package)
        {
            AmObject = package;
            Name = package.Name;
        }
    }
    public class UiDtapCollectionTrackObject : UiDtapTrackObject<Collection>
    {
        public UiDtapCollectionTrackObject(Collection collection)
        {
            AmObject = collection;
            Name = collection.Name;
        }
    }
    public class UiDtapLayerTrackObject : UiDtapTrackObject<Layer>
    {
        public UiDtapLayerTrackObject(Layer layer)
        {
            AmObject = layer;
            Name = layer.Name;
        }
    }

    public abstract class UiDtapTrackObject
    {
        public string Name { get; set; }
        public Image Icon { get; set; }
        public bool Selected { get; set; }

        public List<UiDtapTrackObject> ChildItems { get; set; }
        public List<UiDtapTrackObjectChange> Changes { get; set; }
    }

    public abstract class UiDtapTrackObject<T> : UiDtapTrackObject where T : BraviDor.Data.Types.IAMObject
    {
        /// <summary>
        /// Example: a UiDtapLayerTrackObject reports typeof(Layer).
        /// </summary>
        public System.Type Type { get { return typeof(T); } }

        public T AmObject { get; set; }

        /// <summary>
        /// Items start selected and with empty child and change lists, so callers can add to them
        /// right away.
        /// </summary>
        protected UiDtapTrackObject()
        {
            Changes = new List<UiDtapTrackObjectChange>();
            Selected = true;
            ChildItems = new List<UiDtapTrackObject>();
        }
    }
}
