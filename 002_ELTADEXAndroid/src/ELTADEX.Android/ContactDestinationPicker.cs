/*
 * Lets shared code pick a device contact and receive its name, phone numbers and email addresses.
 * ShowPicker registers this instance with MainActivity and opens the system contact picker.
 * MainActivity's OnActivityResult later calls GetContact, which queries the contact and pushes the
 * result through Subject into ContactSelectionObservable.
 */
using System.Collections.Generic;
using ELTADEX.Droid;
using ELTADEX.Concrete;
using Android.Database;
using Android.Provider;
using System;
using Android.Views;
using Android.Widget;
using Android.Media;
using ELTADEX.Abstract;
using System.Reactive.Subjects;
using System.Reactive.Linq;
using System.Reactive;

[assembly: Xamarin.Forms.Dependency(typeof(ContactDestinationPicker))]
namespace ELTADEX.Droid
{
	public class ContactDestinationPicker : IContactPicker
	{

		public Subject<IObservable<ContactBookSelection>> Subject {
			get;
			set;
		}

		public ContactDestinationPicker ()
		{
			Subject = new Subject<IObservable<ContactBookSelection>>();
			// Merge flattens each observable pushed into Subject, so subscribers get every
			// selection; a plain Subject replays nothing to subscribers who arrive after a pick.
			ContactSelectionObservable = Observable.Merge (Subject);
		}
		public IObservable<ContactBookSelection> ContactSelectionObservable { get; set; }
		public void ShowPicker()
		{
			var context = Xamarin.Forms.Forms.Context as MainActivity;
			// Registration must come before the launch, since the result is routed to whichever
			// picker MainActivity holds.
			context.SetContactDestinationPicker (this);

			var contactPickerIntent = new Android.Content.Intent (Android.Content.Intent.ActionPick,
				Android.Provider.ContactsContract.Contacts.ContentUri);
			context.StartActivityForResult (contactPickerIntent, Constants.ContactPickerRequestCode);
		}

		public void GetContact (Android.Content.Intent data, Android.Content.Context context)
		{
			var contactUri = data.Data;
			var phoneNumbers = new List<string>();
			var emails = new List<string>();

			var contactCursor = context.ContentResolver.Query(contactUri, null, null, null, null);

			if (contactCursor.MoveToFirst())
			{
				var contactId = contactCursor.GetString(contactCursor.GetColumnIndex(ContactsContract.Contacts.InterfaceConsts.Id));
				// HasPhoneNumber is read as text and parsed, and only a value of 1 triggers the
				// phone query, so a contact without numbers yields an empty list.
				bool hasPhone = (int.Parse(contactCursor.GetString(contactCursor.GetColumnIndex(ContactsContract.Contacts.InterfaceConsts.HasPhoneNumber))) == 1);
				if (hasPhone)
				{
					ICursor phoneCursor = context.ContentResolver.Query(ContactsContract.CommonDataKinds.Phone.ContentUri, null, 
						ContactsContract.CommonDataKinds.Phone.InterfaceConsts.ContactId + " = ?", new[] { contactId }, null);
					while (phoneCursor.MoveToNext())
					{
						// In phone rows "data1" holds the number, and in email rows it holds the
						// address.
						string number = phoneCursor.GetString(phoneCursor.GetColumnIndex("data1"));
						phoneNumbers.Add(number);
					}
					phoneCursor.Close();
				}

				ICursor emailCursor = context.ContentResolver.Query(ContactsContract.CommonDataKinds.Email.ContentUri, null, 
					ContactsContract.CommonDataKinds.Email.InterfaceConsts.ContactId + " = ?", new[] { contactId }, null);
				while (emailCursor.MoveToNext())
				{
					string emailAddress = emailCursor.GetString(emailCursor.GetColumnIndex("data1"));
					emails.Add(emailAddress);
				}
				emailCursor.Close();
			}

			var name = contactCursor.GetString(contactCursor.GetColumnIndexOrThrow(ContactsContract.Contacts.InterfaceConsts.DisplayName));
			contactCursor.Close();

			var selection = new ContactBookSelection {DisplayName = name, EmailAddresses = emails, PhoneNumbers = phoneNumbers};
			// Each pick is wrapped as a one-item observable for the Merge built in the
			// constructor.
			Subject.OnNext(Observable.Return(selection));
		}
		
	}
}
