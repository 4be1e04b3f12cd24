/*
 * Shows the agenda as a list, either for one day passed in the arguments as ticks or from today
 * onward, with an empty message when there are no events. Tapping an event opens its details
 * screen. OnCreateView turns the loading indicator on and sets the title, and OnViewCreated turns
 * the indicator off once the list is filled or the view has gone.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using Lorvolia.SD.PCL.Core.Management;
using Descubra.Core.Data;
using Descubra.Droid.Adapters;
using Android.App;
using Android.Content;
using Descubra.Droid.Managers;
using Descubra.Core.Managers;
using Lorvolia.SD.Win8.Data.Enums;
using Descubra.Data.Domain;
using System.Collections.Generic;
using System.Linq;
using Descubra.Droid.Model;
using Descubra.Droid.Utils;

namespace Descubra.Droid.Fragments
{
	public class AgendaFragment : ExtFragment
	{
		/// <summary>
		/// The day chosen by the caller; null means the agenda starts from today.
		/// </summary>
		private DateTime? _date;
		private IList<AgendaEventSummary> _agenda;

		public override View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
		{
			AndroidUtils.ShowLoading (true);

			this.Title = this.Resources.GetString (Resource.String.actionbar_agenda);
			ActionBarManager.Instance.SetActionBarText (this.Title);

			return inflater.Inflate (Resource.Layout.fragment_agenda, container, false);
		}

		public override async void OnViewCreated (View view, Bundle savedInstanceState) {
			base.OnViewCreated (view, savedInstanceState);

			// The Date argument holds DateTime ticks, so 0 gives no date, while the ticks of a
			// given midnight load that day. If Arguments is missing or the value is 0, _date stays
			// null.
			if (this.Arguments != null && this.Arguments.GetLong ("Date") != 0) {
				this._date = new DateTime (this.Arguments.GetLong ("Date"));
			}

			this.SetupToolbar ();

			var contentDataManager = DataManagerFactory.Create<ContentDataManager> ();

			// Without a date, the current day is the starting point and events from it onward are
			// requested. With a date, only that one day is requested. Both calls read the cache
			// first and then live data, in the current language.
			var date = DateTime.Now;
			if (this._date != null) {
				date = (DateTime)this._date;
				this._agenda = await LoadAsync (contentDataManager.GetAgendaEventsByDayAsync (date.Year, date.Month, date.Day, SettingsManager.Language, DataSourcePolicy.CacheOrLive));
			}
			else {
				this._agenda = await LoadAsync (contentDataManager.GetAgendaEventsFromDayAsync(date.Year, date.Month, date.Day, SettingsManager.Language, DataSourcePolicy.CacheOrLive));
			}
			// The view can be destroyed while the load awaits, and a null agenda leaves nothing to
			// show. Either way the indicator is turned off before leaving.
			if (this.View == null || this._agenda == null) {
				AndroidUtils.ShowLoading (false);
				return;
			}

			var agendaList = this.View.FindViewById<ListView> (Resource.Id.agendaList);
			var agendaText = this.View.FindViewById<TextView> (Resource.Id.emptyAgendaText);

			// An empty result hides the list and shows the empty message instead. A null result
			// has already returned above.
			if (this._agenda.Count > 0) {
				// The tap handler is attached only when there are rows to tap.
				agendaList.ItemClick += new System.EventHandler<AdapterView.ItemClickEventArgs> (this.AgendaListView_ItemClick);
				// The adapter receives a new list built by ToList from the loaded agenda.
				agendaList.Adapter = new AgendaAdapter (this, this._agenda.ToList(), this.Resources);

				agendaList.Visibility = Android.Views.ViewStates.Visible;
				agendaText.Visibility = Android.Views.ViewStates.Gone;
			} else {
				agendaList.Visibility = Android.Views.ViewStates.Gone;
				agendaText.Visibility = Android.Views.ViewStates.Visible;

				agendaText.Text = this.Resources.GetString (Resource.String.text_empty_message);
				agendaText.Typeface = AndroidUtils.GetHelvetica (Android.App.Application.Context, false);
			}

			AndroidUtils.ShowLoading (false);
		}

		private void AgendaListView_ItemClick (object sender, AdapterView.ItemClickEventArgs e) {
			// The row id reported by the adapter is used as the index into _agenda, so the
			// adapter's ids must equal list positions.
			var selectedAgendaEvent = this._agenda [((int)e.Id)];

            ScreenManager.Instance.ChangeScreen(new ChangeScreenEventArgs
            {
                Screen = "SCREEN_AGENDA_DETAILS",
                AgendaEventId = selectedAgendaEvent.Id
            });
		}

		/// <summary>
		/// On this screen only the agenda button is shown, and the idea and favorite entries are
		/// hidden.
		/// </summary>
		private void SetupToolbar() {
			ActionBarManager.Instance.SetVisible (Resource.Id.menu_idea, false);
			ActionBarManager.Instance.SetVisible (Resource.Id.button_agenda, true);
			ActionBarManager.Instance.SetVisible (Resource.Id.menu_favorite, false);
		}

		/// <summary>
		/// Returning here from another screen reapplies this toolbar, which that screen may have
		/// changed.
		/// </summary>
		public override void OnBackNavigation ()
		{
			base.OnBackNavigation ();
			this.SetupToolbar ();
		}
	}
}
