using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using NordeRex.Android.Receivers;
using Android.Widget;
using Android.Views;
using NordeRex.Android.Helpers;

namespace NordeRex.Android
{
	/**
	 * Base class which handle logic shared by both Activities and ListActivities.Activities use regular ActionBar
	 * while FlBaseListActivity use custom ActionBar as ListActivity is incompatible with ActionBarActivity because 
	 * ListActivity inherit from Activity instead of ActionBarActivity.Using different ActionBars is not ideal.
	 */
    [Activity(ScreenOrientation=global::Android.Content.PM.ScreenOrientation.Portrait)]
    public class FlBaseActivity : Activity
    {
        /// <summary>
        /// Stays null when the activity has no action bar, and every action bar helper then does
        /// nothing.
        /// </summary>
        private ActionBar _actionBar;
        /// <summary>
        /// Set by SetActionBarLogo; SetHelpOverlay reads it to pick the help icon in the logo
        /// layout.
        /// </summary>
        private bool _actionBarLogo;

        private NetworkChangeReceiver _receiver;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // Slide-in animation on opening; Finish plays the opposite slide.
            OverridePendingTransition(Resource.Animation.slide_in_left, Resource.Animation.slide_out_right);

            // Created once; registered in OnResume and unregistered in OnPause, so it is only
            // registered while the activity is in the foreground.
            _receiver = new NetworkChangeReceiver();

            var actionBar = ActionBar;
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
                System.Console.WriteLine("ERROR: No reference to actionbar.....");
            }

			//Set default language, https://developer.xamarin.com/recipes/android/os_device_resources/os_usage/set_app_language/
			LocaleHelper.UpdateLocale();
        }

        /// <summary>
        /// The animation is set after base.Finish so that it applies to the closing transition.
        /// </summary>
        public override void Finish ()
        {
            base.Finish ();
            OverridePendingTransition(Resource.Animation.slide_in_right, Resource.Animation.slide_out_left);
        }

		/**
		 * Hide title text and replace it with norderex logo logo
		 * 
		 * @param isLogo Set logo or not (required for ChooseHall and Treatments when set to Offline/Online-mode
		 */
        protected void SetActionBarLogo(bool isLogo)
        {
            // Passing false does nothing; it does not switch back to the title layout.
            if (isLogo && _actionBar != null)
            {
                _actionBar.SetCustomView(Resource.Layout.HallActionBarLayout);
                _actionBarLogo = true;
            }
        }

		/**
		 * Update title for an activity
		 * @param isPrevMenu True indicate an extra back arrow should be visible, default is false
		 */
        protected void SetActionBarTitle(string text, bool isPrevMenu = false)
        {
            if (_actionBar != null)
            {
                // This replaces the custom view, so SetActionBarLogo must not be called after it,
                // or the title is lost.
                _actionBar.SetCustomView(Resource.Layout.ActionBarLayout);

                var titleTextView = _actionBar.CustomView.FindViewById<TextView>(Resource.Id.titleTextView);
                titleTextView.Text = text;

                var backView = _actionBar.CustomView.FindViewById<ImageView>(Resource.Id.backImageView);

                if(isPrevMenu)
                {
                    backView.SetImageResource(Resource.Drawable.backarrow);
                }

                //Go back to previous activity
                backView.Click += (object sender, EventArgs e) =>
                    {
                        Finish();
                    };
            }
        }

        /// <summary>
        /// Call after SetActionBarTitle or SetActionBarLogo, because the icon is looked up in the
        /// current custom view.
        /// </summary>
        protected void SetHelpOverlay(int resId)
        {
            if (_actionBar != null)
            {
                ImageView helpImageView;

                if(_actionBarLogo)
                {
                    helpImageView = _actionBar.CustomView.FindViewById<ImageView>(Resource.Id.helpImageLogoView);
                }
                else
                {
                    helpImageView = _actionBar.CustomView.FindViewById<ImageView>(Resource.Id.helpImageView);
                }

                helpImageView.Visibility = ViewStates.Visible;

                // Each call adds another handler, so it should be called once per activity.
                helpImageView.Click += (object sender, EventArgs e) =>
                    {
                        var dialog = new FLHelpOverlayDialog(this, resId);
                        dialog.Show();
                    };
            }
        }

        protected override void OnPause()
        {
            base.OnPause();

            // This must pair with the register call in OnResume, because unregistering a receiver
            // that was never registered throws.
            if(_receiver != null)
                UnregisterReceiver(_receiver);
            
        }

        protected override void OnResume()
        {
            base.OnResume();

            if(_receiver != null)
            {
				// Listen to change in network status
                var networkChangeFilter = new IntentFilter("android.net.conn.CONNECTIVITY_CHANGE");
                RegisterReceiver(_receiver, networkChangeFilter);
            }

			//Set default language, https://developer.xamarin.com/recipes/android/os_device_resources/os_usage/set_app_language/
			LocaleHelper.UpdateLocale();
        }
    }
}
