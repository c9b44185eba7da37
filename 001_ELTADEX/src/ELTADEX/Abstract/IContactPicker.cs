/*
 * Opens a contact picker and exposes the chosen contacts as an observable stream.
 */
using ELTADEX.Concrete;
using System;

namespace ELTADEX.Abstract
{
    public interface IContactPicker
    {
        IObservable<ContactBookSelection> ContactSelectionObservable { get; set; }

        void ShowPicker();
    }
}
