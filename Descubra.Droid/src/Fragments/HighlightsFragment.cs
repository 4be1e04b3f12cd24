/*
 * Lists the highlights for the current language in a RecyclerView and opens a highlight's detail
 * screen when a row is tapped. OnCreateView turns on the loading indicator and inflates the
 * layout. OnViewCreated awaits the list, then either wires the RecyclerView with a layout manager,
 * divider and adapter, or shows a zero-results message. Taps arrive from the adapter as a
 * position, which indexes back into Highlights.
 */
using Lorvolia.SD.PCL.Core.Management;
using Lorvolia.SD.Win8.Data.Enums;
using Android.Graphics;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using Descubra.Core;
using Descubra.Core.Data;
using Descubra.Core.Managers;
using Descubra.Data.Domain;
using Descubra.Droid.Adapters;
using Descubra.Droid.Managers;
using Descubra.Droid.Model;
using Descubra.Droid.Utils;
using Java.Lang;
using Square.Picasso;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Descubra.Droid.Fragments
{
    public class HighlightsFragment : ExtFragment
    {
        /// <summary>
        /// Set by the load in OnViewCreated. The adapter gets a ToList copy in the same order,
        /// which is what lets ItemClick look up a row by position here.
        /// </summary>
        public IList<Highlight> Highlights { get; set; }

        private RecyclerView highlightsList;
        private HighlightsAdapter highlightsAdapter;
        private RecyclerView.LayoutManager highlightsLayoutManager;

        public override View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            AndroidUtils.ShowLoading(true);

            Title = Resources.GetString(Resource.String.TitleDetaqueClick);
            ActionBarManager.Instance.SetActionBarText(Title);

            return inflater.Inflate(Resource.Layout.Highlights, container, false);
        }

        public override async void OnViewCreated(Android.Views.View view, Android.OS.Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // The toolbar is set before the await, so the hidden actions already apply while the
            // list loads.
            SetupToolbar();

            Highlights = await LoadAsync(DataManagerFactory.Create<ContentDataManager>().GetHighlightsAsync(SettingsManager.Language, DataSourcePolicy.Auto));

            // View is null if the fragment lost its view during the load, and a null list means
            // nothing came back; both cases just hide the loading indicator.
            if (View == null || Highlights == null)
            {
                AndroidUtils.ShowLoading(false);
                return;
            }

            highlightsList = View.FindViewById<RecyclerView>(Resource.Id.highlightsList);
            TextView zeroLayout = View.FindViewById<TextView>(Resource.Id.zeroLayout);
            // An empty list shows the zero-results text in place of the RecyclerView.
            if (Highlights.Count > 0)
            {
                highlightsLayoutManager = new LinearLayoutManager(Activity);
                highlightsList.SetLayoutManager(highlightsLayoutManager);
                highlightsList.AddItemDecoration(new DividerItemDecoration(Activity));

                highlightsAdapter = new HighlightsAdapter(Highlights.ToList());
                highlightsAdapter.ItemClick += ItemClick;

                highlightsList.SetAdapter(highlightsAdapter);

                highlightsList.Visibility = ViewStates.Visible;
                zeroLayout.Visibility = ViewStates.Gone;
            }
            else
            {
                highlightsList.Visibility = ViewStates.Gone;
                zeroLayout.Visibility = ViewStates.Visible;
                zeroLayout.Text = Resources.GetString(Resource.String.HighlightsZeroResults);
                zeroLayout.Typeface = AndroidUtils.GetHelvetica(Android.App.Application.Context, false);
            }

            AndroidUtils.ShowLoading(false);
        }

        /// <summary>
        /// e is the tapped row's position; e.g. 2 opens the detail screen for the third highlight,
        /// passing its Id.
        /// </summary>
        private void ItemClick(object sender, int e)
        {
            Descubra.Data.Domain.Highlight highlight = Highlights[e];
            ScreenManager.Instance.ChangeScreen(new ChangeScreenEventArgs()
            {
                Screen = "SCREEN_HIGHLIGHT", Id = highlight.Id
            });
        }

        /// <summary>
        /// Hides the home, menu and map actions; unlike the detail screen, this sets no share URL.
        /// </summary>
        private void SetupToolbar()
        {
            // Home
            ActionBarManager.Instance.SetVisible(Resource.Id.graphic_action_home, false);

            // Menu
            ActionBarManager.Instance.SetVisible(Resource.Id.graphic_action_menu, false);

            // Map
            ActionBarManager.Instance.SetVisible(Resource.Id.graphic_action_map, false);
        }

        /// <summary>
        /// Reapplies the hidden toolbar actions when back navigation returns here.
        /// </summary>
        public override void OnBackNavigation()
        {
            base.OnBackNavigation();

            SetupToolbar();
        }
    }
}
