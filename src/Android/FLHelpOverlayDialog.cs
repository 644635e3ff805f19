/*
 * Shows a help image in a dialog with no title and a transparent window background. The
 * constructor keeps the drawable resource id, and OnCreate loads that image into the layout's
 * image view, stretched to fill it. A tap on the image or outside the dialog closes it.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Widget;
using NordeRex.Core.Shared.DAL.Model;
using NordeRex.Core.Shared.Language;
using Android.Graphics.Drawables;
using Android.Views;

namespace NordeRex.Android
{
	public class FLHelpOverlayDialog: Dialog
	{
		int _resId;

		public FLHelpOverlayDialog (Context context, int resId): base(context) 
		{
			_resId = resId;
		}
		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);

			// The no-title feature must be requested before SetContentView.
			RequestWindowFeature((int)WindowFeatures.NoTitle);
		
			Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));

			SetContentView(Resource.Layout.FLHelpOverlayLayout);

            SetCanceledOnTouchOutside(true);


			var image = FindViewById<ImageView>(Resource.Id.helpOverlayImage);
			image.SetScaleType(ImageView.ScaleType.FitXy);
			image.SetImageResource(_resId);
			 // A tap on the image closes the dialog, then drops the image's drawing cache and
			 // bitmap.
			 image.Click += delegate(object e, EventArgs f) 
				 { 
					Dismiss();
					image.DestroyDrawingCache();
					image.SetImageBitmap(null);
					image = null;
				};

		}
	}
}
