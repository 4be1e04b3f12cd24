/*
 * Lets the user pick the app language from a spinner and, when the choice changes, saves it and
 * reloads language-dependent data. OnViewCreated fills the spinner with the display values of
 * Constants.SUPPORTED_LANGUAGES and selects the saved language. The selection handler maps a
 * position back to the key at the same index. lastSpinnerIndex separates the first selection event
 * from a real change. Only a real change reloads social networks, parishes and menu items into
 * MenuManager, clears the map caches and rebuilds the settings menu.
 */
using Lorvolia.SD.PCL.Core.Management;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Descubra.Core.Data;
using Descubra.Core.Helpers;
using Descubra.Core.Managers;
using Descubra.Data;
using Descubra.Data.Domain;
using Descubra.Droid.Managers;
using Descubra.Droid.Utils;
using PCLStorage;
using Square.Picasso;
using System;
using System.Linq;

namespace Descubra.Droid.Fragments
{
    using Constants = Descubra.Data.Constants;
    public class LanguageFragment : ExtFragment
    {
        /// <summary>
        /// Set to true after a real language change; nothing in this fragment resets it.
        /// </summary>
        public bool changedLanguage = false;

        /// <summary>
        /// Position of the last selection; it stays at -1 until the first ItemSelected event, which
        /// only records it.
        /// </summary>
        public int lastSpinnerIndex = -1;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            AndroidUtils.ShowLoading(true);
            Title = this.Resources.GetString(Resource.String.language_name);

            ActionBarManager.Instance.SetActionBarText(Title);

            return inflater.Inflate(Resource.Layout.fragment_language, container, false);
        }

        public override void OnViewCreated(View view, Android.OS.Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            SetupToolbar();

            //get our spinner
            Spinner spinner = View.FindViewById<Spinner>(Resource.Id.languageSpinner);

            //get values
            var languageValues = Constants.SUPPORTED_LANGUAGES.Values.ToArray();
            //create adapter
            var languageAdapter = new ArrayAdapter(View.Context, Android.Resource.Layout.SimpleSpinnerItem, languageValues);
            //set adapter
            spinner.Adapter = languageAdapter;

            //set index
            var selectedLanguageIndex = Array.IndexOf<string>(Constants.SUPPORTED_LANGUAGES.Keys.ToArray(), SettingsManager.Language);

            //set handlers
            spinner.ItemSelected += languageSpinner_ItemSelected;
            // The handler is attached before the selection is set, so this selection also reaches
            // it. It re-saves the same language and records lastSpinnerIndex.
            spinner.SetSelection(selectedLanguageIndex);

            AndroidUtils.ShowLoading(false);
        }

        private async void languageSpinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            Spinner spinner = (Spinner)sender;

            var languages = Constants.SUPPORTED_LANGUAGES.Keys.ToArray();
            // Saved on every selection, including the first, before the change check below.
            SettingsManager.SaveLanguage(languages[e.Position], Resources);

            // A reload happens only when an earlier position exists and differs from the current
            // one.
            if (lastSpinnerIndex != -1 && lastSpinnerIndex != spinner.SelectedItemPosition)
            {
                // The title is read again after SaveLanguage has been given these Resources.
                this.Title = this.Resources.GetString(Resource.String.language_name);
                ActionBarManager.Instance.SetActionBarText(Title);

                this.changedLanguage = true;

                var dataManager = DataManagerFactory.Create<ContentDataManager>();
                var dataSourcePolicy = Lorvolia.SD.Win8.Data.Enums.DataSourcePolicy.Any;
                // All three requests start before any is awaited, so they run together. They are
                // awaited in order, so an exception from one leaves the later MenuManager fields
                // unassigned.
                var socialNetworksTask = dataManager.GetSocialNetworksAsync(dataSourcePolicy);
                var parishesTask = dataManager.GetParishesAsync(SettingsManager.Language, dataSourcePolicy);
                var dynamicMenuItemsTask = dataManager.GetMenuAsync(SettingsManager.Language, dataSourcePolicy);

                try
                {
                    MenuManager.Instance.SocialNetworks = await socialNetworksTask;
                    MenuManager.Instance.Parishes = await parishesTask;
                    MenuManager.Instance.DynamicMenuItems = await dynamicMenuItemsTask;
                }
                catch (Exception)
                {
                    // A failed load keeps the menus as they were, and the user is told.
                    AndroidUtils.ShowTurnOnInternetDialog();
                }

                // Cleared whether or not the loads above succeeded.
                SimpleMapManagement.Instance.Landmarks = null;
                SimpleMapManagement.Instance.Filters = null;
                SimpleMapManagement.Instance.MarkersBitmaps = null;

                MenuManager.Instance.RefreshSettingsMenu();
                MenuManager.Instance.SetSettingsMenu();
            }
            // Recorded after the comparison above, so the next event is compared with this
            // position.
            lastSpinnerIndex = e.Position;
        }

        private void SetupToolbar()
        {
            ActionBarManager.Instance.SetVisible(Resource.Id.homeActionBarItem, false);
            ActionBarManager.Instance.SetVisible(Resource.Id.searchActionBarItem, false);
            ActionBarManager.Instance.SetVisible(Resource.Id.settingsActionBarItem, false);
        }

        public override void OnBackNavigation()
        {
            base.OnBackNavigation();
            SetupToolbar();
        }
    }
}
