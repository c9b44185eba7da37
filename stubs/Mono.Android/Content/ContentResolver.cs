// Stand-in for Android.Content.ContentResolver (Mono.Android, not served here): the contacts provider,
// answering from the phone's contact book file (DEVICE_CONTACTS, one `Name; number; email` a line).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using Android.App;
using Android.Database;
using Android.Provider;
using Uri = Android.Net.Uri;

namespace Android.Content
{
    public class ContentResolver
    {
        internal class Contact
        {
            public string Id, Name;
            public List<string> Phones, Emails;
            public Uri Uri => Uri.Parse(ContactsContract.Contacts.ContentUri + "/" + Id);
        }

        internal static List<Contact> ContactBook()
        {
            var file = Environment.GetEnvironmentVariable("DEVICE_CONTACTS") ?? Path.Combine(Screen.DataFolder, "contacts.txt");
            if (!File.Exists(file)) return new List<Contact>();
            return File.ReadAllLines(file).Where(l => l.Trim().Length > 0).Select((line, i) =>
            {
                var fields = line.Split(';').Select(f => f.Trim()).ToList();
                var rest = fields.Skip(1).Where(f => f.Length > 0).ToList();
                return new Contact
                {
                    Id = (i + 1).ToString(), Name = fields[0],
                    Emails = rest.Where(f => f.Contains('@')).ToList(), Phones = rest.Where(f => !f.Contains('@')).ToList(),
                };
            }).ToList();
        }

        /// <summary>
        /// This stub ignores sortOrder, while Android's contacts provider returns rows in the order
        /// it names.
        /// </summary>
        public ICursor Query(Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            if (PermissionStore.Answer("android.permission.READ_CONTACTS") != "allow")
                throw new SecurityException($"Permission Denial: reading {uri} requires android.permission.READ_CONTACTS");
            var book = ContactBook();
            string[] columns;
            IEnumerable<string[]> rows;
            string text = uri.ToString(), contacts = ContactsContract.Contacts.ContentUri.ToString();
            if (text == contacts || text.StartsWith(contacts + "/"))
            {
                columns = new[] { "_id", "display_name", "has_phone_number" };
                rows = book.Where(c => text == contacts || c.Uri.Equals(uri))
                    .Select(c => new[] { c.Id, c.Name, c.Phones.Count > 0 ? "1" : "0" });
            }
            else if (uri.Equals(ContactsContract.CommonDataKinds.Phone.ContentUri) || uri.Equals(ContactsContract.CommonDataKinds.Email.ContentUri))
            {
                columns = new[] { "_id", "contact_id", "data1" };
                bool phones = uri.Equals(ContactsContract.CommonDataKinds.Phone.ContentUri);
                rows = book.SelectMany(c => (phones ? c.Phones : c.Emails).Select(value => new[] { c.Id, value }))
                    .Select((r, i) => new[] { (i + 1).ToString(), r[0], r[1] });
            }
            else throw new ArgumentException("Unknown URL " + uri);

            if (selection != null)
            {
                // the provider's selections here are `column = ?`
                var column = Array.IndexOf(columns, selection.Split('=')[0].Trim());
                // This stub throws on any other selection, while Android hands any SQL WHERE
                // clause with ? arguments to the provider.
                if (column < 0 || selectionArgs == null) throw new ArgumentException("unsupported selection: " + selection);
                rows = rows.Where(r => r[column] == selectionArgs[0]);
            }
            var shown = projection ?? columns;
            return new TableCursor(shown, rows.Select(r => shown.Select(c => r[Array.IndexOf(columns, c)]).ToArray()).ToList());
        }
    }
}
