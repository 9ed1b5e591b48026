using System;

namespace Alchemy
{
    /// <summary>
    /// Item holding an id and a title
    /// </summary>
    public struct AuItem
    {
        /// <summary>
        /// Integer id of the item
        /// </summary>
        public int ItemId;

        /// <summary>
        /// Title of the item
        /// </summary>
        public string Title;

        /// <summary>
        /// AuItem constructor
        /// </summary>
        /// <param name="nItemId">Item id</param>
        /// <param name="sTitle">Item title</param>
        public AuItem(Int32 nItemId, String sTitle)
        {
            // A struct constructor must assign every field before returning, so both assignments
            // are required; default(AuItem) instead leaves ItemId 0 and Title null.
            ItemId = nItemId;
            // The title is stored as given, with no null or empty check.
            Title = sTitle;
        }
    }
}
