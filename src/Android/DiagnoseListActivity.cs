/*
 * Lists diagnoses for picking one. A tap returns the chosen id as the "diagnoseId" result extra
 * and closes the screen, and CreateTreatmentActivity reads that extra in OnActivityResult.
 */
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Util;
using Android.Graphics;
using NordeRex.Core.Shared.DAL;
using NordeRex.Core.Shared.DAL.Model;
using Newtonsoft.Json;
using NordeRex.Android.Adapters;
using NordeRex.Core.Shared.Language;
using NordeRex.Android.Helpers;

namespace NordeRex.Android
{
	[Activity(ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait)]
	public class DiagnoseListActivity : FlBaseListActivity
	{
		/// <summary>
		/// Holds ids and names in adapter order, so a clicked position indexes straight into it.
		/// </summary>
		private List<KeyValuePair<int, string>> _dataList;
		private bool _onlyTreatable;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			SetActionBarTitle (LanguageHelper.SharedHelper.GetText("ChooseDiagnose"), false);
            SetHelpOverlay(OverlayHelper.GetOverlay(OverlayHelper.HelpScreen.ChooseDiagnose));

			// When the caller sets onlyTreatable, BuildData skips diagnoses that are not
			// treatable; without the extra, all are listed.
			_onlyTreatable = this.Intent.GetBooleanExtra("onlyTreatable", false);

			_dataList = BuildData();
			ListAdapter = new DiagnoseListAdapter(this, _dataList);
		}

		private List<KeyValuePair<int, string>> BuildData()
		{
			var list = new List<KeyValuePair<int, string>>();
			var diagnoses = Diagnose.GetDiagnoses();
			foreach (var diagnose in diagnoses)
			{
				if (!_onlyTreatable || diagnose.IsTreatable)
				{
					list.Add(new KeyValuePair<int, string>(diagnose.DiagnoseID, diagnose.Name));
				}
			}
			return list;
		}

		protected override void OnListItemClick(ListView l, View v, int position, long id)
		{
			base.OnListItemClick(l, v, position, id);

			// The intent only carries the result back; nothing is started with it.
			var data = new Intent (this, typeof(CreateTreatmentActivity));
			data.PutExtra("diagnoseId", _dataList[position].Key);
			SetResult (Result.Ok, data);
			this.Finish ();
		}
	}
}
