/*
 * Lets the user pick a new date and time for a meeting and feeds each picker change into the view
 * model as SelectedDate and SelectedTime. The button is bound to the view model's
 * RescheduleConferenceSms command. Each result of RescheduleCalendarEntry raises the app's
 * new-conference-data flag, then shows an alert and pops the page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reactive;
using System.Reactive.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Reactive.Disposables;
using ReactiveUI;
using ELTADEX.Concrete;
using System.Reactive.Subjects;
using Plugin.Connectivity;
using Acr.UserDialogs;


namespace ELTADEX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MeetingRescheduleNewDateTimeView : ContentPage, IViewFor<MeetingRescheduleNewDateTimeViewModel>, IActivatableView
    {
        public App App { get; } = Application.Current as App;

        /// <summary>
        /// Leaves ViewModel null and wires nothing, so the page only works when built with a
        /// Meeting.
        /// </summary>
        public MeetingRescheduleNewDateTimeView()
        {
            InitializeComponent();
        }

        public MeetingRescheduleNewDateTimeView(Meeting meeting)
        {
            InitializeComponent();

            var dialogs = UserDialogs.Instance;

            ViewModel = new MeetingRescheduleNewDateTimeViewModel();
            ViewModel.Meeting = meeting;

            //set the safe date and time boundaries
            MeetingDatePicker.MinimumDate = DateTime.Now;
            // Both values come from now plus two hours. At 23:00 this gives 01:00 and moves the
            // date to tomorrow.
            MeetingTimePicker.Time = DateTime.Now.AddHours(2).TimeOfDay;
            MeetingDatePicker.Date = DateTime.Now.AddHours(2).Date;

            //bind to the initial default values of the pickers
            ViewModel.SelectedDate = MeetingDatePicker.Date; 
            // Copied here because the subscriptions below fire only on later changes.
            ViewModel.SelectedTime = MeetingTimePicker.Time; 

            //set up necessary bindings to update the view model
            Observable.FromEventPattern<DateChangedEventArgs>(
                    h => MeetingDatePicker.DateSelected += h,
                    h => MeetingDatePicker.DateSelected -= h)
                .Subscribe(_ =>
            {
                ViewModel.SelectedDate = MeetingDatePicker.Date;
            });

            // Fires on any property change of the time picker, so Time is re-read even when
            // another property changed.
            Observable.FromEventPattern<PropertyChangedEventArgs>(MeetingTimePicker, nameof(MeetingTimePicker.PropertyChanged)).Subscribe(_ =>
            {
                ViewModel.SelectedTime = MeetingTimePicker.Time; 
            });


            //pop the view when reschedule has successfully been done
            var rescheduleCalendarEntryCommand = ViewModel.RescheduleCalendarEntry;
            // This subscription sets the flag on whatever thread the command emits on.
            rescheduleCalendarEntryCommand.Subscribe(_ =>
            {
                App.AppStatus.NewConferenceListDataAvailable = true;
            });

            // DisplayAlert and PopAsync must run on the UI thread. The page pops only after the
            // alert is dismissed.
            rescheduleCalendarEntryCommand.ObserveOn(RxApp.MainThreadScheduler).Subscribe(async _ =>
            {
                await DisplayAlert("Conference Rescheduled", "Your Conference has been rescheduled", "OK");
                await Navigation.PopAsync();
            });

            //bind the button to the reschedule command
            this.BindCommand(this.ViewModel, model => model.RescheduleConferenceSms,
                page => page.RescheduleConferenceButton);



        }


        /// <summary>
        /// Values of any other type throw InvalidCastException.
        /// </summary>
        object IViewFor.ViewModel {
            get => ViewModel;
            set => ViewModel = (MeetingRescheduleNewDateTimeViewModel)value;
        }
        public MeetingRescheduleNewDateTimeViewModel ViewModel { get; set; }

    }

}
