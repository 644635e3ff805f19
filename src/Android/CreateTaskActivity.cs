/*
 * Builds the screen for creating a new farm task: it loads the layout, fills in the localized
 * labels and wires three click handlers. The repeat and assignee dialogs write the chosen repeat
 * index and user ID into two fields. The save handler reads those fields on a background thread
 * when it builds the FarmTask. The task is checked with GetIssues: any issues are shown together
 * in one toast, otherwise the task is saved and the activity closes. Every UI change made from the
 * worker thread goes through RunOnUiThread.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using NordeRex.Android.Helpers;
using NordeRex.Core.Shared.Language;
using Android.Text;

namespace NordeRex.Android
{
    [Activity(ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait)]
    public class CreateTaskActivity : FlBaseActivity
    {
        /// <summary>
        /// Index into TaskHelper.Repeat set by the repeat dialog; it stays 0 until the user picks
        /// an entry.
        /// </summary>
        private int _selectedRepeat;
        /// <summary>
        /// -1 means no user was picked; unless the assignee dialog changes it, -1 is what ends up
        /// in AssignedToUserID.
        /// </summary>
        private int _selectedUser = -1;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.CreateTask);
            SetActionBarTitle(LanguageHelper.SharedHelper.GetText("NewTask"), false);
            SetHelpOverlay(OverlayHelper.GetOverlay(OverlayHelper.HelpScreen.CreateTask));

            SetContentView(Resource.Layout.CreateTask);

            FindViewById<TextView>(Resource.Id.CreateTask_TitleLabel).Text = LanguageHelper.SharedHelper.GetText("Title");
            FindViewById<TextView>(Resource.Id.CreateTask_LocationLabel).Text = LanguageHelper.SharedHelper.GetText("Location");
            FindViewById<TextView>(Resource.Id.CreateTask_NoteLabel).Text = LanguageHelper.SharedHelper.GetText("Note");
            FindViewById<TextView>(Resource.Id.CreateTask_AssignedLabel).Text = LanguageHelper.SharedHelper.GetText("AssignedTo");
            FindViewById<TextView>(Resource.Id.CreateTask_DateLabel).Text = LanguageHelper.SharedHelper.GetText("Date");
            FindViewById<TextView>(Resource.Id.CreateTask_RepeatLabel).Text = LanguageHelper.SharedHelper.GetText("Repeat");
            FindViewById<TextView>(Resource.Id.CreateTask_RepeatUntilLabel).Text = LanguageHelper.SharedHelper.GetText("RepeatUntil");

            var taskTitleText = FindViewById<EditText>(Resource.Id.CreateTask_Title);
            var taskLocationText = FindViewById<EditText>(Resource.Id.CreateTask_Location);
            var taskNoteText = FindViewById<EditText>(Resource.Id.CreateTask_Note);
            var taskAssignedToBtn = FindViewById<TextView>(Resource.Id.CreateTask_AssignedTo);

            var taskDueDatePicker = FindViewById<NordeRex.Android.Controls.FLDatePicker>(Resource.Id.CreateTask_DueDate);
            var taskRepeatBtn = FindViewById<TextView>(Resource.Id.CreateTask_Interval);
            var taskRepeatUntilPicker = FindViewById<NordeRex.Android.Controls.FLDatePicker>(Resource.Id.CreateTask_Until);

            // Defaults the end date to one week ahead, e.g. a task created on the 3rd repeats
            // until the 10th.
            taskRepeatUntilPicker.SelectedDate = DateTime.Now.AddDays(7);
            // Shows the localized "No" until an entry from the repeat dialog replaces the text.
            taskRepeatBtn.Text = LanguageHelper.SharedHelper.GetText("No");

            // Title and location are capped at 30 typed characters; the note field gets no filter.
            taskTitleText.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(30) });
            taskLocationText.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(30) });

            var doneBtn = FindViewById<Button>(Resource.Id.CreateTask_CreateBtn);
            doneBtn.Text = LanguageHelper.SharedHelper.GetText("Save");
            doneBtn.Click += (object e, EventArgs f) =>
            {
                // Indeterminate dialog shown on the UI thread before the worker starts; both
                // branches below dismiss it.
                var progressDialog = ProgressDialog.Show(this, "", LanguageHelper.SharedHelper.GetText("Saving"), true);
                // Validation and saving run on a new thread so they do not block the UI.
                new System.Threading.Thread(new System.Threading.ThreadStart(delegate()
                {
                    // The repeat index and assignee come from the dialogs below.
                    var task = NordeRex.Core.Shared.DAL.Model.FarmTask.Create();
                    task.Title = taskTitleText.Text;
                    task.Note = taskNoteText.Text;
                    task.Date = taskDueDatePicker.SelectedDate;
                    task.Location = taskLocationText.Text;
                    task.AssignedToUserID = _selectedUser;
                    task.RepeatInterval = _selectedRepeat;
                    task.RepeatUntil = taskRepeatUntilPicker.SelectedDate;
                    // Every issue of the task is folded into issueString, so one toast can report
                    // every problem at once.
                    var issueString = task.GetIssues().Aggregate(string.Empty, (current, issue) => current + issue + "\n");

                    // Aggregate starts from string.Empty, so a task with zero issues yields an
                    // empty string and takes the save branch.
                    if (!string.IsNullOrEmpty(issueString))
                    {
                        RunOnUiThread(() => Toast.MakeText(this, issueString, ToastLength.Short).Show());
                        RunOnUiThread(() => progressDialog.Dismiss());
                    }
                    else
                    {
                        // Save receives the reachability result as it is at the moment of saving.
                        task.Save(Reachability.IsNordeRexReachable());

                        RunOnUiThread(() => progressDialog.Dismiss());
                        RunOnUiThread(() => Toast.MakeText(this, LanguageHelper.SharedHelper.GetText("Saved"), ToastLength.Short).Show());
                        // Posted after the dismiss and toast calls, so Finish runs after them.
                        RunOnUiThread(Finish);
                    }
                })).Start();
            };

            taskRepeatBtn.Click += (e, f) =>
            {
                // Dialog positions match TaskHelper.Repeat, so args.Which indexes the same list
                // for both the stored index and the label.
                var repeatItems = TaskHelper.Repeat.ToArray();
                var builder = new AlertDialog.Builder(this);
                builder.SetTitle(LanguageHelper.SharedHelper.GetText("Repeat"));
                builder.SetItems(repeatItems, (s, args) =>
                {
                    // The index is stored, not the label; the save handler writes it to
                    // RepeatInterval.
                    _selectedRepeat = args.Which;
                    taskRepeatBtn.Text = TaskHelper.Repeat[args.Which];
                });
                builder.Create().Show();
            };

            taskAssignedToBtn.Click += (e, f) =>
            {
                // The user list is fetched each time the dialog opens, and the names come from it
                // in the same order. This lets args.Which index both userItemStore and userItems.
                var userItemStore = NordeRex.Core.Shared.DAL.Model.User.GetUsers();
                var userItems = userItemStore.Select(x => x.Name).ToArray();
                var builder = new AlertDialog.Builder(this);
                builder.SetTitle(LanguageHelper.SharedHelper.GetText("AssignedTo"));
                builder.SetItems(userItems, (s, args) =>
                {
                    // Stores the user's ID rather than the dialog position.
                    _selectedUser = userItemStore[args.Which].UserID;
                    taskAssignedToBtn.Text = userItems[args.Which];
                });
                builder.Create().Show();
            };
        }
    }
}
