/*
 * Shows one saved farm task read-only and lets the user mark it done. OnCreate fills in the
 * labels, then loads the task from the intent's TaskID or TaskGUID extras into _farmTask and
 * copies its fields into the views. The Done handler stamps the completion time and saves the task
 * on a background thread, then closes the activity.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using NordeRex.Core.Shared.DAL.Model;
using NordeRex.Android.Helpers;
using NordeRex.Core.Shared.Language;

namespace NordeRex.Android
{
    [Activity(ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait)]
    public class TaskActionActivity : FlBaseActivity
    {
        /// <summary>
        /// Stays null if the intent names no task or GetTask finds none; the Done handler then does
        /// nothing.
        /// </summary>
        private FarmTask _farmTask;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetActionBarTitle(LanguageHelper.SharedHelper.GetText("Task"), false);
            SetHelpOverlay(OverlayHelper.GetOverlay(OverlayHelper.HelpScreen.ViewTask));

            SetContentView(Resource.Layout.Task);

            FindViewById<TextView>(Resource.Id.Task_TitleLabel).Text = LanguageHelper.SharedHelper.GetText("Title");
            FindViewById<TextView>(Resource.Id.Task_LocationLabel).Text = LanguageHelper.SharedHelper.GetText("Location");
            FindViewById<TextView>(Resource.Id.Task_NoteLabel).Text = LanguageHelper.SharedHelper.GetText("Note");
            FindViewById<TextView>(Resource.Id.Task_AssignedLabel).Text = LanguageHelper.SharedHelper.GetText("AssignedTo");
            FindViewById<TextView>(Resource.Id.Task_DateLabel).Text = LanguageHelper.SharedHelper.GetText("Date");
            FindViewById<TextView>(Resource.Id.Task_RepeatLabel).Text = LanguageHelper.SharedHelper.GetText("Repeat");
            FindViewById<TextView>(Resource.Id.Task_RepeatUntilLabel).Text = LanguageHelper.SharedHelper.GetText("RepeatUntil");

            var taskTitleText = FindViewById<TextView>(Resource.Id.Task_Title);
            var taskLocationText = FindViewById<TextView>(Resource.Id.Task_Location);
            var taskNoteText = FindViewById<TextView>(Resource.Id.Task_Note);
            var taskAssignedTo = FindViewById<TextView>(Resource.Id.Task_AssignedTo);
            var taskDate = FindViewById<TextView>(Resource.Id.Task_Date);
            var taskRepeat = FindViewById<TextView>(Resource.Id.Task_Repeat);
            var taskRepeatUntil = FindViewById<TextView>(Resource.Id.Task_RepeatUntil);

            var doneBtn = FindViewById<Button>(Resource.Id.Task_DoneBtn);
            doneBtn.Text = LanguageHelper.SharedHelper.GetText("Done");
            doneBtn.Click += (object e, EventArgs f) =>
            {
                // Without a task there is nothing to mark done.
                if (_farmTask == null)
                    return;
                var progressDialog = ProgressDialog.Show(this, "", LanguageHelper.SharedHelper.GetText("Saving"), true);
                new System.Threading.Thread(new System.Threading.ThreadStart(delegate()
                {
                    // The completion time is the moment the worker runs; Save is called without a
                    // reachability argument.
                    _farmTask.Completed = DateTime.Now;
                    _farmTask.Save();

                    RunOnUiThread(() => progressDialog.Dismiss());
                    RunOnUiThread(() => Toast.MakeText(this, LanguageHelper.SharedHelper.GetText("Saved"), ToastLength.Short).Show());
                    RunOnUiThread(Finish);
                })).Start();
            };

            // -1 is the fallback when the intent has no TaskID extra.
            var id = Intent.GetIntExtra("TaskID", -1);
            var guid = Intent.GetStringExtra("TaskGUID");

            // The task is loaded when the ID is non-negative or the GUID is non-empty; e.g. an ID
            // of -1 with no GUID loads nothing.
            if (id >= 0 || !string.IsNullOrEmpty(guid))
            {
                // An ID of 0 is passed to GetTask as -1; e.g. ID 0 with GUID "g" calls GetTask(-1,
                // "g").
                _farmTask = (id == 0) ? FarmTask.GetTask(-1, guid) : FarmTask.GetTask(id, guid);

                if (_farmTask != null)
                {
                    taskTitleText.Text = _farmTask.Title;
                    taskLocationText.Text = _farmTask.Location;
                    taskNoteText.Text = _farmTask.Note;

                    // Only positive IDs are looked up, so a task saved with the create screen's -1
                    // leaves the assignee text as the layout had it.
                    if (_farmTask.AssignedToUserID > 0)
                    {
                        // SingleOrDefault gives null when no user matches, and throws if two users
                        // share the ID.
                        var user = NordeRex.Core.Shared.DAL.Model.User.GetUsers().SingleOrDefault(x => x.UserID == _farmTask.AssignedToUserID);

                        if (user != null)
                        {
                            taskAssignedTo.Text = user.Name;
                        }
                    }

                    taskDate.Text = UIHelper.DateToString(_farmTask.Date);
                    // RepeatInterval is used as an index into the same TaskHelper.Repeat list the
                    // create screen takes it from.
                    taskRepeat.Text = TaskHelper.Repeat[_farmTask.RepeatInterval];

                    // DateTime.MinValue stands for no end date and is shown as empty text.
                    if (_farmTask.RepeatUntil != DateTime.MinValue)
                    {
                        taskRepeatUntil.Text = UIHelper.DateToString(_farmTask.RepeatUntil);
                    }
                    else
                    {
                        taskRepeatUntil.Text = string.Empty;
                    }
                }
            }
        }
    }
}
