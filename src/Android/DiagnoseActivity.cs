/*
 * Shows one diagnose named by the DiagnoseId intent extra: its media image if it has one, its
 * name, and its description followed by the first preparation's description.
 */
using System.Linq;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using NordeRex.Core.Shared.DAL.Model;
using NordeRex.Core.Shared.DAL;
using NordeRex.Core.Shared.Language;

namespace NordeRex.Android
{
	[Activity (ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait)]
	public class DiagnoseActivity : FlBaseActivity
	{

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			SetContentView (Resource.Layout.Diagnose);

			SetActionBarTitle (LanguageHelper.SharedHelper.GetText("Diagnose"), false);

			var image = FindViewById<ImageView> (Resource.Id.image);
			var title = FindViewById<TextView> (Resource.Id.title);
			var content = FindViewById<TextView> (Resource.Id.content);

			// A missing extra gives -1 and the not-found title, while an id that finds no diagnose
			// leaves every view empty.
			var diagnoseId = Intent.GetIntExtra ("DiagnoseId", -1);
			if (diagnoseId >= 0) {
				var diagnose = Diagnose.GetDiagnose (diagnoseId);
				if (diagnose != null) {
					// A MediaID of zero or less means no image, and a null path also leaves the
					// image view untouched.
					if (diagnose.MediaID > 0) {
						var bitmapPath = EntityManager.Instance.GetMediaImage (diagnose.MediaID);
						if (bitmapPath != null) {
							var bitmap = global::Android.Graphics.BitmapFactory.DecodeFile (bitmapPath);
							image.SetImageBitmap(bitmap);
							image.SetScaleType (ImageView.ScaleType.FitCenter);
						}
					}
					title.Text = diagnose.Name;

					var contentText = diagnose.Description; 
					var preparations = DiagnosePreparation.GetDiagnosePreparations (diagnose.DiagnoseID);
					// Only the first preparation's text is appended, after a newline, and only
					// when it is not blank; description "X" and preparation "Y" give "X\nY".
					if (preparations != null && preparations.Any ()) {
						var preparationText = preparations.FirstOrDefault ().Description;
						if (!string.IsNullOrWhiteSpace (preparationText)) {
							contentText = contentText + "\n" + preparationText;
						}
					}
					content.Text = contentText;
				}
			} else {
				title.Text = "Diagnose not found!";
			}
		}
	}
}
