/*
 * Keeps the language and font size in static fields and in the "DescobreAndroid" shared
 * preferences, and applies the language to the thread culture and to Android resources. Load runs
 * at startup to read both values, falling back to a language matched to the device, or the
 * default, and a font size of 15. The Save methods write a new value and update the fields.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Descubra.Data;
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using Java.Util;

namespace Descubra.Droid.Managers
{
    public static class SettingsManager
    {
        public static string Language;
        public static float Fontsize;

        /// <summary>
        /// The preference is committed only after the culture and resource locale are applied. A
        /// name CultureInfo rejects, or one shorter than two characters, leaves both the stored
        /// value and Language unchanged and only logs the message.
        /// </summary>
        public static void SaveLanguage(string language, Resources res)
        {
            var prefs = Application.Context.GetSharedPreferences("DescobreAndroid", FileCreationMode.Private);
            var edit = prefs.Edit();
            edit.PutString("Language", language);

            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo(language);
                DisplayMetrics dm = res.DisplayMetrics;
                global::Android.Content.Res.Configuration conf = res.Configuration;
                // Android's Locale gets only the first two characters, so "en-GB" becomes "en",
                // while CultureInfo gets the full name.
                conf.Locale = new Locale(language.Substring(0, 2));
                res.UpdateConfiguration(conf, dm);
                edit.Commit();

                Language = language;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        public static void SaveFontSize(string fontSize)
        {
            var prefs = Application.Context.GetSharedPreferences("DescobreAndroid", FileCreationMode.Private);
            var edit = prefs.Edit();
            edit.PutString("FontSize", fontSize);
            edit.Commit();

            // Convert.ToDecimal parses with the current thread culture, which SaveLanguage and
            // Load set.
            Fontsize = (float)Convert.ToDecimal(fontSize);
        }

        public static void Load(Resources res)
        {
            var prefs = Application.Context.GetSharedPreferences("DescobreAndroid", FileCreationMode.Private);

            //LOAD LANGUAGE
            Language = prefs.GetString("Language", null);

            var deviceLocaleLanguage = res.Configuration.Locale.Language;

            if (String.IsNullOrWhiteSpace(Language))
            {
                // Picks the first supported key that contains the device language, ignoring case,
                // so device "en" matches "en-GB". With no match, the default pair's Key is null,
                // which sends the code to DEFAULT_LOCALE.
                var locale = Descubra.Data.Constants.SUPPORTED_LANGUAGES.FirstOrDefault(x => x.Key.ToUpper().Contains(deviceLocaleLanguage.ToUpper()));

                if (locale.Key != null)
                {
                    Language = locale.Key;
                }
                else
                {
                    Language = Descubra.Data.Constants.DEFAULT_LOCALE;
                }
            }

            Thread.CurrentThread.CurrentCulture = new CultureInfo(Language);
            DisplayMetrics dm = res.DisplayMetrics;
            global::Android.Content.Res.Configuration conf = res.Configuration;
            conf.Locale = new Locale(Language.Substring(0, 2));
            res.UpdateConfiguration(conf, dm);

            //LOAD FONTSIZE
            var fontSize = prefs.GetString("FontSize", null);

            if (fontSize == null)
            {
                // 15 is the font size used until one has been saved.
                Fontsize = 15;
            }
            else
            {
                Fontsize = (float)Convert.ToDecimal(fontSize);
            }            
        }
    }
}
