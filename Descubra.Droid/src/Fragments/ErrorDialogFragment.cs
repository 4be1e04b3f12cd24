/*
 * Wraps a dialog built elsewhere in a DialogFragment so the fragment manager can show it.
 * OnCreateDialog hands back that same instance.
 */
using Android.App;
using Android.Content;
using Android.Gms.Common;
using Android.OS;

namespace Descubra.Droid.Fragments
{
    internal class ErrorDialogFragment : DialogFragment
    {
        public ErrorDialogFragment(Dialog dialog)
        {
            this.ErrorDialog = dialog;
        }

        public Dialog ErrorDialog { get; private set; }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            return ErrorDialog;
        }
    }
}
