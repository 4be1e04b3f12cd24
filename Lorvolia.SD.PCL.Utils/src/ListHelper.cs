/*
 * Sets grid sizes on list items and turns such lists into XML and back. The preset methods each
 * build ListItemStyle rules and pass them to StyleItemsForVariableGridView. That method writes
 * ColumnSpan and RowSpan onto the items in place through IResizableGridItem.
 * StyleItemsForVariableGridViewById picks a preset from an EnuPredefinedList value.
 * ConvertListToXml wraps each item's own XML in an ItemWrapper element that records the item's
 * assembly-qualified type name, and ConvertXmlToList reads that name back to create and load each
 * item. StyleItemsForHomeViewGroup1 sets sizes by position directly, without rules.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorvolia.SD.Win8.Interfaces;
using System.Collections;
using System.Reflection;
using System.Xml.Linq;
using Lorvolia.SD.Win8.Enumerators;

namespace Lorvolia.SD.PCL.Utils
{
    public class ListHelper
    {
        /// <summary>
        /// Holds the same text as the root element name that ConvertListToXml writes as a literal,
        /// so the two must be kept equal by hand.
        /// </summary>
        public const string LISTHELPER_COLLECTION = "LISTHELPER_COLLECTION";

        /// <summary>
        /// A single sizing rule: a null Index matches every position in the list, and a set Index
        /// matches only the item at that zero-based position.
        /// </summary>
        public class ListItemStyle
        {
            public int? Index { get; set; }
            public int ColumnSpan { get; set; }
            public int RowSpan { get; set; }
        }

        /// <summary>
        /// Goes through the items by position and applies every rule that matches, in the order the
        /// rules are listed. A later match overwrites an earlier one, so callers put the general
        /// rule first and the index-specific rules after it. The result is that the specific size
        /// wins for those positions. An empty list comes back untouched, and a rule whose Index is
        /// at or past list.Count never matches.
        /// </summary>
        public static IList<IXmlSerializable> StyleItemsForVariableGridView(IList<IXmlSerializable> list, IList<ListItemStyle> styles)
        {
            // The filtering below runs over this copy, and the copy keeps the caller's rule order,
            // which decides which rule wins.
            var newStyles = new List<ListItemStyle>();
            newStyles.AddRange(styles);

            for (int i = 0; i < list.Count; i++)
            {
                // For each position this picks the catch-all rules plus any rule pinned to exactly
                // this index, and keeps them in list order.
                var appliedRules = newStyles.Where(s => (s.Index != null && s.Index.Value == i) || s.Index == null).ToList();
                foreach (var rule in appliedRules)
                {
                    // Every item must implement IResizableGridItem, because the cast result is
                    // used without a null check.
                    var resizeable = list[i] as IResizableGridItem;
                    resizeable.ColumnSpan = rule.ColumnSpan;
                    resizeable.RowSpan = rule.RowSpan;
                }

            }
            // Returns the same list instance the caller passed in; only the items' span properties
            // have changed.
            return list;
        }

        /// <summary>
        /// Maps a predefined style id to its preset. Any id not listed falls back to
        /// StyleItemsForVariableGridView0, which makes every item 30 by 20. The presets' return
        /// values are dropped, which works only because they change the items in place.
        /// </summary>
        public static void StyleItemsForVariableGridViewById(int id, IList<IXmlSerializable> list)
        {
            if (id == (int)EnuPredefinedList.StyleFullPane)
                StyleItemsForVariableGridView1(list);
            else if (id == (int)EnuPredefinedList.StyleFullPaneClassified)
                StyleItemsForVariableGridView2(list);
            else if (id == (int)EnuPredefinedList.StyleFullPaneClassifiedBig)
                StyleItemsForVariableGridView3(list);
            else if (id == (int)EnuPredefinedList.StyleFullPaneClassifiedReverse)
                StyleItemsForVariableGridView4(list);
            else if (id == (int)EnuPredefinedList.StyleFullPaneClassifiedSquare)
                StyleItemsForVariableGridView5(list);
            else if (id == (int)EnuPredefinedList.StyleFullPaneClassifiedWide)
                StyleItemsForVariableGridView6(list);
            else if (id == (int)EnuPredefinedList.StyleTripleItemPane)
                StyleItemsForVariableGridView7(list);
            else if (id == (int)EnuPredefinedList.StyleAudioPodcasts)
                StyleItemsForVariableGridViewPodcasts(list);
            else if (id == (int)EnuPredefinedList.StylePlayedMusics)
                StyleItemsForVariableGridViewPlayedSongs(list);
            else if (id == (int)EnuPredefinedList.StyleLastAudioPodcasts)
                StyleItemsForVariableGridViewLastAudioPodcasts(list);
            else if (id == (int)EnuPredefinedList.StyleShows)
                StyleItemsForVariableGridViewShows(list);
            else if (id == (int)EnuPredefinedList.StyleVideos)
                StyleItemsForVariableGridViewVideos(list);
            else if (id == (int)EnuPredefinedList.StyleVideosFirstMedium)
                StyleItemsForVariableGridViewVideosFirstMedium(list);
            else if (id == (int)EnuPredefinedList.StyleVideosAllSmall)
                StyleItemsForVariableGridViewVideosAllSmall(list);
            else if (id == (int)EnuPredefinedList.StyleDestaqueFirstBig)
                StyleItemsForVariableGridViewDestaqueFirstBig(list);
            else if (id == (int)EnuPredefinedList.StyleRubricas)
                StyleItemsForVariableGridViewRubricas(list);
            else
                StyleItemsForVariableGridView0(list);

            
        }

        /// <summary>
        /// One catch-all rule, so every item gets ColumnSpan 30 and RowSpan 20.
        /// </summary>
        public static IList<IXmlSerializable> StyleItemsForVariableGridView0(IList<IXmlSerializable> list)
        {
            ListItemStyle style1 = new ListItemStyle() { ColumnSpan = 30, RowSpan = 20 };

            return StyleItemsForVariableGridView(list,new List<ListItemStyle>() { style1 });
        }



        /// <summary>
        /// Worked case: item 0 matches style2 first, which sets 30x20, then matches style1, which
        /// sets 60x60, so item 0 ends at 60x60. Item 1 and later items match only style2 and stay
        /// at 30x20.
        /// </summary>
        public static IList<IXmlSerializable> StyleItemsForVariableGridView1(IList<IXmlSerializable> list)
        {
            ListItemStyle style1 = new ListItemStyle() { Index = 0, ColumnSpan = 60, RowSpan = 60 };
            ListItemStyle style2 = new ListItemStyle() { ColumnSpan = 30, RowSpan = 20 };

            return StyleItemsForVariableGridView(list, new List<ListItemStyle>() { style2, style1 });


        }

        /// <summary>
        /// Same pattern as preset 1, except that the first item is 60 columns by 40 rows.
        /// </summary>
        public static IList<IXmlSerializable> StyleItemsForVariableGridView2(IList<IXmlSerializable> list)
        {
            ListItemStyle style1 = new ListItemStyle() { Index = 0, ColumnSpan = 60, RowSpan = 40 };
            ListItemStyle style2 = new ListItemStyle() { ColumnSpan = 30, RowSpan = 20 };

            return StyleItemsForVariableGridView(list, new List<ListItemStyle>() { style2, style1 });

        }

        /// <summary>
        /// Same pattern, except that the first item is 90 columns by 40 rows.
        /// </summary>
        public static IList<IXmlSerializable> StyleItemsForVariableGridView3(IList<IXmlSerializable> list)
        {
            ListItemStyle style1 = new ListItemStyle() { Index = 0, ColumnSpan = 90, RowSpan = 40 };
            ListItemStyle style2 = new ListItemStyle() { ColumnSpan = 30, RowSpan = 20 };

            return StyleItemsForVariableGridView(list, new List<ListItemStyle>() { style2, style1 });
        }

        /// <summary>
        /// Same pattern, except that the first item is 30 columns by 60 rows, so it is tall rather
        /// than wide.
        /// </summary>
        public static IList<IXmlSerializable> StyleItemsForVariableGridView4(IList<IXmlSerializable> list)
        {
            ListItemStyle style1 = new ListItemStyle() { Index = 0, ColumnSpan = 30, RowSpan = 60 };
            ListItemStyle style2 = new ListItemStyle() { ColumnSpan = 30, RowSpan = 20 };

            return StyleItemsForVariableGridView(list, new List<ListItemStyle>() { style2, style1 });
        }

        /// <summary>
        /// Three sizes: item 0 is 60x60 and item 1 is 30x40, because those rules come after the
        /// catch-all. Every later item is 30x20.
        /// </summary>
        public static IList<IXmlSerializable> StyleItemsForVariableGridView5(IList<IXmlSerializable> list)
        {
            ListItemStyle style1 = new ListItemStyle() { Index = 0, ColumnSpan = 60, RowSpan = 60 };
            ListItemStyle style2 = new ListItemStyle() { Index = 1, ColumnSpan = 30, RowSpan = 40 };
            ListItemStyle style3 = new ListItemStyle() { ColumnSpan = 30, RowSpan = 20 };

            return StyleItemsForVariableGridView(list, new List<ListItemStyle>() { style3, style2, style1 });
        }

        /// <summary>
        /// Item 0 is 60x60, item 1 is 60 columns by 20 rows, and the rest are 30x20.
        /// </summary>
        public static IList<IXmlSerializable> StyleItemsForVariableGridView6(IList<IXmlSerializable> list)
        {
            ListItemStyle style1 = new ListItemStyle() { Index = 0, ColumnSpan = 60, RowSpan = 60 };
            ListItemStyle style2 = new ListItemStyle() { Index = 1, ColumnSpan = 60, RowSpan = 20 };
            ListItemStyle style3 = new ListItemStyle() { ColumnSpan = 30, RowSpan = 20 };

            return StyleItemsForVariableGridView(list, new List<ListItemStyle>() { style3, style2, style1 });
        }

        /// <summary>
        /// Every item is 40 columns by 10 rows.
        /// </summary>
        public static IList<IXmlSerializable> StyleItemsForVariableGridView7(IList<IXmlSerializable> list)
        {
            ListItemStyle style2 = new ListItemStyle() { ColumnSpan = 40, RowSpan = 10};

            return StyleItemsForVariableGridView(list, new List<ListItemStyle>() { style2 });
        }

        /// <summary>
        /// Every item is 40 columns by 12 rows, the same as the last-audio-podcasts preset.
        /// </summary>
        public static IList<IXmlSerializable> StyleItemsForVariableGridViewPodcasts(IList<IXmlSerializable> list)
        {
            ListItemStyle style2 = new ListItemStyle() { ColumnSpan = 40, RowSpan = 12 };

            return StyleItemsForVariableGridView(list, new List<ListItemStyle>() { style2 });
        }

        public static IList<IXmlSerializable> StyleItemsForVariableGridViewLastAudioPodcasts(IList<IXmlSerializable> list)
        {
            ListItemStyle style2 = new ListItemStyle() { ColumnSpan = 40, RowSpan = 12 };

            return StyleItemsForVariableGridView(list, new List<ListItemStyle>() { style2 });
        }

        /// <summary>
        /// Every item is 36 columns by 10 rows.
        /// </summary>
        public static IList<IXmlSerializable> StyleItemsForVariableGridViewPlayedSongs(IList<IXmlSerializable> list)
        {
            ListItemStyle style2 = new ListItemStyle() { ColumnSpan = 36, RowSpan = 10 };

            return StyleItemsForVariableGridView(list, new List<ListItemStyle>() { style2 });
        }

        /// <summary>
        /// The first two items are 35x48, which is double the height of the 35x24 used for the
        /// rest.
        /// </summary>
        public static IList<IXmlSerializable> StyleItemsForVariableGridViewShows(IList<IXmlSerializable> list)
        {
            ListItemStyle style1 = new ListItemStyle() { Index = 0, ColumnSpan = 35, RowSpan = 48 };
            ListItemStyle style2 = new ListItemStyle() { Index = 1, ColumnSpan = 35, RowSpan = 48 };
            ListItemStyle style3 = new ListItemStyle() { ColumnSpan = 35, RowSpan = 24 };

            return StyleItemsForVariableGridView(list, new List<ListItemStyle>() { style3, style2, style1 });
        }

        /// <summary>
        /// The sizes fall off by position: item 0 is 72x48, item 1 is 50x32, and every later item
        /// is 25x16.
        /// </summary>
        public static IList<IXmlSerializable> StyleItemsForVariableGridViewVideos(IList<IXmlSerializable> list)
        {
            ListItemStyle style1 = new ListItemStyle() { Index = 0, ColumnSpan = 72, RowSpan = 48 };
            ListItemStyle style2 = new ListItemStyle() { Index = 1, ColumnSpan = 50, RowSpan = 32 };
            ListItemStyle style3 = new ListItemStyle() { ColumnSpan = 25, RowSpan = 16 };

            return StyleItemsForVariableGridView(list, new List<ListItemStyle>() { style3, style2, style1 });
        }

        /// <summary>
        /// Only item 0 is enlarged, to 50x32; every other item is 25x16.
        /// </summary>
        public static IList<IXmlSerializable> StyleItemsForVariableGridViewVideosFirstMedium(IList<IXmlSerializable> list)
        {
            ListItemStyle style1 = new ListItemStyle() { Index = 0, ColumnSpan = 50, RowSpan = 32 };
            ListItemStyle style2 = new ListItemStyle() { ColumnSpan = 25, RowSpan = 16 };

            return StyleItemsForVariableGridView(list, new List<ListItemStyle>() { style2, style1 });
        }

        public static IList<IXmlSerializable> StyleItemsForVariableGridViewVideosAllSmall(IList<IXmlSerializable> list)
        {
            ListItemStyle style2 = new ListItemStyle() { ColumnSpan = 25, RowSpan = 16 };
            
            return StyleItemsForVariableGridView(list, new List<ListItemStyle>() { style2 });
        }

        /// <summary>
        /// Item 0 is 43x48 and every other item is 36x24.
        /// </summary>
        public static IList<IXmlSerializable> StyleItemsForVariableGridViewDestaqueFirstBig(IList<IXmlSerializable> list)
        {
            ListItemStyle style1 = new ListItemStyle() { Index = 0, ColumnSpan = 43, RowSpan = 48 };
            ListItemStyle style2 = new ListItemStyle() { ColumnSpan = 36, RowSpan = 24 };

            return StyleItemsForVariableGridView(list, new List<ListItemStyle>() { style2, style1});
        }

        /// <summary>
        /// A single catch-all rule, so every item is 36 columns by 51 rows.
        /// </summary>
        public static IList<IXmlSerializable> StyleItemsForVariableGridViewRubricas(IList<IXmlSerializable> list)
        {
            ListItemStyle style1 = new ListItemStyle() { ColumnSpan = 36, RowSpan = 51 };

            return StyleItemsForVariableGridView(list, new List<ListItemStyle>() { style1 });
        }

        /// <summary>
        /// Reads the format written by ConvertListToXml. Every child node of the root must be an
        /// element that carries an AssemblyQualifiedName attribute, and its first child node holds
        /// the item's own XML. The method returns a new list, in document order.
        /// </summary>
        public static IList<IXmlSerializable> ConvertXmlToList(string xml)
        {
            var root = XDocument.Parse(xml).Root;

            var list = new List<IXmlSerializable>();
            // Nodes() also returns text and comment nodes, and the cast below requires each node
            // to be an XElement.
            foreach (var itemNode in root.Nodes())
            {
                var item = (XElement)itemNode;
                var typeName = item.Attribute("AssemblyQualifiedName").Value;
                // Type.GetType needs a name that can be resolved from this code, which is why the
                // full assembly-qualified name is stored.
                var entityType = Type.GetType(typeName);
                // A type that resolves but does not implement IXmlSerializable is rejected here,
                // before any instance is created.
                if (entityType != null && !typeof(IXmlSerializable).GetTypeInfo().IsAssignableFrom(entityType.GetTypeInfo()))
                    throw new InvalidOperationException(string.Format("Type '{0}' does not implement IXmlSerializable.", typeName));

                // The resolved type needs a public parameterless constructor for
                // Activator.CreateInstance.
                var handle = Activator.CreateInstance(entityType);
                (handle as IXmlSerializable).LoadFromXml(item.FirstNode as XElement);
                list.Add(handle as IXmlSerializable);
            }

            return list;
        }

        /// <summary>
        /// Builds the XML by joining strings: a LISTHELPER_COLLECTION root that holds one
        /// ItemWrapper per item, in list order. An empty list gives just the open and close root
        /// tags.
        /// </summary>
        public static string ConvertListToXml(IList<IXmlSerializable> list)
        {
            string xmlList = "<LISTHELPER_COLLECTION>";
            foreach (IXmlSerializable item in list)
            {
                // The type name goes in a single-quoted attribute, and ConvertXmlToList reads it
                // back to choose which type to create.
                xmlList += string.Format("<ItemWrapper AssemblyQualifiedName='{0}'>", item.GetType().AssemblyQualifiedName);
                // The item's XML is inserted as written. ConvertXmlToList hands only the wrapper's
                // first child node to LoadFromXml, so this output is expected to be a single
                // element.
                xmlList += item.SerializeToXml();
                xmlList += "</ItemWrapper>";
            }
            xmlList += "</LISTHELPER_COLLECTION>";
            return xmlList;
        }

 
        /// <summary>
        /// Sets sizes by position without rules. Item 0 is 12 rows by 12 columns, item 1 is 8 rows
        /// by 6 columns, and every later item is 4 rows by 6 columns. The items are changed in
        /// place, and each must implement IResizableGridItem.
        /// </summary>
        public static IList<IXmlSerializable> StyleItemsForHomeViewGroup1(IList<IXmlSerializable> list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                var resizeable = list[i] as IResizableGridItem;

                if (i == 0)
                {
                    resizeable.RowSpan = 12;
                    resizeable.ColumnSpan = 12;
                }
                else if (i == 1)
                {
                    resizeable.RowSpan = 8;
                    resizeable.ColumnSpan = 6;
                }
                else
                {
                    resizeable.RowSpan = 4;
                    resizeable.ColumnSpan = 6;
                }

            }
            return list;
        }
    }
}
