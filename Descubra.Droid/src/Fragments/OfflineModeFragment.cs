/*
 * Drives the offline-mode settings screen: a switch toggles OfflineManager.OfflineMode, a button
 * starts a content download, and two progress bars follow that download. Widget updates come from
 * the singleton's PropertyChanged events, subscribed in OnCreateView, where each property name
 * maps to the widget it refreshes. OnViewCreated sets the initial state from the manager and wires
 * the switch, the download button and the cancel button. Turning offline mode on with no earlier
 * download starts one at once if the network is connected; otherwise the mode is turned back off.
 * Every download runs through UpdateContentKeepingScreenOnAsync.
 */
using System.ComponentModel;
using Android.OS;
using Android.Views;
using Android.Widget;
using Descubra.Core;
using Descubra.Core.Managers;
using Descubra.Droid.Managers;
using Descubra.Droid.Utils;
using System;
using Android.Content;

namespace Descubra.Droid.Fragments
{
    public class OfflineModeFragment : ExtFragment
    {
        /// <summary>
        /// Every use of OfflineManager in this class reaches the one shared instance, so its state
        /// outlives this fragment.
        /// </summary>
        public OfflineManager OfflineManager
        {
            get { return OfflineManager.Instance; }
        }

        private Switch _offlineModeSwitch;
        private Button _downloadContentButton;
        private TextView _lastUpdateTextView;
        private LinearLayout _downloadingContentLinearView;
        private TextView _minorTextView;
        private ProgressBar _minorProgressBar;
        private TextView _majorTextView;
        private ProgressBar _majorProgressBar;
        private Button _cancelButton;

        public override View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            AndroidUtils.ShowLoading(true);

            Title = Resources.GetString(Resource.String.OfflineModeTitle);
            ActionBarManager.Instance.SetActionBarText(Title);

            // The handler updates widgets through the view properties below, which need View to be
            // set.
            OfflineManager.PropertyChanged += OfflineManager_PropertyChanged;

            return inflater.Inflate(Resource.Layout.Offline, container, false);
        }

        /// <summary>
        /// Each branch matches one property name and copies that value to its widget; any other
        /// name is ignored.
        /// </summary>
        private async void OfflineManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "OfflineMode")
            {
                // Keeps the switch in step when the mode changes from code, e.g. when it is turned
                // back off below. If Checked changes, CheckedChange fires and writes the same
                // value back to the manager.
                OfflineModeSwitch.Checked = OfflineManager.OfflineMode;

                // Button
                DownloadContentButton.Visibility = OfflineManager.OfflineMode ? ViewStates.Visible : ViewStates.Gone;

                // Download
                if (OfflineManager.OfflineMode)
                {
                    // A download starts automatically only when there has never been one; if there
                    // was an earlier download, turning the mode on starts nothing.
                    if (OfflineManager.LastUpdate == null)
                    {
                        // Only download if it is online
                        if (Utils.AndroidUtils.IsNetworkConnected(Activity))
                        {
                            await UpdateContentKeepingScreenOnAsync();
                        }
                        else
                        {
                            AndroidUtils.ShowTurnOnInternetDialog();
                            // Setting the mode back to false raises another OfflineMode event,
                            // which unchecks the switch and hides the download button.
                            OfflineManager.OfflineMode = false;
                        }
                    }
                }
            }
            else if (e.PropertyName == "Updating")
            {
                // While updating, the button is disabled and the progress area takes the place of
                // the last-update text; both flip back when Updating turns false.
                DownloadContentButton.Enabled = !OfflineManager.Updating;
                LastUpdateTextView.Visibility = !OfflineManager.Updating ? ViewStates.Visible : ViewStates.Gone;
                DownloadingContentLinearView.Visibility = OfflineManager.Updating ? ViewStates.Visible : ViewStates.Gone;
            }
            else if (e.PropertyName == "MinorPercentage")
            {
                // The percentage is shown exactly as the manager supplies it.
                MinorTextView.Text = OfflineManager.MinorPercentage;
            }
            else if (e.PropertyName == "MinorSteps")
            {
                // Maximum and current step arrive as separate events, so each one sets only its
                // own part of the bar.
                MinorProgressBar.Max = OfflineManager.MinorSteps;
            }
            else if (e.PropertyName == "CurrentMinorStep")
            {
                MinorProgressBar.Progress = OfflineManager.CurrentMinorStep;
            }
            else if (e.PropertyName == "MajorPercentage")
            {
                MajorTextView.Text = OfflineManager.MajorPercentage;
            }
            else if (e.PropertyName == "MajorSteps")
            {
                MajorProgressBar.Max = OfflineManager.MajorSteps;
            }
            else if (e.PropertyName == "CurrentMajorStep")
            {
                MajorProgressBar.Progress = OfflineManager.CurrentMajorStep;
            }
            else if (e.PropertyName == "LastUpdate")
            {
                // A null LastUpdate means nothing has been downloaded yet, so the no-contents
                // label is shown.
                if (OfflineManager.LastUpdate == null)
                {
                    LastUpdateTextView.Text = "Última transferência: Sem conteúdos";
                }
                else
                {
                    LastUpdateTextView.Text = "Última transferência: " + OfflineManager.LastUpdate;
                }
            }
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            SetupToolbar();

            // The switch is set before its handler is attached, so this initial value is not
            // written back to the manager.
            OfflineModeSwitch.Checked = OfflineManager.OfflineMode;
            OfflineModeSwitch.CheckedChange += (sender, e) =>
            {
                // Only writes the manager; the OfflineMode event that follows does the UI work,
                // including any automatic first download.
                OfflineManager.OfflineMode = e.IsChecked;
            };

            DownloadContentButton.Visibility = OfflineManager.OfflineMode ? ViewStates.Visible : ViewStates.Gone;
            DownloadContentButton.Enabled = !OfflineManager.Updating;
            // While the button is shown, a download can start whether or not there was an earlier
            // one, but only with a network connection.
            DownloadContentButton.Click += async (sender, e) =>
            {
                // Only download if it is online
                if (Utils.AndroidUtils.IsNetworkConnected(Activity))
                {
                    await UpdateContentKeepingScreenOnAsync();
                }
                else
                {
                    AndroidUtils.ShowTurnOnInternetDialog();
                }
            };

            LastUpdateTextView.Visibility = !OfflineManager.Updating ? ViewStates.Visible : ViewStates.Gone;
            DownloadingContentLinearView.Visibility = OfflineManager.Updating ? ViewStates.Visible : ViewStates.Gone;

            // The major bar starts at 5 steps here; a later MajorSteps event replaces that
            // maximum.
            MajorProgressBar.Max = 5;
            CancelButton.Click += cancelButton_Click;
            if (OfflineManager.LastUpdate == null)
            {
                LastUpdateTextView.Text = "Última transferência: Sem conteúdos";
            }
            else
            {
                LastUpdateTextView.Text = "Última transferência: " + OfflineManager.LastUpdate;
            }

            AndroidUtils.ShowLoading(false);
        }

        /// <summary>
        /// With no earlier download, cancelling turns offline mode off; otherwise it only stops the
        /// running update and offline mode stays on.
        /// </summary>
        void cancelButton_Click(object sender, EventArgs e)
        {
            // Cancel
            if (OfflineManager.LastUpdate == null)
            {
                OfflineManager.OfflineMode = false;
            }
            else
            {
                OfflineManager.CancelUpdate();
            }

        }

        /// <summary>
        /// Keeps the screen on only while the awaited download runs, so the device does not sleep
        /// mid-transfer; the window is kept, as the screen may be left before the download ends.
        /// A download that fails, e.g. with the connection lost, ends as a cancel does, and the
        /// user is told.
        /// </summary>
        private async System.Threading.Tasks.Task UpdateContentKeepingScreenOnAsync()
        {
            var window = Activity.Window;
            // The flag is added before the try, so the finally clears it whether the download
            // finishes, is cancelled or throws.
            window.AddFlags(WindowManagerFlags.KeepScreenOn);
            try
            {
                await OfflineManager.UpdateContentAsync();
            }
            catch (Exception)
            {
                OfflineManager.CancelUpdate();
                AndroidUtils.ShowTurnOnInternetDialog();
            }
            finally
            {
                window.ClearFlags(WindowManagerFlags.KeepScreenOn);
            }
        }

        /// <summary>
        /// Hides the home, menu and map actions for this screen.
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

        public override void OnBackNavigation()
        {
            base.OnBackNavigation();

            SetupToolbar();
        }

        /// <summary>
        /// Each widget property finds its view on first read and then caches it; it needs View to
        /// be set.
        /// </summary>
        public Switch OfflineModeSwitch
        {
            get { return _offlineModeSwitch ?? (_offlineModeSwitch = View.FindViewById<Switch>(Resource.Id.offlineModeSwitch)); }
        }

        public Button DownloadContentButton
        {
            get { return _downloadContentButton ?? (_downloadContentButton = View.FindViewById<Button>(Resource.Id.downloadContentButton)); }
        }

        public TextView LastUpdateTextView
        {
            get { return _lastUpdateTextView ?? (_lastUpdateTextView = View.FindViewById<TextView>(Resource.Id.lastUpdateTextView)); }
        }

        public LinearLayout DownloadingContentLinearView
        {
            get { return _downloadingContentLinearView ?? (_downloadingContentLinearView = View.FindViewById<LinearLayout>(Resource.Id.downloadingContentLinearView)); }
        }

        public TextView MinorTextView
        {
            get { return _minorTextView ?? (_minorTextView = View.FindViewById<TextView>(Resource.Id.minorTextView)); }
        }

        public ProgressBar MinorProgressBar
        {
            get { return _minorProgressBar ?? (_minorProgressBar = View.FindViewById<ProgressBar>(Resource.Id.minorProgressBar)); }
        }

        public TextView MajorTextView
        {
            get { return _majorTextView ?? (_majorTextView = View.FindViewById<TextView>(Resource.Id.majorTextView)); }
        }

        public ProgressBar MajorProgressBar
        {
            get { return _majorProgressBar ?? (_majorProgressBar = View.FindViewById<ProgressBar>(Resource.Id.majorProgressBar)); }
        }

        public Button CancelButton
        {
            get { return _cancelButton ?? (_cancelButton = View.FindViewById<Button>(Resource.Id.cancelButton)); }
        }
    }
}
