/*
 * Bottom bar showing the time of the last synchronisation on the left and an animated sync icon on
 * the right. Tapping the icon starts the animation and runs SynchronizeTask on a new thread; the
 * toasts, the error dialog, stopping the animation and the new sync time are all posted back
 * through Application.SynchronizationContext. The running animation serves as a busy flag, so a
 * tap during a sync is ignored. After each attempt the label is reloaded from Settings.LatestSync.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;
using NordeRex.Android.Helpers;
using NordeRex.Core.Shared.DAL;
using NordeRex.Core.Shared.DAL.Model;
using NordeRex.Core.Shared.Language;
using System;
using System.Threading;

namespace NordeRex.Android.Controls
{
	public sealed class FLStatusBar : RelativeLayout
	{
		private TextView _syncDateTextView;
		private AnimationDrawable _syncIconDrawable;

		public FLStatusBar (Context context) : this (context, null)
		{ }

		public FLStatusBar (Context context, IAttributeSet attrs) : base (context, attrs)
		{
			_syncDateTextView = new TextView(context);
			_syncDateTextView.SetTextColor(Color.White);

			RelativeLayout.LayoutParams syncDateTextViewLayoutParameters = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
			syncDateTextViewLayoutParameters.AddRule(LayoutRules.CenterVertical);
			syncDateTextViewLayoutParameters.LeftMargin = 20;
			_syncDateTextView.LayoutParameters = syncDateTextViewLayoutParameters;

			ImageView syncImageView = new ImageView(context);
			// The cast fails unless the sync_animation resource is an animation list.
			_syncIconDrawable = (AnimationDrawable)Resources.GetDrawable(Resource.Drawable.sync_animation);
			syncImageView.SetImageDrawable(_syncIconDrawable);

			RelativeLayout.LayoutParams syncImageLayoutParameters = new RelativeLayout.LayoutParams(UIHelper.ConvertDpToPixel(context,32), UIHelper.ConvertDpToPixel(context,32));
			syncImageLayoutParameters.AddRule(LayoutRules.AlignParentRight);
			syncImageLayoutParameters.AddRule(LayoutRules.CenterVertical);
			syncImageLayoutParameters.RightMargin = 20;
			syncImageLayoutParameters.BottomMargin = 20;
			syncImageView.LayoutParameters = syncImageLayoutParameters;

			syncImageView.Click += (object sender, EventArgs e) => 
			{
				if(!_syncIconDrawable.IsRunning)
				{
					StartSyncAnimation();

					// Move to new thread
					var newThread = new Thread(() => {
						// When SynchronizeTask caught an exception it has already posted an alert,
						// so this failure toast appears as well.
						if(!SynchronizeTask())
						{
							// Error
							Application.SynchronizationContext.Post(_ => 
								{
									Toast.MakeText(Context, LanguageHelper.SharedHelper.GetText("SyncError"), ToastLength.Short).Show();
								}, null);
						}

						// Posted on both outcomes, so the icon stops and the label is re-read
						// whether the sync succeeded or not.
						Application.SynchronizationContext.Post(_ => 
							{
								StopSyncAnimation();
								SetSyncDate (Settings.GetSettings().LatestSync);
							}, null);
					});
					newThread.Start();
				}
			};
			Clickable = false;


			Click += (object sender, EventArgs e) => 
			{
			};

			// Puts the icon on its first frame and shows the stored sync time before any sync
			// runs.
			StopSyncAnimation();
			SetSyncDate (Settings.GetSettings().LatestSync);

			AddView(_syncDateTextView);
			AddView(syncImageView);

			SetGravity(GravityFlags.Bottom);
		}

		public void SetSyncDate(DateTime date)
		{
		if(_syncDateTextView != null)
		{
			// 24-hour time with an unpadded hour, then day-month-year separated by dashes.
			_syncDateTextView.Text = String.Format ("{0:H:mm:ss dd-MM-yyyy}", date);
		}
		}

		private void StartSyncAnimation()
		{
			if(!_syncIconDrawable.IsRunning)
			{
				_syncIconDrawable.Start();
			}
		}

		private void StopSyncAnimation()
		{
			if(_syncIconDrawable.IsRunning)
			{
				_syncIconDrawable.Stop();
				// Rewinds to the first frame so the idle icon does not stop mid-animation.
				_syncIconDrawable.SelectDrawable(0);
			}
		}

		/// <summary>
		/// Runs on the background thread. It returns false without a toast when the server is
		/// unreachable, and otherwise posts a "SynchronizesData" toast. It returns true only when
		/// SynchronizeData reports success; a false result or an exception both end in false.
		/// </summary>
		private bool SynchronizeTask()
		{
			var settings = Settings.GetSettings();

			if (!Reachability.IsNordeRexReachable())
			{
				return false;
			}

			Application.SynchronizationContext.Post(_ => 
				{
					Toast.MakeText(Context, LanguageHelper.SharedHelper.GetText("SynchronizesData"), ToastLength.Short).Show();
				}, null);

			try
			{
				if (EntityManager.Instance.SynchronizeData(settings, true))
				{
					return true;
				}
			}
			catch (Exception ex)
			{
				Application.SynchronizationContext.Post(
					_ => 
					{
						AlertDialog.Builder builder = new AlertDialog.Builder(Context);
						builder.SetMessage(ex.Message);
						builder.SetTitle("Sync Error");
						builder.Show();
					}, null);
			}

			return false;
		}
	}
}
