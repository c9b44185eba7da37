// Stand-in for Android.Provider.ContactsContract (Mono.Android, not served here): the contacts provider's URIs and columns.
using Uri = Android.Net.Uri;

namespace Android.Provider
{
    public static class ContactsContract
    {
        const string Authority = "content://com.android.contacts";

        public static class Contacts
        {
            public static readonly Uri ContentUri = Uri.Parse(Authority + "/contacts");

            public static class InterfaceConsts
            {
                public const string Id = "_id";
                public const string DisplayName = "display_name";
                public const string HasPhoneNumber = "has_phone_number";
            }
        }

        public static class CommonDataKinds
        {
            public static class Phone
            {
                public static readonly Uri ContentUri = Uri.Parse(Authority + "/data/phones");
                public static class InterfaceConsts { public const string ContactId = "contact_id"; }
            }

            public static class Email
            {
                public static readonly Uri ContentUri = Uri.Parse(Authority + "/data/emails");
                public static class InterfaceConsts { public const string ContactId = "contact_id"; }
            }
        }
    }
}
