/*
 * Lets the user pick a date range and shows farm statistics for it as a column of text blocks and
 * images. The button first checks on the UI thread that the current farm has female animals. It
 * then fetches the items for the range on a worker thread, clears the layout and adds one view per
 * item. Views are built on the worker thread but added to the layout only through RunOnUiThread,
 * and the last fetched list stays in StatisticsItems.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using NordeRex.Android.Controls;
using NordeRex.Android.Helpers;
using NordeRex.Android.ViewModels;
using NordeRex.Core.Shared.Language;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;


namespace NordeRex.Android
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]			
    public class StatisticsActivity : FlBaseActivity
    {
        /// <summary>
        /// Holds the most recent result. It is replaced on each fetch and becomes null when
        /// GetStatistics returns null.
        /// </summary>
        List<NordeRex.Core.Shared.DAL.Model.StatisticsItem> StatisticsItems;
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetActionBarTitle(LanguageHelper.SharedHelper.GetText("Statistics"), true);
            SetHelpOverlay(OverlayHelper.GetOverlay(OverlayHelper.HelpScreen.Statistics));

            SetContentView(Resource.Layout.StatisticsLayout);

            var fromDatePicker = FindViewById<FLDatePicker>(Resource.Id.from_date);
            var toDatePicker = FindViewById<FLDatePicker>(Resource.Id.to_date);

            var getStatisticsButton = FindViewById<Button>(Resource.Id.show_statistics_button);
            getStatisticsButton.Text = LanguageHelper.SharedHelper.GetText("GetStatistics");

            // The range starts 14 days back by default; the end date is left to the picker.
            fromDatePicker.SelectedDate = DateTime.Now.AddDays(-14);

            var imagesLayout = FindViewById<LinearLayout>(Resource.Id.statisticsImages);
            var defaultStatisticsTextTextView = new TextView(this);
            defaultStatisticsTextTextView.Text = LanguageHelper.SharedHelper.GetText("DefaultStatisticsText");
            // Placeholder text shown until the first successful fetch clears the layout. It is
            // centred, with a 100-pixel margin above and 20 pixels on each side.
            var param = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent) { Gravity = GravityFlags.Center, TopMargin = 100, LeftMargin = 20, RightMargin = 20 };
            defaultStatisticsTextTextView.LayoutParameters = param;
            imagesLayout.AddView(defaultStatisticsTextTextView);

            getStatisticsButton.Click += (e, r) =>
            {
                var farm = NordeRex.Core.Shared.DAL.Model.Farm.GetCurrentFarm();
                // This check runs before any dialog or thread is created. With no current farm or
                // no female animals, only a toast is shown.
                if (farm == null || farm.AnimalFemaleCount <= 0)
                {
                    Toast.MakeText(this, LanguageHelper.SharedHelper.GetText("StatisticsNoAnimals"), ToastLength.Short).Show();
                    return;
                }
                var progressDialog = ProgressDialog.Show(this, "", LanguageHelper.SharedHelper.GetText("DownloadingStatistics"), true);
                new Thread(() =>
                {
                    try
                    {
                        // Returning inside the try still runs the finally block, so the dialog
                        // closes after the date error toast.
                        if (fromDatePicker.SelectedDate > toDatePicker.SelectedDate)
                        {
                            RunOnUiThread(() =>
                            {
                                Toast.MakeText(this, LanguageHelper.SharedHelper.GetText("DateError"), ToastLength.Short).Show();
                            });
                            return;
                        }

                        StatisticsItems = NordeRex.Core.Shared.DAL.Model.StatisticsItem.GetStatistics(fromDatePicker.SelectedDate, toDatePicker.SelectedDate);

                        if (StatisticsItems == null)
                        {
                            RunOnUiThread(() =>
                            {
                                Toast.MakeText(this, LanguageHelper.SharedHelper.GetText("DownloadingStatisticsError"), ToastLength.Short).Show();
                            });
                            return;
                        }

                        // The clear is posted before any AddView from the loop. Posts from one
                        // thread run in order on the UI thread, so the old views are removed
                        // before the new ones appear.
                        RunOnUiThread(() => { imagesLayout.RemoveAllViews(); });

                        foreach (var statisticsItem in StatisticsItems)
                        {
                            TextView tv;
                            ImageView iv;

                            // Items titled "StatisticsText" hold Base64 of UTF-8 text in
                            // ImageAsString and are shown as a TextView; such an item with null
                            // content is skipped. Every other item is decoded as an image.
                            if (statisticsItem.Title == "StatisticsText")
                            {
                                if (statisticsItem.ImageAsString == null)
                                    continue;

                                tv = new TextView(this);
                                tv.Text = System.Text.UTF8Encoding.UTF8.GetString(Convert.FromBase64String(statisticsItem.ImageAsString));
                                RunOnUiThread(() => { imagesLayout.AddView(tv); });
                                continue;
                            }

                            try
                            {
                                // A bad image only skips its own item through the inner catch. Bad
                                // Base64 in a text item instead reaches the outer catch, which
                                // ends the loop and shows the download error toast.
                                var stream = new MemoryStream(Convert.FromBase64String(statisticsItem.ImageAsString));
                                iv = new ImageView(this);
                                iv.SetImageDrawable(global::Android.Graphics.Drawables.Drawable.CreateFromStream(stream, null));
                                var param2 = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);
                                iv.LayoutParameters = param2;
                                RunOnUiThread(() => { imagesLayout.AddView(iv); });
                            }
                            catch (Exception ex)
                            {
                                Log.Error("", ex.Message + "\n" + ex.StackTrace);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Error("", ex.Message + "\n" + ex.StackTrace);
                        RunOnUiThread(() =>
                        {
                            Toast.MakeText(this, LanguageHelper.SharedHelper.GetText("DownloadingStatisticsError"), ToastLength.Short).Show();

                        });
                    }
                    finally
                    {
                        // Runs on every path, including the early returns for a bad date range and
                        // a null result; the dialog is dismissed on the UI thread.
                        RunOnUiThread(progressDialog.Dismiss);
                    }
                }).Start();
            };
        }
    }
}
