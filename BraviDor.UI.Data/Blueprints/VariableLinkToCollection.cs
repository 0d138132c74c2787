using System;

namespace BraviDor.UI.Data.Blueprints
{
    /// <summary>
    /// Linking variables to collections.
    /// </summary>
    [Serializable]
    public class VariableLinkToCollection
    {
        /// <summary>
        /// The collection.
        /// </summary>
        public UiCollection Collection { get; set; }

        /// <summary>
        /// The computer.
        /// </summary>
        public CollectionLinkComputer Computer { get; set; }

        /// <summary>
        /// The separator string.
        /// </summary>
        public string Separator { get; set; }

        /// <summary>
        /// The property name.
        /// </summary>
        public CollectionLinkProperty Property { get; set; }

        /// <summary>
        /// The variable the attached link model is saved to.
        /// </summary>
        public UiVariable LinkedVariable { get; set; }

        /// <summary>
        /// Formatted string.
        /// </summary>
        override public string ToString()
        {
            // With no collection set there is nothing meaningful to format, so the default type
            // name is used.
            if (Collection != null)
                return string.Format("{0} ({1}, {2})", Collection.Name, Computer, Property);

            return base.ToString();
        }
    }
}
