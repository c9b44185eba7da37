/*
 * Android ISmsService registered for Xamarin.Forms' DependencyService. It stores itself and the
 * completion source on MainActivity, then opens the SMS app for a result under
 * SendSmsInviteRequestCode.
 */
using System.Threading.Tasks;
using Android.Content;
using ELTADEX.Abstract;
using ELTADEX.Droid;
using Plugin.Messaging;

[assembly: Xamarin.Forms.Dependency(typeof(SmsService))]
namespace ELTADEX.Droid
{
	public class SmsService : ISmsService
	{
		public bool CanSendSms => CrossMessaging.Current.SmsMessenger.CanSendSms;

		public void SendSms(TaskCompletionSource<bool> tcs, string[] recipients = null, string message = null)
		{
			var context = Xamarin.Forms.Forms.Context as MainActivity;
			context.SmsService = this;
			context.SmsCompletionSource = tcs;

			// Null recipients give a bare smsto: uri, and ["1","2"] gives smsto:1;2.
			var smsIntent = new Intent(Intent.ActionSendto, Android.Net.Uri.Parse("smsto:" + string.Join(";", recipients ?? new string[0])));
			smsIntent.PutExtra("sms_body", message);
			context.StartActivityForResult(smsIntent, MainActivity.SendSmsInviteRequestCode);
		}
	}
}
