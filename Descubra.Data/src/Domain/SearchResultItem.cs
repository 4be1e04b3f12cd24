/*
 * Declares the enums shared by the domain types and a search result record that pairs an id and
 * title with a NodeType, a float Score and a string-keyed text dictionary.
 */
using System.Collections.Generic;

namespace Descubra.Data.Domain
{
    public enum NodeType
    {
        /// <summary>
        /// As the zero value, this is what NodeType reads on a result that never had it set.
        /// </summary>
        Undefinied = 0,
        County,
        Parish,
        Eatery,
        Inn,
        Map,
        AgendaEvent,
        GalleryImage,
        Informations,
        Highlight,
        Activity,
        Shop
    }

    public enum HighlightType
    {
        None = 0,
        Highlight,
        EventHighlight,
        ImageHighlight
    }

    /// <summary>
    /// Landmark.cs uses this enum for its LandmarkType property.
    /// </summary>
    public enum LandmarkType
    {
        None = 0,
        Point,
        Route,
        Inn,
        Eatery,
        Image,
        Activity,
        Shop
    }

    public class SearchResultItem
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public NodeType NodeType { get; set; }
        public float Score { get; set; }
        public Dictionary<string, string> ResultText { get; set; }
    }
}
