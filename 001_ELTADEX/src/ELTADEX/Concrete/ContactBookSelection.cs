/*
 * A contact chosen from the device address book, with its display name, all its email addresses
 * and phone numbers, and the single destination to be used.
 */
using System.Collections.Generic;
using System.Linq;

namespace ELTADEX.Concrete
{
    public class ContactBookSelection
    {
        public string DisplayName { get; set; }

        private List<string> _emailAddresses = new List<string>();
        public List<string> EmailAddresses
        {
            get => _emailAddresses;
            set => _emailAddresses = value;
        }

        private List<string> _phoneNumbers = new List<string>();
        public List<string> PhoneNumbers
        {
            get => _phoneNumbers;
            set => _phoneNumbers = value;
        }


        string _selectedContactMethod = "";
        /// <summary>
        /// If the contact has exactly one address in total, the getter picks it, stores it and
        /// returns it, replacing any value set earlier. For example, one email and no phones
        /// returns that email. Otherwise the getter returns the last value set, or an empty string.
        /// </summary>
        public string SelectedContactDestination
        {
            get
            {
                if (_emailAddresses.Count + _phoneNumbers.Count == 1)
                {
                    _selectedContactMethod = _emailAddresses.Concat(_phoneNumbers).First();
                }

                return _selectedContactMethod;
            }
            set => _selectedContactMethod = value;
        }
    }
}
