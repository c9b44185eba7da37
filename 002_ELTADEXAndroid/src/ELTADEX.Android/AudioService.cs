/*
 * Opens a local audio file in another app on behalf of shared code, via the dependency service:
 * the path becomes a FileProvider content URI, and a chooser lists the apps that can view MP3
 * audio.
 */
using System;
using System.IO;
using Android.Content;
using Android.Media;
using Android.Net;
using AndroidX.Core.Content;
using ELTADEX.Abstract;
using ELTADEX.Droid;
using File = Java.IO.File;

[assembly: Xamarin.Forms.Dependency(typeof(AudioService))]
namespace ELTADEX.Droid
{
	public class AudioService : ILaunchExternalAudioPlayerService
	{
		MediaPlayer _mediaPlayer;

		public AudioService()
		{
		}

		public void LaunchExternalAudioPlayer(string fileToLaunch)
		{
			File file = new File(fileToLaunch);
			var context = Xamarin.Forms.Forms.Context as Android.App.Activity;
			Android.Net.Uri uri = null;
			Intent playIntent = new Intent(Intent.ActionView);
			try
			{
				uri = FileProvider.GetUriForFile(context,"com.alrano.fileprovider", file);
			}
			catch (Exception)
			{
			}
			// The read grant lets the chosen app open the content URI without its own storage
			// access.
			playIntent.AddFlags(ActivityFlags.GrantReadUriPermission);
			playIntent.SetDataAndType(uri, "audio/mp3");
			context.StartActivity(Intent.CreateChooser(playIntent, "Pick Player"));
		}
	}
}
