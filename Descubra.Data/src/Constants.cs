using System.Collections.Generic;

namespace Descubra.Data
{
	public static class Constants
	{
		/// <summary>
		/// Used to join parts of a key. Changing it makes keys already built with the old separator
		/// stop matching.
		/// </summary>
		public const char KEY_SEPARATOR = '_';

		#region App Constants
		/// <summary>
		/// A language code, separate from DEFAULT_LOCALE, which is "pt-PT". The two must be kept in
		/// step by hand.
		/// </summary>
		public const string DEFAULT_LANGUAGE = "pt";

		/// <summary>
		/// Base address of the service. The trailing slash lets relative paths be appended straight
		/// after it.
		/// </summary>
		public const string SERVICE_URL = "http://service.example/api/v1/";

		/// <summary>
		/// County default latitude
		/// </summary>
		public const double LATITUDE = 40.7729522;

		/// <summary>
		/// County default longitude
		/// </summary>
		public const double LONGITUDE = -7.0792232;

		/// <summary>
		/// Images download width
		/// </summary>
		public const int IMAGES_WIDTH = 600;

		/// <summary>
		/// Service auth user
		/// </summary>
		public const string SERVICE_USER = "SERVICE_USER_PLACEHOLDER";

		/// <summary>
		/// Service auth pass
		/// </summary>
		public const string SERVICE_PASS = "SERVICE_PASS_PLACEHOLDER";

		/// <summary>
		/// Concelho de teldalia color
		/// hex: #275EAA
		/// </summary>
		public const string COUNTY_COLOR_HEX = "#275EAA";
		/// <summary>
		/// These must match COUNTY_COLOR_HEX: 0x27 is 39, 0x5E is 94 and 0xAA is 170. Update all
		/// four together.
		/// </summary>
		public const int COUNTY_COLOR_R = 39;
		public const int COUNTY_COLOR_G = 94;
		public const int COUNTY_COLOR_B = 170;

		#region Concelho Teldalia

		/// <summary>
		/// Concelho name
		/// </summary>
		public const string CountyName = "teldalia";
		/// <summary>
		/// Kept apart from CountyName so that each casing is a compile-time constant.
		/// </summary>
		public const string CountyNameP = "Teldalia"; // title case
		public const string CountyNameU = "TELDALIA"; // upper case

		/// <summary>
		/// Name font sizes for win phone, ios, droid
		/// </summary>
		public const int CountyNameFontSizeWP = 96;
		/// <summary>
		/// All three platforms use 96 for now. Each can be tuned on its own.
		/// </summary>
		public const int CountyNameFontSizeIOS = 96;
		public const int CountyNameFontSizeDROID = 96;

		#endregion

		/// <summary>
		/// Default locale
		/// </summary>
		public const string DEFAULT_LOCALE = "pt-PT";

		/// <summary>
		/// All supported languages of the app
		/// AS KEY - LANGUAGE LOCALE
		/// AS VALUE - LANGUAGE NAME
		/// </summary>
		public static Dictionary<string, string> SUPPORTED_LANGUAGES = new Dictionary<string, string>()
		{
			{ DEFAULT_LOCALE, "Português" },
			{ "en-US", "English" }
		};

		/// <summary>
		/// This is a const, so its value is built into every assembly that reads it. Those
		/// assemblies must be rebuilt after a change.
		/// </summary>
		public const bool IsAggregator = false;
		#endregion
	}
}
