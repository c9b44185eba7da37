/*
 * Lets the user build a meeting invitation's attendee list from device contacts and typed email or
 * SMS destinations, then moves on to the summary page. The constructor does all the wiring: Next
 * button clicks become the view model's progress stream, and the view model's interactions are
 * answered with an action sheet, a prompt or an alert. The view model's continue stream decides
 * whether navigation is allowed. Changes in the count of ContactDestinations rebuild the on-screen
 * list. Existing attendees are added only after that subscription exists, so they render through
 * the same path.
 */
#region Using Directives

using Acr.UserDialogs;

using ELTADEX.Abstract;
using ELTADEX.Concrete;
using ELTADEX.Views.Controls;

using Plugin.DeviceInfo;
using Plugin.Messaging;

using ReactiveUI;
using ReactiveUI.XamForms;

using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

#endregion

namespace ELTADEX.Views
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class MeetingWizardChooseContactsView : ContentPage, IViewFor<MeetingWizardChooseContactsViewModel>, ReactiveUI.IActivatableView
    {
        public MeetingWizardChooseContactsView(MeetingInvitation meetingInvitation)
        {
            this.InitializeComponent();

            var userDialogs = Acr.UserDialogs.UserDialogs.Instance;

            // This click stream is the view model's progress trigger, and the same button is also
            // bound to PersistMeetingDetails below, so one click feeds both.
            var finish = Observable.FromEventPattern(
                x => NextWizardScreenButton.Clicked += x,
                x => NextWizardScreenButton.Clicked -= x)
                .Select(_ => Unit.Default);


            this.ViewModel = new MeetingWizardChooseContactsViewModel(userWantsToProgressClickStream: finish);
            this.ViewModel.MeetingInvitation = meetingInvitation;
                                
            // Each non-null contact the view model exposes runs the destination command with that
            // contact; the null filter stops a cleared selection from invoking it.
            this.WhenAnyValue(view => view.ViewModel.CurrentContactToRequestDestination).Where(selection => selection != null)
            .InvokeCommand(this.ViewModel.AskUserToSelectSingleContactDestination);

            // This is registered outside WhenActivated, so it lasts for the page's lifetime,
            // unlike the ad hoc handler below, which is disposed on deactivation.
            this.ViewModel.RequestSingleContactDestinationInteraction.RegisterHandler(
            async interaction =>
             {
                 var selection = interaction.Input;
                 // Email addresses are listed before phone numbers, and whatever button text the
                 // action sheet returns, including on cancel, is passed back unchanged.
                 var items = selection.EmailAddresses.Concat(selection.PhoneNumbers).ToArray();
                 var result = await DisplayActionSheet($"How would you like to contact {selection.DisplayName}?", "Cancel", null, items);
                 interaction.SetOutput(result);
             }
            );

            this.WhenActivated(disposables =>
            {
                this.BindCommand(this.ViewModel, model => model.RequestContact, page => page.SelectContactButton)
                    .DisposeWith(disposables);
                this.BindCommand(this.ViewModel, model => model.AddNewEmail, page => page.AddEmailButton)
                 .DisposeWith(disposables);
                this.BindCommand(this.ViewModel, model => model.AddNewSms, page => page.AddSMSButton)
                    .DisposeWith(disposables);
                this.BindCommand(this.ViewModel, model => model.PersistMeetingDetails, page => page.NextWizardScreenButton)
                    .DisposeWith(disposables);

                this.ViewModel.RequestAdhocDestinationInteraction.RegisterHandler(
                    async interaction =>
                    {
                        var type = interaction.Input;
                        // Any type other than Email is treated as a phone number, for both the
                        // wording and the keyboard.
                        var placeholder = type == MeetingWizardChooseContactsViewModel.DestinationType.Email ? "Email Address" : "Phone Number";
                        var inputConfig = new PromptConfig()
                        {
                            InputType = type == MeetingWizardChooseContactsViewModel.DestinationType.Email ? InputType.Email : InputType.Phone,
                            Placeholder = placeholder,
                            Message = "Please enter a new " + placeholder
                        };

                        // The input type picks the keyboard shown, for example the email layout
                        // for Email.
                        PromptResult result = await userDialogs.PromptAsync(inputConfig);

                        // Inputted text = result.Text
                        interaction.SetOutput(result.Text);
                    }).DisposeWith(disposables);


                // The interaction completes only after the alert is dismissed, so the view model's
                // awaiting code resumes after the user taps OK.
                this.ViewModel.ExplainWhyWeNeedSmsPermissions.RegisterHandler(
                    async interaction =>
                    {
                        await this.DisplayAlert("SMS Permissions", "Before we can send your SMS invites we will require SMS Permissions. If you decline you will only be able to send email invites", "OK");
                        interaction.SetOutput(Unit.Default);
                    }
                );
            });

            // After the user have choice emails and/pr SMSs
            this.ViewModel.PermissionsUpdatedOrNextButtonTappedStream.Where(
                   allowContinue => allowContinue).ObserveOn(RxApp.MainThreadScheduler).Subscribe(async _ =>
                   {
                       if (meetingInvitation.MeetingAttendees.Any())
                       {
                           if (meetingInvitation.MeetingAttendees.Any(ma => !ma.Destination.Contains("@")))
                           {
                               if (CrossMessaging.Current.SmsMessenger.CanSendSms == false)
                               {
                                   await this.DisplayAlert("No SMS Available", "You cannot send SMS from this device. Please remove any SMS contacts and use email invites instead", "OK");
                               }
                               else
                               {
                                   // The page is constructed on a pool thread, and the await
                                   // resumes on the main thread captured through ObserveOn before
                                   // the push.
                                   var meetingWizardViewSummaryAndConfirm = 
                                       await Task.Run(() => new MeetingWizardViewSummaryAndConfirm(meetingInvitation)); // Pre warm up the UI
                                   await this.Navigation.PushAsync(meetingWizardViewSummaryAndConfirm);
                               }
                           }
                           else
                           {
                               var meetingWizardViewSummaryAndConfirm =
                                   await Task.Run(() => new MeetingWizardViewSummaryAndConfirm(meetingInvitation)); // Pre warm up the UI

                               await this.Navigation.PushAsync(meetingWizardViewSummaryAndConfirm);
                           }
                       }
                       else
                       {
                           await this.DisplayAlert("No Contacts", "You will need to add contacts to continue. If you don't want to use the Wizard you can use the 'Share' option on the PIN detail screen to share your PIN details instead", "OK");
                       }
                   });
            
            this.ViewModel.ContactDestinations.CountChanged.Subscribe(_ =>
            {
                // The whole list is rebuilt whenever the count changes. Each new control's delete
                // stream sets ContactDestinationToDelete, which leaves removal to the view model.
                CustomerContacts.Children.Clear();
                foreach (MeetingAttendee contactDest in ViewModel.ContactDestinations)
                {
                    var contactDestControl = new CustomerContactControl(false);
                    contactDestControl.SetContactDestinationText(contactDest);
                    CustomerContacts.Children.Add(contactDestControl);
                    contactDestControl.DeleteContactRequestObservable
                        .Subscribe(attendee => this.ViewModel.ContactDestinationToDelete = attendee);
               
                }
            });

            // With a null invitation or attendee list, the lifted comparison is false, so nothing
            // is preloaded. Otherwise each Add raises CountChanged and re-renders the list.
            if (this.ViewModel.MeetingInvitation?.MeetingAttendees?.Count()>0)
            {
                foreach (var meetingAttendee in this.ViewModel.MeetingInvitation.MeetingAttendees)
                {
                    this.ViewModel.ContactDestinations.Add(meetingAttendee);
                }
            }

            // The device model string is lowercased before comparing, so "iPad" and "IPAD" both
            // hide the subtitle.
            if (CrossDeviceInfo.Current.Model.ToLower() == "ipad")
            {
                this.SubtitleHeader.IsVisible = false;
            }
        }

        /// <summary>
        /// The explicit interface setter casts, so assigning any other type throws
        /// InvalidCastException.
        /// </summary>
        object IViewFor.ViewModel
        {
            get => this.ViewModel;
            set => this.ViewModel = (MeetingWizardChooseContactsViewModel)value;
        }

        public MeetingWizardChooseContactsViewModel ViewModel { get; set; }

        public IContactPicker ContactPicker { get; set; }
    }
}
