/*
 * Wraps Android intents that hand work to other apps: email, phone calls, web pages, PDF viewing,
 * map search and calendar inserts. Each method builds one intent and starts it right away through
 * the given context, and none returns a result. OpenPdf also keeps a downloaded copy of each PDF
 * in the app's personal folder. DateTimeToMillis supplies the epoch times that AddAppointment
 * passes to the calendar.
 */
using Android.Content;
using Android.Net;
using Descubra.Data.Domain;
using Java.IO;
using System;

namespace Descubra.Droid.Managers
{
    public static class IntentManager
    {
        public static void SendMail(Context context, string to)
        {
            Intent emailIntent = new Intent(Intent.ActionSend);

            emailIntent.PutExtra(Intent.ExtraEmail, new string[] { to });
            // The message/rfc822 type limits the app chooser to mail clients; only the recipient
            // is filled in.
            emailIntent.SetType("message/rfc822");
            context.StartActivity(emailIntent);
        }

        public static void Call(Context context, string phone)
        {
            Android.Net.Uri number = Android.Net.Uri.Parse("tel:" + phone);
            // ActionCall dials at once instead of opening the dialer, which Android allows only
            // when the app holds the call-phone permission.
            Intent callIntent = new Intent(Intent.ActionCall);
            callIntent.SetData(number);
            context.StartActivity(callIntent);
        }

        public static void OpenUrl(Context context, string url)
        {
            if (!url.Contains("http://") && !url.Contains("https://"))
            {
                url = "http://" + url;
            }
            Android.Net.Uri uri = Android.Net.Uri.Parse(url);
            Intent intent = new Intent(Intent.ActionView);
            intent.SetData(uri);
            context.StartActivity(intent);
        }

        public async static void OpenPdf(Context context, string url, int id)
        {
            if (!url.Contains("http://") && !url.Contains("https://"))
            {
                url = "http://" + url;
            }
            // The copy is cached by id: id 7 is stored as tmp7.pdf, and any later call with id 7
            // opens that file without downloading, even if the url differs.
            string path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            var filename = "tmp" + id + ".pdf";
            var tempPath = System.IO.Path.Combine(path, filename);
            if (new Java.IO.File(tempPath).Exists() == false)
            {
                // Downloaded under another name first, so a download that fails or is cut off
                // leaves no broken file to be reused.
                using var webClient = new System.Net.WebClient();
                await webClient.DownloadFileTaskAsync(url, tempPath + ".part");
                System.IO.File.Move(tempPath + ".part", tempPath);
            }
            
            Java.IO.File file = new Java.IO.File(tempPath);
            Intent intent = new Intent(Intent.ActionView);
            intent.SetDataAndType(Android.Net.Uri.FromFile(file), "application/pdf");
            // NoHistory keeps the viewer out of the back stack once the user leaves it.
            intent.SetFlags(ActivityFlags.NoHistory);
            context.StartActivity(intent);
        }

        public static void GotoGoogleMaps(Context context, Coordinates coordinates)
        {
            // ToString follows the current culture, which may write a comma as the decimal
            // separator; the Replace turns 38,72 into 38.72, so the only comma left in the geo
            // query is the one between latitude and longitude.
            Android.Net.Uri gmmIntentUri = Android.Net.Uri.Parse("geo:0,0?q=" + coordinates.Latitude.ToString().Replace(",", ".") + "," + coordinates.Longitude.ToString().Replace(",", "."));
            Intent mapIntent = new Intent(Intent.ActionView, gmmIntentUri);
            mapIntent.SetFlags(ActivityFlags.ClearTop);
            context.StartActivity(mapIntent);
        }

        public static void AddAppointment(Context context, AgendaEventDetail agendaEventDetail, AgendaEventSchedule eventSchedule)
        {
            // When the schedule has no end date, the end time equals the start time, so the
            // calendar receives a zero-length event.
            Intent intent = new Intent(Intent.ActionInsert)
                    .SetType("vnd.android.cursor.item/event")
                    .PutExtra("title", agendaEventDetail.Title)
                    .PutExtra("eventLocation", agendaEventDetail.Local)
                    .PutExtra("allDay", eventSchedule.IsAllDay.Value)
                    .PutExtra("beginTime", DateTimeToMillis(eventSchedule.StartDate))
                    .PutExtra("endTime", DateTimeToMillis(eventSchedule.EndDate.HasValue ? eventSchedule.EndDate.GetValueOrDefault() : eventSchedule.StartDate));
            context.StartActivity(intent);
        }

        public static long DateTimeToMillis(DateTime dateTime)
        {
            // Counts milliseconds since the Unix epoch after converting to UTC, so a value of
            // Unspecified kind is taken as local time; one second past the epoch in UTC gives
            // 1000. The cast drops fractions of a millisecond.
            return (long)dateTime.ToUniversalTime()
                .Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc))
                .TotalMilliseconds;
        }
    }
}
