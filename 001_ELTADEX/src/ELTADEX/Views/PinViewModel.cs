/*
 * Holds one conference pin in the selection list, with a pinned flag kept as a favourite entry in
 * the Akavache UserAccount cache under "fav_" plus the pin. Running PinnedToggle first writes or
 * removes that cache entry, based on the flag's current value. It then flips IsPinPinned, and that
 * change swaps the icon on the main thread.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Forms;
using System.Reactive;
using ELTADEX.Concrete;
using Akavache;
using Humanizer;

namespace ELTADEX.Views
{
    public class PinViewModel : ReactiveObject
    {
        public string UserPin { get; set; }

        [Reactive] public bool IsPinPinned { get; set; }

        [Reactive] public ImageSource PinImageSource { get; set; }

        public PinViewModel()
        {
            PinnedToggle = ReactiveCommand.Create(() =>
            {
                if (IsPinPinned)
                {
                    // The flag has not flipped yet, so true here means the pin is being unpinned.
                    BlobCache.UserAccount.Invalidate("fav_" + UserPin).Subscribe();
                }
                else
                {
                    BlobCache.UserAccount.InsertObject("fav_" + UserPin, new FavouritePin()
                    {
                        UserPin = UserPin
                    }).Subscribe();
                }
            });

            PinnedToggle.Subscribe(_ => IsPinPinned = !IsPinPinned);

            this.WhenAnyValue(model => model.IsPinPinned)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(isPinPinned => PinImageSource = IsPinPinned ? "pinned.png" : "unpinned.png");
        }

        public ReactiveCommand<Unit, Unit> PinnedToggle { get; set; }

        public DateTime LastUsed { get; set; }

        /// <summary>
        /// DateTime.MinValue marks a pin that has never been used.
        /// </summary>
        public string LastUsedText => LastUsed != DateTime.MinValue ? $"Last Used: {LastUsed}" : "Not Used";
    }
}
