/*
 * Lets the user choose a text size from 15 to 25 in a spinner. The spinner starts on the stored
 * size, and each selection is saved through SettingsManager as text.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Lorvolia.SD.PCL.Core.Management;
using Descubra.Core.Data;
using Lorvolia.SD.Win8.Data.Enums;
using Descubra.Core.Managers;
using Descubra.Droid.Managers;
using Descubra.Droid.Utils;

namespace Descubra.Droid.Fragments
{
    public class FontSizeFragment : ExtFragment
    {
         public override View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.fragment_fontsize, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

			AndroidUtils.ShowLoading (true);

			this.Title = this.Resources.GetString (Resource.String.actionbar_fontsize);
			ActionBarManager.Instance.SetActionBarText (this.Title);

			var fontsizeSpinner = this.View.FindViewById<Spinner>(Resource.Id.fontsizeSpinner);

			// Eleven slots for sizes 15 through 25. Size i goes into slot i - 15, so 15 lands at 0
			// and 25 at 10.
			string[] fontsizeValues = new string[11];
			for(var i = 15; i <= 25; i++){
				fontsizeValues.SetValue(i.ToString(), i - 15);
			}
			var adapter = new ArrayAdapter<string>(this.View.Context,
				Android.Resource.Layout.SimpleSpinnerItem,
				fontsizeValues);

			// The handler is attached before SetSelection, so the preselection itself may raise
			// ItemSelected and save the value already stored.
			fontsizeSpinner.ItemSelected += fontsizeSpinner_ItemSelected;
			fontsizeSpinner.Adapter = adapter;

			// The stored size is looked up by its text. A size outside 15 to 25 is not in the
			// adapter, and GetPosition returns -1.
			int spinnerPosition = adapter.GetPosition(SettingsManager.Fontsize.ToString());
			fontsizeSpinner.SetSelection(spinnerPosition);

			AndroidUtils.ShowLoading (false);
		}


		/// <summary>
		/// The chosen entry's text, such as "18", is saved as it is.
		/// </summary>
		private void fontsizeSpinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
		{
			SettingsManager.SaveFontSize(((Spinner)sender).GetItemAtPosition(e.Position).ToString());
		}
    }
}
