/*
 * Holds string keys naming the app's screens. Each value is spelled exactly like its constant's
 * name, and no two values are equal, so a stored or logged value maps straight back to one
 * constant. As const fields, the values are compiled into every place that uses them.
 */
namespace Descubra.Droid.Constants
{
	/// <summary>
	/// The class has no access modifier, so it is internal and usable only inside this assembly.
	/// </summary>
	class Constants
	{
		/// <summary>
		/// Several sections have a base key plus variants, for example SCREEN_AGENDA with
		/// SCREEN_AGENDA_DETAILS, SCREEN_AGENDA_MAP and SCREEN_AGENDA_CALENDAR, giving each view of
		/// a section its own key.
		/// </summary>
		public const string SCREEN_EATERY_DETAILS = "SCREEN_EATERY_DETAILS";
		public const string SCREEN_EATERY_MAP = "SCREEN_EATERY_MAP";
		public const string SCREEN_INNS_DETAILS = "SCREEN_INNS_DETAILS";
		public const string SCREEN_INNS_MAP = "SCREEN_INNS_MAP";
		public const string SCREEN_GALLERY_DETAILS = "SCREEN_GALLERY_DETAILS";
		public const string SCREEN_AGENDA_DETAILS = "SCREEN_AGENDA_DETAILS";
		public const string SCREEN_AGENDA_MAP = "SCREEN_AGENDA_MAP";
		public const string SCREEN_AGENDA_CALENDAR = "SCREEN_AGENDA_CALENDAR";
		public const string SCREEN_AGENDA = "SCREEN_AGENDA";
		public const string SCREEN_GALLERY_MAP = "SCREEN_GALLERY_MAP";
		public const string SCREEN_INFORMATION = "SCREEN_INFORMATION";
		public const string SCREEN_PARISH = "SCREEN_PARISH";
		public const string SCREEN_SEARCH = "SCREEN_SEARCH";
		public const string SCREEN_MAP = "SCREEN_MAP";
		public const string SCREEN_HISTORY = "SCREEN_HISTORY";
		public const string SCREEN_CHARACTERIZATION = "SCREEN_CHARACTERIZATION";
		public const string SCREEN_MAIN = "SCREEN_MAIN";
		public const string SCREEN_GALLERY = "SCREEN_GALLERY";
		public const string SCREEN_LANGUAGE = "SCREEN_LANGUAGE";
		public const string SCREEN_FONTSIZE = "SCREEN_FONTSIZE";
		public const string SCREEN_OFFLINE_MODE = "SCREEN_OFFLINE_MODE";
		public const string SCREEN_EATERY = "SCREEN_EATERY";
		public const string SCREEN_INNS = "SCREEN_INNS";
		public const string SCREEN_ACTIVITIES = "SCREEN_ACTIVITIES";
		public const string SCREEN_SHOPPING = "SCREEN_SHOPPING";
		public const string SCREEN_ACTIVITY = "SCREEN_ACTIVITY";
		public const string SCREEN_SHOP = "SCREEN_SHOP";
		public const string SCREEN_INTERESTPOINT = "SCREEN_INTERESTPOINT";
		public const string SCREEN_INTERESTPOINT_MAP = "SCREEN_INTERESTPOINT_MAP";
		public const string SCREEN_SPONSOR = "SCREEN_SPONSOR";
		public const string SCREEN_HIGHLIGHTS = "SCREEN_HIGHLIGHTS";
		public const string SCREEN_HIGHLIGHT = "SCREEN_HIGHLIGHT";
		/// <summary>
		/// Values are compared as ordinary strings, so a new key must differ from every existing
		/// value.
		/// </summary>
		public const string SCREEN_EVENT_SCHEDULE = "SCREEN_EVENT_SCHEDULE";
	}
}
