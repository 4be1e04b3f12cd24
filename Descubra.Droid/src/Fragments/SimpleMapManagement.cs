/*
 * Process-wide cache of map landmarks, map filters and scaled pin bitmaps, keyed by icon URL.
 * Every MapsFragment shares it, so data loads and icon downloads happen only while the cache is
 * empty.
 */
using System.Collections.Generic;

using Android.Graphics;

using Descubra.Data.Domain;

namespace Descubra.Droid.Fragments
{
	public class SimpleMapManagement
	{
		static readonly object syncRoot = new object();
		static volatile SimpleMapManagement instance;

		public Dictionary<string, Bitmap> MarkersBitmaps;
		public List<Landmark> Landmarks { get; set; }
		public List<MapFilter> Filters { get; set; }


		public static SimpleMapManagement Instance
		{
			get
			{
				if (instance == null)
				{
					lock (syncRoot)
					{
						// The first instance starts with an empty bitmap dictionary. MapsFragment
						// replaces that dictionary when it loads landmarks.
						instance = new SimpleMapManagement { MarkersBitmaps = new Dictionary<string, Bitmap>() };
					}
				}
				return instance;
			}
		}
	}
}
