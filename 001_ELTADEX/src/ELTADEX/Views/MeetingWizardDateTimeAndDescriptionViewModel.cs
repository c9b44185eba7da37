/*
 * Holds the date, time and description entered in the meeting wizard and saves them as a
 * MeetingInvitation in the user-account blob cache under a fixed key. The constructor sets the
 * default date and time before creating the save command.
 */
using System;
using Akavache;
using ReactiveUI;

namespace ELTADEX.Views
{
	public class MeetingWizardDateTimeAndDescriptionViewModel : ReactiveObject
	{
		public MeetingWizardDateTimeAndDescriptionViewModel()
		{
			if (MeetingDate == DateTime.MinValue)
			{
				// Defaults to two hours from now, split into a midnight date and a time of day; at
				// 23:30 this gives tomorrow's date plus 01:30.
				MeetingDate = DateTime.Now.AddHours(2).Date;
				MeetingTime = DateTime.Now.AddHours(2).TimeOfDay;
			}

			// Properties are read when the command runs, so the stored invitation holds the values
			// current at execution.
			SaveConferenceDateTimeAndDescription = ReactiveCommand.CreateFromObservable(() =>
				BlobCache.UserAccount.InsertObject(
					ELTADEX.Concrete.Constants.MeetingDetailsKey,
					new Concrete.MeetingInvitation
					{
						MeetingDescription = MeetingDescription,
						MeetingDate = MeetingDate,
						MeetingTime = MeetingTime
					}));
		}

		/// <summary>
		/// Saves the date, time and description of the conference.
		/// </summary>
		/// <value>The save conference details.</value>
		public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> SaveConferenceDateTimeAndDescription { get; set; }

		public string MeetingDescription { get; set; }

		public DateTime MeetingDate { get; set; }

		public TimeSpan MeetingTime { get; set; }
	}
}
