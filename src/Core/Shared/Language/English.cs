/*
 * Supplies the English display texts for the same key set as the Danish table, again by overriding
 * LanguageDictionary. Many entries map a key to its own value, such as All, Cage and Cancel, so
 * the English text there is the key's value itself. A new Dictionary is built on each read.
 * Dictionary.Add throws ArgumentException if two key members share a value, which would make every
 * read fail.
 */
using System.Collections.Generic;

namespace NordeRex.Core.Shared.Language
{
    /// <summary>
    /// English translation
    /// </summary>
    public class English : Language
    {
        /// <summary>
        /// Like the Danish getter, each read builds the whole table anew, so repeated lookups
        /// should reuse the returned dictionary.
        /// </summary>
        public override Dictionary<string, string> LanguageDictionary
        {
            get
            {
                // A new instance per call; a caller may change its copy without affecting other
                // readers.
                var d = new Dictionary<string, string>();
                d.Add(AboutAmount, "about quantity");
                d.Add(AfterTerminationTreatmentCantBeComplete, "The treatment can't be completed after the animal has been put down");
                // All maps to its own key value. The same holds for Cage, Cancel, Count, Date,
                // Dead, Done, Error, Gender, Location, No, Preparation, Repeat, Save, Statistics,
                // Task, Title, Treated, Treatment, Type, Update, Weighing, Weight and Well.
                // Changing such a key's value therefore changes the English text as well.
                d.Add(All, All);
                d.Add(Amount, "Quantity");
                d.Add(AnimalTypeCapitalized, "Animal type");
                d.Add(AssignedTo, "Assigned");
                d.Add(BarcodeNotValid, "Barcode is not valid");
                d.Add(Cage, Cage);
                d.Add(Cancel, Cancel);
                // {0} is filled by string.Format with one argument. A translation must keep
                // exactly this placeholder, or formatting drops the value or throws
                // FormatException.
                d.Add(ChangedFarmTo, "changed to {0}");
                d.Add(ChangeFarm, "Change farm");
				d.Add(ChangeFarmOnline, "You need to be online to change farm");
				d.Add(ChangingFarm, "Changing farm...");
                d.Add(ChooseDate, "Choose date");
                d.Add(ChooseDiagnose, "Choose diagnose");
                d.Add(ChooseFarm, "Choose farm");
                d.Add(ChooseFromDate, "Choose from date");
                // Hall keys render as "shed" in English, as in "Choose shed", "Shed" and
                // "Shed/cage", while the key names keep Hall.
                d.Add(ChooseHall, "Choose shed");
                d.Add(ChooseToDate, "Choose to date");
                d.Add(ChooseType, "Choose type");
                d.Add(ConfirmLogout,"Are you sure you want to log out?");
                d.Add(Count, Count);
                d.Add(Date, Date);
                d.Add(DateError, "From date can't be later than to date");
                d.Add(Dead, Dead);
                d.Add(DefaultStatisticsText, "Choose to and from date for statistics. You need to be online to get the statistics.");
                d.Add(Diagnose, Diagnose);
                // DiagnoseCapitalized has an explicit capitalised text, while Diagnose above shows
                // the key's own value.
                d.Add(DiagnoseCapitalized, "Diagnose");
                d.Add(Done, Done);
                d.Add(DownloadingData, "Loading data...");
                d.Add(DownloadingStatistics, "Loading statistics...");
                d.Add(DownloadingStatisticsError, "Statistics is not available, please try again later");
                d.Add(DownloadLogError, "The log is not available, please try again later");
                d.Add(DownloadPreparationsError, "Preparations are not available, please try again later");
                d.Add(DownloadTasksError, "Tasks are not available, please try again later");
                d.Add(DownloadTreatmentsError, "Treatments are not available, please try again later");
                d.Add(Error, Error);
				d.Add(ErrorChangingFarm, "Farm could not be changed. Please check if you have license to the farm.");
                d.Add(EveryDay, "Every day");
                d.Add(EveryMonth, "Every month");
                d.Add(EveryWeek, "Every week");
                d.Add(EveryYear, "Every year");
                d.Add(FodderUsage, "Feed comsumption");
                d.Add(FodderUsageKilo, "Kg");
                d.Add(FodderUsageTodaysTotal, "Todays total comsumption");
                d.Add(FollowingFieldsMissingOrWrongInput, "The following fields are missing or wrong");
                d.Add(Gender, Gender);
                d.Add(GetStatistics, "Download statistics");
                d.Add(Hall, "Shed");
                d.Add(IssueAllDiagnose, "Diagnosis not valid for all");
                d.Add(IssueDiagnose, "No/invalid diagnose selected");
                d.Add(IssueGender, "No/invalid gender is chosen");
                d.Add(IssueGenderDiagnose, "Gender/diagnosis combination is not valid");
                d.Add(IssueLocation, "No/invalid location chosen");
                // Issues maps to the value of the Error key, not its own, so it always shows the
                // same text as Error.
                d.Add(Issues, Error);
                d.Add(IssueTaskLocation, "Location is missing");
                d.Add(IssueTaskNote, "Task description is missing");
                d.Add(IssueTaskTitle, "Title is missing");
                d.Add(IssueTaskUser, "Assigned user is missing");
                d.Add(IssueType, "No/invalid type chosen");
                d.Add(IssueWeight, "No weight entered");
                // IsTerminated reads "Put down", while ShouldBeTerminated and ToBeTerminated both
                // read "Need to be put down".
                d.Add(IsTerminated, "Put down");
                d.Add(Later, "Later:");
                d.Add(LocalSyncError, "You need to be online to synchronize with the server");
                d.Add(Location, Location);
                d.Add(LocationNotFound, "Shed/cage combination not valid");
                // Shown while a login is in progress; Login below is the lower-case action label.
                d.Add(LoggingIn, "Log in...");
                d.Add(Login, "login");
                d.Add(LoginChrNumber, "CHR number");
                d.Add(LoginDataError, "The farm's data could not be loaded, please try again");
                d.Add(LoginError, "Please check your login informations and try again");
                d.Add(LoginInfoText, "If you haven't received your registration number, username and password please contact your Norderex administrator");
                d.Add(LoginOfflineError, "You need to be online to log in for the first time");
                d.Add(LoginPassword, "Password");
                d.Add(LoginUsername, "Username");
                d.Add(LogList, "Log book");
                d.Add(Logout, "Log out");
                d.Add(NetworkError, "Please check your internet and try again");
                d.Add(NewTask, "New task");
                d.Add(No, No);
                d.Add(NoFutureDateIssue, "The date can't be in the future");
                d.Add(Note, Note);
                d.Add(NoTreatmentForDiagnoseIssue, "The diagnose has no treatment");
                d.Add(Ok, "OK");
                d.Add(OverDue, "Overdue:");
                d.Add(OverDueAndToday, "Overdue/today");
                d.Add(Preparation, Preparation);
                // PreparationEdit and RegisterPreparationUsage both map to "Adjust stock", so in
                // English they cannot be told apart by text.
                d.Add(PreparationEdit, "Adjust stock");
                d.Add(PreparationUsage, "Medication stock");
                // Starts in lower case, unlike RegisterPreparationWaste, which reads "Record
                // wasted medication".
                d.Add(PreparationWaste, "registration of wasted medication");
                d.Add(RegisterDeadAnimal, "Record dead animal");
                d.Add(RegisterDeath, "Dead animals");
                d.Add(RegisterPreparationUsage, "Adjust stock");
                d.Add(RegisterPreparationWaste, "Record wasted medication");
                d.Add(RegisterTermination, "Animals put down");
                d.Add(RegisterTreatment, "Record treatment");
                d.Add(Repeat, Repeat);
                d.Add(RepeatUntil, "Until");
                // Row is shown as "Line" in English, while the key name keeps Row.
                d.Add(Row, "Line");
                d.Add(Save, Save);
                d.Add(Saved, "Saved!");
                d.Add(SavedLocal, "Saved local!");
                d.Add(Saving, "Saving...");
                d.Add(ShouldBeTerminated, "Need to be put down");
                d.Add(Statistics, Statistics);
                d.Add(StatisticsNoAnimals, "Statistics is not available. Number of animals/females on farm is not specified.");
                d.Add(SyncError, "Not online!");
                d.Add(SynchronizesData, "Synchronizes data...");
                d.Add(Task, Task);
                d.Add(TaskList, "Task list");
                d.Add(Title, Title);
                d.Add(ToBeTerminated, "Need to be put down");
                d.Add(ToBeTreated, "Need treatment");
                // Today, Tomorrow, Later and OverDue include their trailing colon, matching the
                // Danish table.
                d.Add(Today, "Today:");
                d.Add(Tomorrow, "Tomorrow:");
                d.Add(Treated, Treated);
                d.Add(Treatment, Treatment);
                d.Add(TreatmentDone, "Treatment finish");
                d.Add(TreatmentList, "Treatment list");
                d.Add(TreatmentOngoing, "Ongoing treatments");
                d.Add(TreatmentStarted, "Treatment started");
                d.Add(Type, Type);
                d.Add(UnsyncedError, "You have data that has not been synchronized with the server. If you log out you will lose the data.");
                d.Add(Update, Update);
				d.Add(UpdateMessage, "There is a new version, you need to download to continue using the app.");
                d.Add(Weighing, Weighing);
                d.Add(Weight, Weight);
                d.Add(Well, Well);
                // Keys without an entry here are absent: the indexer throws KeyNotFoundException
                // for them, while TryGetValue returns false.
                return d;
            }
        }
    }
}
