/*
 * Shows the schedule of one agenda event. The event id comes from the "AgendaEventId" argument.
 * OnViewCreated awaits the event detail in the current language and, when it has schedule entries,
 * binds them to a ListView. Clicking an item passes the event and the chosen entry to
 * IntentManager.AddAppointment.
 */
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Descubra.Core.Data;
using Descubra.Data.Domain;
using Descubra.Droid.Adapters;
using Descubra.Droid.Managers;
using Descubra.Droid.UserControls;
using Descubra.Droid.Utils;
using Lorvolia.SD.PCL.Core.Management;
using Lorvolia.SD.Win8.Data.Enums;

namespace Descubra.Droid.Fragments
{
    public class EventScheduleFragment : ExtFragment
    {
        #region Private Members

        private int _agendaEventId;
        private AgendaEventDetail _agendaEvent;

        #endregion

        #region Properties

        /// <summary>
        /// These are plain wrappers over the fields. OnCreateView sets the id and OnViewCreated
        /// sets the loaded event.
        /// </summary>
        public int AgendaEventId
        {
            get { return _agendaEventId; }
            set { _agendaEventId = value; }
        }

        public AgendaEventDetail AgendaEvent
        {
            get { return _agendaEvent; }
            set { _agendaEvent = value; }
        }

        #endregion

        #region Public Methods & Overrides

        public override View OnCreateView(
            LayoutInflater inflater,
            ViewGroup container,
            Bundle savedInstanceState)
        {
            Utils.AndroidUtils.ShowLoading(true);
            Title = Resources.GetString(Resource.String.menu_agenda);
            ActionBarManager.Instance.SetActionBarText(Title);

            AgendaEventId = Arguments.GetInt("AgendaEventId");            

            return inflater.Inflate(Resource.Layout.EventScheduleLayout, container, false);
        }

        public async override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            var dataManager = DataManagerFactory.Create<ContentDataManager>();
            AgendaEvent = await LoadAsync(dataManager.GetAgendaEventAsync(AgendaEventId, SettingsManager.Language));
            // This covers both a view destroyed during the wait and a null result. Only the
            // loading indicator is hidden.
            if (View == null || AgendaEvent == null)
            {
                Utils.AndroidUtils.ShowLoading(false);
                return;
            }

            var eventScheduleList = view.FindViewById<ListView>(Resource.Id.eventScheduleList);

            // With a null or empty schedule, no adapter or click handler is attached, so the list
            // shows nothing.
            if (AgendaEvent.EventSchedule != null && AgendaEvent.EventSchedule.Count > 0)
            {
                eventScheduleList.ItemClick += eventScheduleList_ItemClick;
                // The adapter receives the fragment itself and its Resources along with the
                // entries.
                eventScheduleList.Adapter = new EventScheduleAdapter(this, AgendaEvent.EventSchedule, Resources);
            }

            Utils.AndroidUtils.ShowLoading(false);
        }

        #endregion

        #region Events

        void eventScheduleList_ItemClick (object sender, AdapterView.ItemClickEventArgs e)
        {
            // The entry is chosen by the clicked item's Id from the click args, cast to int, not
            // by its position argument.
            var eventSchedule = AgendaEvent.EventSchedule[(int)e.Id];

            // The whole event is passed together with the chosen entry.
            IntentManager.AddAppointment(View.Context, AgendaEvent, eventSchedule);
        }

        #endregion
    }
}
