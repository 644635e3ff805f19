/*
 * Lets the user pick an animal type from a list and hands the choice back to the activity that
 * started it. The loaded list is kept in a field and also given to the adapter, so a clicked
 * position indexes the same entry the user saw.
 */
using Android.App;
using Android.OS;
using NordeRex.Android.Adapters;
using System.Collections.Generic;
using NordeRex.Core.Shared.DAL.Model;
using Android.Content;
using NordeRex.Core.Shared.Language;
using NordeRex.Android.Helpers;
namespace NordeRex.Android
{
    [Activity (ScreenOrientation=global::Android.Content.PM.ScreenOrientation.Portrait)]			
	public class AnimalTypeListActivity : FlBaseListActivity
	{
		private List<AnimalType> _dataList;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			SetActionBarTitle(LanguageHelper.SharedHelper.GetText("ChooseType"), false);
            SetHelpOverlay(OverlayHelper.GetOverlay(OverlayHelper.HelpScreen.AnimalType));

			_dataList = BuildData();

			ListAdapter = new AnimalTypeListAdapter(this, _dataList);
		}


		private List<AnimalType> BuildData()
		{	
			return AnimalType.GetAnimalTypes();
		}

		protected override void OnListItemClick (global::Android.Widget.ListView l, global::Android.Views.View v, int position, long id)
		{
			base.OnListItemClick (l, v, position, id);

			var returnIntent = new Intent(this, typeof(CreateTreatmentActivity));
			returnIntent.PutExtra("animalTypeId", _dataList[position].AnimalTypeID);
			// The chosen ID goes back to the caller as the "animalTypeId" extra with an Ok result,
			// and Finish then closes this screen.
			SetResult(Result.Ok, returnIntent);
			Finish();
			return;
		}
	}
}
