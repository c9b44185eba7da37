/*
 * Hosts the Xamarin.Forms app on Android and passes Android callbacks on to shared code. OnCreate
 * sets up the libraries, loads App and creates the app's calendar when a signal on the
 * calendar-required stream finds it missing. OnResume refreshes the contact permission flag.
 * OnActivityResult routes returning activities to the registered ContactDestinationPicker or to
 * SmsCompletionSource, and other code must set both before launching.
 */
using System;
using System.Collections.Generic;
using ELTADEX.Concrete;
using System.Threading.Tasks;
using Plugin.Calendars;
using Plugin.Calendars.Abstractions;
using System.Reactive;
using Android.Content.PM;
using Android.App;
using Android.Content;
using Android.OS;
using Xamarin.Forms;
using Android.Runtime;
using Android.Media;
using Android.Views;
using Android.Widget;
using Acr.UserDialogs;
using Plugin.CurrentActivity;
using Plugin.Permissions;



namespace ELTADEX.Droid
{
    [Activity(Label = "ELTADEX", Icon = "@drawable/homeicon", Theme = "@style/MainTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        public SmsService SmsService { get; set; }
        public TaskCompletionSource<bool> SmsCompletionSource { get; set; }
        public static int SendSmsInviteRequestCode { get; set; }
        ContactDestinationPicker _contactDestinationPicker;

        protected override void OnCreate(Bundle bundle)
        {
            // Both layout resources must be set before base.OnCreate, which inflates the tab bar
            // and toolbar from them.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;
            base.OnCreate(bundle);
            Forms.Init(this, bundle);
            UserDialogs.Init(this);
            CrossCurrentActivity.Current.Init(this, bundle);
            LoadApplication(new App());
            App app = Xamarin.Forms.Application.Current as App;
            // Each signal starts a background lookup, so the calendar provider is not queried on
            // the UI thread.
            var eltadexCalendarRequiredSubscription = app.AppStatus.EltadexCalendarRequiredStream.Subscribe(_ =>
            {
                Task.Run(async () =>
                {
                    var calendars = await CrossCalendars.Current.GetCalendarsAsync();
                    if (calendars != null)
                    {
                        try
                        {
                           // Only the lookup's exception matters here: KeyNotFoundException is
                           // taken to mean that no calendar with the app's name exists, which
                           // triggers its creation below.
                           var eltadexCalendar = calendars.GetEltadexCalendar();
                        }
                        catch(KeyNotFoundException) 
                        {
                            try
                            {
                                //failed to find eltadex calendar - create it
                                var eltadexCalendar = new Calendar();
                                eltadexCalendar.Name = Concrete.Constants.EltadexCalendarName;
                                // Any failure here is swallowed, and a later signal on the stream
                                // repeats the lookup and retries creation.
                                await CrossCalendars.Current.AddOrUpdateCalendarAsync(eltadexCalendar);
                            }
                            catch(Exception)
                            {
                            }

                        }
                        
                    }
                });
            });
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Runs on every resume, so a permission changed in system settings while the app was
            // in the background reaches AppStatus.
            Task.Run(async () =>
            {
                var permission = await CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Contacts);
                AppStatus appStatus = (Xamarin.Forms.Application.Current as App).AppStatus;
                appStatus.HasRequiredContactBookPermissions = permission == Plugin.Permissions.Abstractions.PermissionStatus.Granted;
                
            });
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // The permissions plugin completes its pending permission requests from this forwarded
            // callback.
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Android.Content.Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // For example, an OK result with ContactPickerRequestCode goes to the picker, and an
            // OK result with any other code completes the SMS task. A non-OK result completes that
            // task, also with true, only when its code is SendSmsInviteRequestCode, and is
            // otherwise ignored.
            if (resultCode == Result.Ok)
            {
                if (requestCode == Constants.ContactPickerRequestCode)
                {
                    _contactDestinationPicker.GetContact(data, this);
                }
                else
                {
                    // TaskCompletionSource.SetResult throws if the task has already completed, so
                    // SmsCompletionSource needs a fresh source for each launch.
                    SmsCompletionSource.SetResult(true);
                }
            }
            else
            {
                if (requestCode == MainActivity.SendSmsInviteRequestCode)
                {
                     SmsCompletionSource.SetResult(true);
                }
            }
        }

        public void SetContactDestinationPicker(ContactDestinationPicker contactDestinationPicker)
        {
            // Only the most recent picker is kept, and it receives every later contact-pick
            // result.
            _contactDestinationPicker = contactDestinationPicker; 
        }

    }
}
