/*
 * Shows the halls that have due items under translated column titles, and opens the treatment list
 * for a tapped hall. The adapter is rebuilt from fresh data on every resume, so the list reflects
 * changes made while another activity was in front. On first launch this means LoadList runs in
 * OnCreate and again in OnResume.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using NordeRex.Android.Adapters;
using NordeRex.Android.Helpers;
using NordeRex.Android.Receivers;
using NordeRex.Core.Shared.DAL.Model;
using Android.Views;
using Android.Widget;
using NordeRex.Core.Shared.SAL;
using NordeRex.Core.Shared.Language;

namespace NordeRex.Android
{
    [Activity(ScreenOrientation=global::Android.Content.PM.ScreenOrientation.Portrait)]	
    public class HallSelectListActivity: FlBaseActivity
    {
        private ListView _listView;
        private HallListAdapter _adapter;
        private Hall _selectedHall;
        /// <summary>
        /// Request code passed to StartActivityForResult when the treatment list is opened.
        /// </summary>
        const int RequestCode = 4454;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetActionBarTitle(LanguageHelper.SharedHelper.GetText("ChooseHall"), true);
            SetHelpOverlay(OverlayHelper.GetOverlay(OverlayHelper.HelpScreen.ChooseHall));

            SetContentView(Resource.Layout.HallListLayout);

            _listView = FindViewById<ListView>(Resource.Id.listView1);

            TextView hallTextView = FindViewById<TextView>(Resource.Id.hallTitle);
            TextView dueTextView = FindViewById<TextView>(Resource.Id.dueTitle);

            hallTextView.Text = LanguageHelper.SharedHelper.GetText("Hall");
            dueTextView.Text = LanguageHelper.SharedHelper.GetText("OverDueAndToday");

            LoadList();

            _listView.ItemClick += (object sender, AdapterView.ItemClickEventArgs args) =>
                {
                    // The adapter indexer maps the tapped position to its hall, and that hall's ID
                    // is passed to TreatmentListActivity as the "HallID" extra.
                    var hall = _adapter[args.Position];
                    _selectedHall = hall;

                    var intent = new Intent(this, typeof(TreatmentListActivity));
                    intent.PutExtra("HallID", hall.HallID);
                    StartActivityForResult(intent, RequestCode);
                };
        }

        private List<Hall> BuildData()
        {
            return Hall.GetHallsWithDueItems();
        }

        private void LoadList()
        {
            _adapter = new HallListAdapter(this, BuildData());
            _listView.Adapter = _adapter;
        }

        protected override void OnResume()
        {
            base.OnResume();

            // The null check keeps LoadList from running before OnCreate has found the list view.
            if (_listView != null)
                LoadList();
        }
    }
}
