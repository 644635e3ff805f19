/*
 * Base for list screens. It sets the action bar up for a custom title view, with no default title,
 * logo or home button, and plays push-in and pop-out transitions. It refreshes the locale on
 * create and resume, and keeps a connectivity receiver registered only between OnResume and
 * OnPause. Subclasses call SetActionBarTitle before SetHelpOverlay, because the help icon is read
 * from the custom view the title call installs.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using NordeRex.Android.Receivers;
using NordeRex.Android.Helpers;

namespace NordeRex.Android
{
	// Base activity for FL fullscreen list activities
	[Activity(ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait)]
	public class FlBaseListActivity : ListActivity
	{
		/// <summary>
		/// Stays null when the activity has no action bar, which turns SetActionBarTitle and
		/// SetHelpOverlay into no-ops.
		/// </summary>
		private ActionBar _actionBar;
		private NetworkChangeReceiver _receiver;

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			OverridePendingTransition (Resource.Animation.PushLeftInNoFade, Resource.Animation.PushLeftOutNoFade);

			_receiver = new NetworkChangeReceiver();

			var actionBar = this.ActionBar;
			if (actionBar != null)
			{
				actionBar.SetDisplayShowTitleEnabled(false);
				actionBar.SetDisplayUseLogoEnabled(false);
				actionBar.SetDisplayShowCustomEnabled(true);

				actionBar.SetDisplayHomeAsUpEnabled(false);
				actionBar.SetHomeButtonEnabled(false);
				actionBar.SetDisplayShowHomeEnabled(false);

				_actionBar = actionBar;
			}
			else
			{
				Console.WriteLine("ERROR: No reference to actionbar.....");
			}

			LocaleHelper.UpdateLocale ();
		}

		public override void Finish()
		{
			base.Finish();
			OverridePendingTransition(Resource.Animation.PopLeftIn, Resource.Animation.PopLeftOut);
		}

		protected void SetActionBarTitle(string text, bool isPrevMenu)
		{
			if (_actionBar != null)
			{
				// Installs the custom title layout; the title text, the menu icon and the help
				// icon all come from it.
				_actionBar.SetCustomView(Resource.Layout.ListTitleView);
				var tv = _actionBar.CustomView.FindViewById<TextView>(Resource.Id.listTitleText);
				tv.Text = text;
				var iv = _actionBar.CustomView.FindViewById<ImageView>(Resource.Id.mainMenu);
				// Without isPrevMenu the icon keeps its image from the layout, but a click
				// finishes the activity either way.
				if (isPrevMenu)
				{
					iv.SetImageResource(Resource.Drawable.left_arrow_icon);
				}
				iv.Click += (sender, args) =>
				{
					this.Finish();
				};
			}
		}

		protected void SetHelpOverlay(int resId)
		{
			if (_actionBar != null)
			{
				// Makes the help icon visible and opens a new overlay dialog for resId on each
				// click.
				var iv = _actionBar.CustomView.FindViewById<ImageView>(Resource.Id.helpMenu);
				iv.Visibility = ViewStates.Visible;
				iv.Click += (sender, args) =>
				{
					var hod = new FLHelpOverlayDialog(this, resId);
					hod.Show();
				};
			}
		}

		protected override void OnPause ()
		{
			base.OnPause ();

			// OnCreate creates the receiver before the first OnResume, and this unregister pairs
			// with the register in OnResume, so connectivity changes arrive only while the screen
			// is in front.
			if (_receiver != null) {
				UnregisterReceiver (_receiver);
			}
		}

		protected override void OnResume ()
		{
			base.OnResume ();

			if (_receiver != null) {
				IntentFilter networkChangeFilter = new IntentFilter("android.net.conn.CONNECTIVITY_CHANGE"); 
				RegisterReceiver(_receiver, networkChangeFilter);
			}
			LocaleHelper.UpdateLocale ();
		}
	}
}
