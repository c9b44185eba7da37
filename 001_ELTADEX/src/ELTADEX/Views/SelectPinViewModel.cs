/*
 * Holds the pin view models and a derived view of them ordered with pinned pins first.
 */
using System;
using ReactiveUI.Legacy;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Forms;

namespace ELTADEX.Views
{
    public class SelectPinViewModel : ReactiveObject
    {
        public IReactiveDerivedList<PinViewModel> PinsNumbersSortedList { get; }

        public ReactiveList<PinViewModel> PinViewModels { get; } = new ReactiveList<PinViewModel>();

        public SelectPinViewModel()
        {
            PinViewModels.ChangeTrackingEnabled = true;

            // Comparing y against x reverses the order, so pinned items (true) sort before
            // unpinned ones. Change tracking lets a toggled pin re-sort.
            PinsNumbersSortedList = PinViewModels.CreateDerivedCollection(pin => pin, pin => true, (x, y) => y.IsPinPinned.CompareTo(x.IsPinPinned));
        }
    }
}
