/*
 * Shows a month calendar grid of agenda events, with month and year spinners choosing the month,
 * and opens the agenda for a tapped day that has events. OnViewCreated loads the days with events
 * for today's month and hands them to a GridClass layout listener. That listener builds the first
 * CalendarAdapter only once the grid has been measured, because the adapter takes the grid's
 * measured width. The spinner handlers and the click handler share the _currentDay, _currentMonth
 * and _currentYear fields. Each spinner change reloads the event days for the chosen month and
 * replaces the adapter, and a tap builds its date from these fields.
 */
using Lorvolia.SD.PCL.Core.Management;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Descubra.Core.Data;
using Descubra.Core.Managers;
using Descubra.Data.Domain;
using Descubra.Droid.Adapters;
using Descubra.Droid.Managers;
using Descubra.Droid.Model;
using Descubra.Droid.Utils;
using System;
using System.Collections.Generic;
using System.Globalization;
using View = Android.Views.View;

namespace Descubra.Droid.Fragments
{
    public class AgendaCalendarFragment : ExtFragment
    {
        /// <summary>
        /// The selected day, month and year. The month spinner stores its zero-based position in
        /// _currentMonth, so every DateTime built from it adds one. OnViewCreated first stores
        /// today's one-based month there for its initial load.
        /// </summary>
        int _currentDay;
        int _currentMonth;
        int _currentYear;

        /// <summary>
        /// Ticks of midnight on the selected date; with _currentMonth 0 the month passed to
        /// DateTime is 1. The DateTime constructor throws if _currentDay does not exist in that
        /// month.
        /// </summary>
        public long Date
        {
            get { return new DateTime(_currentYear, _currentMonth + 1, _currentDay).Date.Ticks; }
        }

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Hidden again on the early return in OnViewCreated, or by the spinner handlers once
            // their loads finish.
            AndroidUtils.ShowLoading(true);
            Title = this.Resources.GetString(Resource.String.fragment_title_agenda);

            ActionBarManager.Instance.SetActionBarText(Title);

            return inflater.Inflate(Resource.Layout.fragment_agenda_calendar, container, false);
        }

        public override async void OnViewCreated(View view, Android.OS.Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            SetupToolbar();

            // Today fills all three fields before the first load.
            var today = DateTime.Now;

            _currentDay = today.Day;
            _currentMonth = today.Month;
            _currentYear = today.Year;

            var dataManager = DataManagerFactory.Create<ContentDataManager>();
            var dataSourcePolicy = Lorvolia.SD.Win8.Data.Enums.DataSourcePolicy.Any;

            // Uses the one-based month from today; the loop below turns each returned day number
            // into a date of that month.
            // A failed load shows the month without event days.
            var agendaEventsSummariesDates = await LoadAsync(dataManager.GetAgendaEventsDaysByMonthAsync(_currentYear, _currentMonth, SettingsManager.Language, dataSourcePolicy)) ?? new List<int>();

            // The await can finish after the fragment's view has gone; in that case nothing is
            // built.
            if (View == null)
            {
                AndroidUtils.ShowLoading(false);
                return;
            }

            var data = new List<DateTime>();

            foreach (var dateDay in agendaEventsSummariesDates)
            {
                data.Add(new DateTime(_currentYear, _currentMonth, dateDay));
            }

            var gridView = View.FindViewById<GridView>(Resource.Id.calendarGridView);
            gridView.ItemClick += gridView_ItemClick;

            // The adapter needs the grid's MeasuredWidth, which is only set after layout. Its
            // creation is therefore left to a GridClass listener that runs on the next global
            // layout.
            gridView.ViewTreeObserver.AddOnGlobalLayoutListener(new GridClass(View.Context, gridView, data));

            // set monthValues
            var monthArr = DateTimeFormatInfo.CurrentInfo.MonthNames;
            // MonthNames has thirteen entries, the last one empty for twelve-month calendars.
            // Dropping it leaves twelve names, so a spinner position equals the zero-based month.
            Array.Resize(ref monthArr, monthArr.Length - 1);

            var monthSpinner = this.View.FindViewById<Spinner>(Resource.Id.monthSpinner);

            var monthAdapter = new ArrayAdapter<string>(View.Context, Resource.Layout.agenda_spinner_text, monthArr);
            // The handler is attached before SetSelection, so the selection set below can reach it
            // and load that month.
            monthSpinner.ItemSelected += monthSpinner_ItemSelected;
            monthSpinner.Adapter = monthAdapter;
            monthSpinner.SetSelection(today.Month - 1);

            // set yearValues
            var arr = new string[6];
            var arrI = 0;
            // Six years, from three before the current year to two after it. The current year sits
            // at index 3, which yearSpinner_ItemSelected relies on when it turns a position back
            // into a year.
            for (int i = today.Year - 3; i < today.Year + 3; i++)
            {
                arr[arrI] = i.ToString();
                arrI++;
            }

            var yearSpinner = this.View.FindViewById<Spinner>(Resource.Id.yearSpinner);

            var yearAdapter = new ArrayAdapter<string>(View.Context, Resource.Layout.agenda_year_spinner_text, arr);
            yearSpinner.ItemSelected += yearSpinner_ItemSelected;
            yearSpinner.Adapter = yearAdapter;
            // Finds the current year's entry at index 3, so the spinner starts on it.
            var yearPosition = yearAdapter.GetPosition(today.Year.ToString());

            yearSpinner.SetSelection(yearPosition);
        }

        /// <summary>
        /// Opens the agenda for the tapped day, but only when the data manager returns events for
        /// that day.
        /// </summary>
        async void gridView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            try
            {
                // Positions 0 to 6 are ignored; for any later cell, the adapter item is taken as
                // the day number of the selected month and year.
                if (e.Position > 6)
                {
                    AndroidUtils.ShowLoading(true);
                    var gridView = View.FindViewById<GridView>(Resource.Id.calendarGridView);

                    // The item is converted to an int and kept as the selected day, so Date and
                    // the screen change below both use it.
                    _currentDay = Convert.ToInt32((gridView.Adapter as CalendarAdapter).GetItem(e.Position));

                    var dataManager = DataManagerFactory.Create<ContentDataManager>();
                    // _currentMonth is zero-based, so one is added; position 4 with day 12 asks
                    // for day 12 of month 5.
                    var selectedDay = new DateTime(_currentYear, _currentMonth + 1, _currentDay);
                    var dataSourcePolicy = Lorvolia.SD.Win8.Data.Enums.DataSourcePolicy.Any;
                    // This call is awaited directly, not through LoadAsync, so an exception from
                    // it is handled by the catch below.
                    var events = await dataManager.GetAgendaEventsByDayAsync(selectedDay.Year, selectedDay.Month, selectedDay.Day, SettingsManager.Language, dataSourcePolicy);

                    // A day without events, or a screen left while loading, does nothing except hide
                    // the loading indicator.
                    if (View == null || events.Count == 0)
                    {
                        AndroidUtils.ShowLoading(false);
                        return;
                    }

                    // The handler is removed so further taps on this grid start no more loads. The
                    // back stack is then popped synchronously, before the agenda screen is
                    // requested with the day's ticks.
                    gridView.ItemClick -= gridView_ItemClick;
                    FragmentManager.PopBackStackImmediate();

                    ScreenManager.Instance.ChangeScreen(new ChangeScreenEventArgs
                    {
                        Screen = "SCREEN_AGENDA",
                        Date = new DateTime(_currentYear, _currentMonth + 1, _currentDay).Ticks
                    });

                    AndroidUtils.ShowLoading(false);
                }
            }
            catch (Exception ex)
            {
                // A failure, such as a load error, is written to the console; the loading
                // indicator is hidden and the user is told.
                System.Console.WriteLine(ex.Message);
                AndroidUtils.ShowLoading(false);
                AndroidUtils.ShowTurnOnInternetDialog();
            }
        }

        /// <summary>
        /// Stores the zero-based position as the month, then loads and shows that month's event
        /// days. month and year are copied before the await so the check after it can tell whether
        /// another selection changed the fields in the meantime.
        /// </summary>
        async void monthSpinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            _currentMonth = e.Position;
            var month = _currentMonth;
            var year = _currentYear;

            var gridView = View.FindViewById<GridView>(Resource.Id.calendarGridView);

            var dataManager = DataManagerFactory.Create<ContentDataManager>();
            var dataSourcePolicy = Lorvolia.SD.Win8.Data.Enums.DataSourcePolicy.Any;

            // The request takes a one-based month, hence _currentMonth + 1; position 0 asks for
            // month 1.
            AndroidUtils.ShowLoading(true);
            // A failed load shows the month without event days.
            var agendaEventsSummariesDates = await LoadAsync(dataManager.GetAgendaEventsDaysByMonthAsync(_currentYear, _currentMonth + 1, SettingsManager.Language, dataSourcePolicy)) ?? new List<int>();
            AndroidUtils.ShowLoading(false);

            // Nothing is shown when the screen was left, or when a later selection loads another
            // month.
            if (View == null || month != _currentMonth || year != _currentYear)
            {
                return;
            }

            var data = new List<DateTime>();

            foreach (var dateDay in agendaEventsSummariesDates)
            {
                data.Add(new DateTime(_currentYear, _currentMonth + 1, dateDay));
            }

            // The adapter gets the zero-based month and the grid's current measured width. It
            // replaces the adapter set by GridClass or by an earlier selection.
            gridView.Adapter = new CalendarAdapter(View.Context, _currentMonth, _currentYear, gridView.MeasuredWidth, data);
        }

        /// <summary>
        /// Same flow as the month handler, with the year coming from the spinner position.
        /// </summary>
        async void yearSpinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            // Matches the array built in OnViewCreated: position 0 is three years before the
            // current year, and position 5 is two years after it.
            _currentYear = DateTime.Now.Year - 3 + e.Position;
            var month = _currentMonth;
            var year = _currentYear;

            var gridView = View.FindViewById<GridView>(Resource.Id.calendarGridView);

            var dataManager = DataManagerFactory.Create<ContentDataManager>();
            var dataSourcePolicy = Lorvolia.SD.Win8.Data.Enums.DataSourcePolicy.Any;

            AndroidUtils.ShowLoading(true);
            // A failed load shows the month without event days.
            var agendaEventsSummariesDates = await LoadAsync(dataManager.GetAgendaEventsDaysByMonthAsync(_currentYear, _currentMonth + 1, SettingsManager.Language, dataSourcePolicy)) ?? new List<int>();
            AndroidUtils.ShowLoading(false);

            // Nothing is shown when the screen was left, or when a later selection loads another
            // month.
            if (View == null || month != _currentMonth || year != _currentYear)
            {
                return;
            }

            var data = new List<DateTime>();

            foreach (var dateDay in agendaEventsSummariesDates)
            {
                data.Add(new DateTime(_currentYear, _currentMonth + 1, dateDay));
            }

            gridView.Adapter = new CalendarAdapter(View.Context, _currentMonth, _currentYear, gridView.MeasuredWidth, data);
        }

        /// <summary>
        /// Hides the home, search and settings items while the calendar is shown; OnBackNavigation
        /// applies this again when the user returns here.
        /// </summary>
        private void SetupToolbar()
        {
            ActionBarManager.Instance.SetVisible(Resource.Id.homeActionBarItem, false);
            ActionBarManager.Instance.SetVisible(Resource.Id.searchActionBarItem, false);
            ActionBarManager.Instance.SetVisible(Resource.Id.settingsActionBarItem, false);
        }

        public override void OnBackNavigation()
        {
            base.OnBackNavigation();

            this.SetupToolbar();
        }
    }

    /// <summary>
    /// One-shot layout listener that gives the grid its first CalendarAdapter once the grid has a
    /// measured width.
    /// </summary>
    public class GridClass : Java.Lang.Object, ViewTreeObserver.IOnGlobalLayoutListener
    {
        Context _context = null;
        GridView _gridView;
        /// <summary>
        /// Event dates passed in from OnViewCreated for the month loaded there.
        /// </summary>
        List<DateTime> _data;

        public GridClass(Context context, GridView gridView, List<DateTime> data)
        {
            _gridView = gridView;
            _context = context;
            _data = data;
        }

        #region IOnGlobalLayoutListener implementation

        /// <summary>
        /// Removes itself first, so later layout passes cannot replace an adapter set by the
        /// spinners. The month is DateTime.Now.Month - 1, the zero-based form CalendarAdapter gets
        /// elsewhere, taken from the clock rather than from the fragment's fields.
        /// </summary>
        public void OnGlobalLayout()
        {
            var now = DateTime.Now;

            _gridView.ViewTreeObserver.RemoveGlobalOnLayoutListener(this);
            _gridView.Adapter = new CalendarAdapter(_context, now.Month - 1, now.Year, _gridView.MeasuredWidth, _data);
        }
        #endregion
    }
}
