// Stand-in for Xam.Plugins.Messaging (not served here): this phone's SMS and dialer; a call opens the phone's dialer.
using Android.Content;
using Plugin.CurrentActivity;

namespace Plugin.Messaging
{
    public interface ISmsTask
    {
        bool CanSendSms { get; }
    }

    public interface IPhoneCallTask
    {
        bool CanMakePhoneCall { get; }
        void MakePhoneCall(string number);
    }

    public interface IMessaging
    {
        ISmsTask SmsMessenger { get; }
        IPhoneCallTask PhoneDialer { get; }
    }

    public static class CrossMessaging
    {
        public static IMessaging Current { get; } = new MessagingImplementation();
    }

    // this phone has a SIM, an SMS app and a dialer
    class MessagingImplementation : IMessaging, ISmsTask, IPhoneCallTask
    {
        public ISmsTask SmsMessenger => this;
        public IPhoneCallTask PhoneDialer => this;
        public bool CanSendSms => true;
        public bool CanMakePhoneCall => true;

        public void MakePhoneCall(string number) =>
            CrossCurrentActivity.Current.Activity.StartActivity(new Intent(Intent.ActionDial, Android.Net.Uri.Parse("tel:" + number)));
    }
}
