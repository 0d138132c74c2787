namespace BraviDor.UI.Data
{
    /// <summary>
    /// Possible ways of selecting one or more computers from a collection.
    /// </summary>
    public enum CollectionLinkComputer
    {
        /// <summary>
        /// Picks only the first computer in the collection.
        /// </summary>
        First,
        Last,
        /// <summary>
        /// Picks every computer; the separator on the link joins the values.
        /// </summary>
        All
    }

    /// <summary>
    /// The computer properties that can be extracted.
    /// </summary>
    public enum CollectionLinkProperty
    {
        /// <summary>
        /// Which computer value is written to the linked variable.
        /// </summary>
        Name,
        Fqdn,
        IpAddress,
        /// <summary>
        /// The link takes a variable's value rather than a computer property.
        /// </summary>
        Variable
    }
}
