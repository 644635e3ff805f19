/*
 * Shows the main menu as a list. OnCreate builds one MainMenuAdapterItem per entry in screen order
 * and attaches each entry's handler. The ListView's ItemClick then calls Click on the item at the
 * tapped position. A change-farm entry is added only when more than one farm exists, and a
 * textless entry closes the list. Logout asks for confirmation, warns about unsynced items, clears
 * stored credentials, deletes all entities and returns to LoginActivity. OnResume refreshes the
 * sync date and farm name whenever the menu returns to the front.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using NordeRex.Android.Adapters;
using NordeRex.Android.Controls;
using NordeRex.Android.Helpers;
using NordeRex.Core.Shared.DAL;
using NordeRex.Core.Shared.DAL.Model;
using NordeRex.Core.Shared.Language;

namespace NordeRex.Android
{
	[Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainMenuActivity : FlBaseActivity
    {
        /// <summary>
        /// The order here is the on-screen order; the position given to ItemClick indexes this list
        /// directly.
        /// </summary>
        List<MainMenuAdapterItem> _items;
	    FLStatusBar _statusBar;
        FLCurrentFarmBar _farmBar;

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
            SetContentView(Resource.Layout.MainMenu);
            SetActionBarLogo(true);
            SetHelpOverlay(OverlayHelper.GetOverlay(OverlayHelper.HelpScreen.MainMenu));

            _statusBar = FindViewById<FLStatusBar>(Resource.Id.statusbarview);
            
            _farmBar = FindViewById<FLCurrentFarmBar>(Resource.Id.farm_current_farm_bar);

            _items = new List<MainMenuAdapterItem>();
            // menu items of the MainMenu
            _items.Add(new MainMenuAdapterItem { Text = LanguageHelper.SharedHelper.GetText("RegisterTreatment"), ImageResourceId = Resource.Drawable.MivetiaIconSykdomsregistrering });
            // Count - 1 is the entry just added, so each handler is attached to its own entry.
            _items[_items.Count - 1].OnItemClick += CreateTreatmentClick;

            _items.Add(new MainMenuAdapterItem { Text = LanguageHelper.SharedHelper.GetText("TreatmentList"), ImageResourceId = Resource.Drawable.MivetiaIconSykdomsoversikt });
            _items[_items.Count - 1].OnItemClick += TreatmentListClick;

            _items.Add(new MainMenuAdapterItem { Text = LanguageHelper.SharedHelper.GetText("TaskList"), ImageResourceId = Resource.Drawable.MivetiaIconOppgaver});
            _items[_items.Count - 1].OnItemClick += TaskListClick;

            _items.Add(new MainMenuAdapterItem { Text = LanguageHelper.SharedHelper.GetText("Weighing"), ImageResourceId = Resource.Drawable.MivetiaIconVeiing });
            _items[_items.Count - 1].OnItemClick += WeighingClick;

            _items.Add(new MainMenuAdapterItem { Text = LanguageHelper.SharedHelper.GetText("RegisterDeath"), ImageResourceId = Resource.Drawable.MivetiaIconDoyrkfall });
            _items[_items.Count - 1].OnItemClick += RegisterDeathClick;

            _items.Add(new MainMenuAdapterItem { Text = LanguageHelper.SharedHelper.GetText("RegisterTermination"), ImageResourceId = Resource.Drawable.MivetiaIconAvgang });
            _items[_items.Count - 1].OnItemClick += RegisterTerminationClick;

            _items.Add(new MainMenuAdapterItem { Text = LanguageHelper.SharedHelper.GetText("FodderUsage"), ImageResourceId = Resource.Drawable.MivetiaIconFoerforbruk });
            _items[_items.Count - 1].OnItemClick += FeedUsageClick;

            _items.Add(new MainMenuAdapterItem { Text = LanguageHelper.SharedHelper.GetText("Statistics"), ImageResourceId = Resource.Drawable.MivetiaIconStatistikk });
            _items[_items.Count - 1].OnItemClick += StatisticsClick;

            _items.Add(new MainMenuAdapterItem { Text = LanguageHelper.SharedHelper.GetText("LogList"), ImageResourceId = Resource.Drawable.MivetiaIconLogg });
            _items[_items.Count - 1].OnItemClick += LogListClick;
            
            _items.Add(new MainMenuAdapterItem { Text = LanguageHelper.SharedHelper.GetText("PreparationUsage"), ImageResourceId = Resource.Drawable.MivetiaIconKatalog });
            _items[_items.Count - 1].OnItemClick += DrugsListClick;

            _items.Add(new MainMenuAdapterItem { Text = LanguageHelper.SharedHelper.GetText("Logout"), ImageResourceId = Resource.Drawable.MivetiaIconLoggut });
            _items[_items.Count - 1].OnItemClick += LogoutClick;

            // With one farm or none there is nothing to switch to, so the entry is left out.
            if(Farm.GetFarms().Count > 1)
            {
                _items.Add(new MainMenuAdapterItem {Text = LanguageHelper.SharedHelper.GetText("ChangeFarm"), ImageResourceId = Resource.Drawable.MivetiaIconEndreAnlegg});
                _items[_items.Count - 1].OnItemClick += ChangeFarmClick;
            }

            // A blank last entry: with no text and an image ID of 0, the adapter hides both its
            // image and its top divider.
            _items.Add(new MainMenuAdapterItem { Text = "" });

            var view = FindViewById<ListView>(Resource.Id.MainMenuList);
            view.Adapter = new MainMenuAdapter(this, _items);
            // e.Position matches _items because the adapter shows this same list in the same
            // order.
            view.ItemClick += (sender, e) => _items[e.Position].Click();

        }

        /// <summary>
        /// Logging out takes up to two confirmations: this one, and a warning from
        /// LogoutCheckUnsyncedItems when unsynced items exist.
        /// </summary>
        protected void LogoutClick(object sender, System.EventArgs e)
        {
            var dialog = new AlertDialog.Builder(this);
            dialog.SetMessage(LanguageHelper.SharedHelper.GetText("ConfirmLogout"));
            dialog.SetPositiveButton(LanguageHelper.SharedHelper.GetText("Ok"), (s, args) => LogoutCheckUnsyncedItems());
            dialog.SetNegativeButton(LanguageHelper.SharedHelper.GetText("Cancel"), (s, args) => {} );
            dialog.Create().Show();
        }

        private void LogoutCheckUnsyncedItems()
        {
            // OK still logs out even with unsynced items; Cancel keeps the user in the menu.
            if(EntityManager.Instance.HasUnsyncedItems())
            {
                var dialog = new AlertDialog.Builder(this);
                dialog.SetMessage(LanguageHelper.SharedHelper.GetText("UnsyncedError"));
                dialog.SetPositiveButton(LanguageHelper.SharedHelper.GetText("Ok"), (s, args) => Logout());
                dialog.SetNegativeButton(LanguageHelper.SharedHelper.GetText("Cancel"), (s, args) => { });
                dialog.Create().Show();
            }
            else
            {
                Logout();
            }
        }

	    protected void FeedUsageClick(object sender, System.EventArgs e)
        {
            StartActivity(typeof(FodderUsageActivity));
        }

        protected void CreateTreatmentClick(object sender, System.EventArgs e)
        {
            StartActivity(typeof(CreateTreatmentActivity));
        }

        protected void TreatmentListClick(object sender, System.EventArgs e)
        {
            StartActivity(typeof(HallSelectListActivity));
        }

        protected void DrugsListClick(object sender, System.EventArgs e)
        {
            StartActivity(typeof (PreparationListActivity));
        }

        protected void RegisterDeathClick(object sender, System.EventArgs e)
        {
            StartActivity(typeof(RegisterDeathActivity));
        }

        protected void RegisterTerminationClick(object sender, System.EventArgs e)
        {
            StartActivity(typeof (RegisterTerminationActivity));
        }

        protected void StatisticsClick(object sender, System.EventArgs e)
        {
            StartActivity(typeof (StatisticsActivity));
        }

        protected void LogListClick(object sender, System.EventArgs e)
        {
            StartActivity(typeof(LogListActivity));
        }

        protected void ChangeFarmClick(object sender, System.EventArgs e)
        {
            StartActivity(typeof(ChangeFarmActivity));
        }
        
        // TASKS MAIN MENU CLICK
        protected void TaskListClick(object sender, System.EventArgs e)
        {
            StartActivity(typeof(TaskListActivity));
        }
        
        protected void WeighingClick(object sender, System.EventArgs e)
        {
            StartActivity(typeof(RegisterWeighingActivity));
        }

        /// <summary>
        /// Clears only the login fields and keeps the rest of the record. LoginActivity then
        /// neither auto-logs in nor allows offline login, since both need a CHR number, username
        /// and password.
        /// </summary>
        private void Logout()
        {
            var settings = Settings.GetSettings();

            // With no stored record there is nothing to clear, but entities are still deleted
            // below.
            if(settings != null)
            {
                // remove login and password from db
                settings.CHRNumber = null;
                settings.Username = null;
                settings.Password = null;
                settings.Save();
            }

            // All local entities are removed before returning to the login screen.
            EntityManager.Instance.DeleteAllEntities();

            StartActivity(typeof(LoginActivity));
            // Finishing removes the menu, so Back from the login screen does not return to it.
            Finish();
        }

        /// <summary>
        /// Runs on first show and on each return from a sub-screen, so the sync date and farm name
        /// reflect changes made there, such as a farm switch.
        /// </summary>
        protected override void OnResume ()
        {
            base.OnResume ();

            // Each bar is updated only when FindViewById found it in the layout.
            if(_statusBar != null)
            {
                var settings = Settings.GetSettings();
                if(settings != null)
                    _statusBar.SetSyncDate(settings.LatestSync);
            }

            if (_farmBar != null)
            {
                _farmBar.UpdateFarmName();
            }
        }
    }
}
