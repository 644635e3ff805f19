/*
 * Defines the shared set of text keys and the contract each concrete language must meet: a
 * dictionary from key to displayed text. Every constant's value equals its own name, so writing
 * Language.Cancel or the literal "Cancel" reaches the same entry. LanguageHelper picks a Danish or
 * English subclass from the saved locale and answers GetText by indexing that subclass's
 * LanguageDictionary with one of these keys. Being abstract, the class holds no display text
 * itself; only subclasses supply it.
 */
using System.Collections.Generic;

namespace NordeRex.Core.Shared.Language
{
    public abstract class Language
    {
        /// <summary>
        /// The keys are listed in case-insensitive alphabetical order, so keys sharing a prefix sit
        /// together; inserting a new key at its sorted place keeps duplicates and gaps easy to see
        /// when comparing against a subclass dictionary.
        /// </summary>
        public const string AboutAmount = "AboutAmount";
        /// <summary>
        /// Being const, every value is copied into calling code when that code is compiled, so
        /// editing a value here affects another assembly only after it is rebuilt.
        /// </summary>
        public const string AfterTerminationTreatmentCantBeComplete = "AfterTerminationTreatmentCantBeComplete";
        public const string All = "All";
        public const string Amount = "Amount";
        public const string AnimalTypeCapitalized = "AnimalTypeCapitalized";
        public const string AssignedTo = "AssignedTo";
        public const string BarcodeNotValid = "BarcodeNotValid";
        public const string Cage = "Cage";
        public const string Cancel = "Cancel";
        /// <summary>
        /// ChangedFarmTo precedes ChangeFarm because the order ignores case: at the seventh
        /// character 'd' sorts before 'f', whereas an ordinal comparison would put uppercase 'F'
        /// first.
        /// </summary>
        public const string ChangedFarmTo = "ChangedFarmTo";
        public const string ChangeFarm = "ChangeFarm";
        public const string ChangeFarmOnline = "ChangeFarmOnline";
        public const string ChangingFarm = "ChangingFarm";
        public const string ChooseDate = "ChooseDate";
        public const string ChooseDiagnose = "ChooseDiagnose";
        public const string ChooseFarm = "ChooseFarm";
        public const string ChooseFromDate = "ChooseFromDate";
        public const string ChooseHall = "ChooseHall";
        public const string ChooseToDate = "ChooseToDate";
        public const string ChooseType = "ChooseType";
        public const string ConfirmLogout = "ConfirmLogout";
        public const string Count = "Count";
        public const string Date = "Date";
        public const string DateError = "DateError";
        public const string Dead = "Dead";
        public const string DefaultStatisticsText = "DefaultStatisticsText";
        public const string Diagnose = "Diagnose";
        public const string DiagnoseCapitalized = "DiagnoseCapitalized";
        public const string Done = "Done";
        public const string DownloadingData = "DownloadingData";
        public const string DownloadingStatistics = "DownloadingStatistics";
        public const string DownloadingStatisticsError = "DownloadingStatisticsError";
        public const string DownloadLogError = "DownloadLogError";
        public const string DownloadPreparationsError = "DownloadPreparationsError";
        public const string DownloadTasksError = "DownloadTasksError";
        public const string DownloadTreatmentsError = "DownloadTreatmentsError";
        /// <summary>
        /// Error is its own entry: keys such as NetworkError or SyncError are looked up by their
        /// full string, so each needs a translation of its own and none falls back to this one.
        /// </summary>
        public const string Error = "Error";
        public const string ErrorChangingFarm = "ErrorChangingFarm";
        public const string EveryDay = "EveryDay";
        public const string EveryMonth = "EveryMonth";
        public const string EveryWeek = "EveryWeek";
        public const string EveryYear = "EveryYear";
        public const string FodderUsage = "FodderUsage";
        public const string FodderUsageKilo = "FodderUsageKilo";
        public const string FodderUsageTodaysTotal = "FodderUsageTodaysTotal";
        public const string FollowingFieldsMissingOrWrongInput = "FollowingFieldsMissingOrWrongInput";
        public const string Gender = "Gender";
        public const string GetStatistics = "GetStatistics";
        public const string Hall = "Hall";
        public const string IssueAllDiagnose = "IssueAllDiagnose";
        public const string IssueDiagnose = "IssueDiagnose";
        public const string IssueGender = "IssueGender";
        public const string IssueGenderDiagnose = "IssueGenderDiagnose";
        public const string IssueLocation = "IssueLocation";
        /// <summary>
        /// Issues lies between IssueLocation and IssueTaskLocation because, comparing the sixth
        /// character without case, 's' comes before 't'.
        /// </summary>
        public const string Issues = "Issues";
        public const string IssueTaskLocation = "IssueTaskLocation";
        public const string IssueTaskNote = "IssueTaskNote";
        public const string IssueTaskTitle = "IssueTaskTitle";
        public const string IssueTaskUser = "IssueTaskUser";
        public const string IssueType = "IssueType";
        public const string IssueWeight = "IssueWeight";
        /// <summary>
        /// IsTerminated comes after every Issue key: at the third character 't' sorts after 's'.
        /// </summary>
        public const string IsTerminated = "IsTerminated";
        public const string Later = "Later";
        public const string LocalSyncError = "LocalSyncError";
        public const string Location = "Location";
        public const string LocationNotFound = "LocationNotFound";
        public const string LoggingIn = "LoggingIn";
        public const string Login = "Login";
        public const string LoginChrNumber = "LoginChrNumber";
        public const string LoginDataError = "LoginDataError";
        public const string LoginError = "LoginError";
        public const string LoginInfoText = "LoginInfoText";
        public const string LoginOfflineError = "LoginOfflineError";
        public const string LoginPassword = "LoginPassword";
        public const string LoginUsername = "LoginUsername";
        public const string LogList = "LogList";
        public const string Logout = "Logout";
        public const string NetworkError = "NetworkError";
        public const string NewTask = "NewTask";
        public const string No = "No";
        /// <summary>
        /// NoFutureDateIssue, Note and NoTreatmentForDiagnoseIssue follow the same rule: 'f' before
        /// 't', then 'e' before 'r' at the fourth character.
        /// </summary>
        public const string NoFutureDateIssue = "NoFutureDateIssue";
        public const string Note = "Note";
        public const string NoTreatmentForDiagnoseIssue = "NoTreatmentForDiagnoseIssue";
        public const string Ok = "Ok";
        public const string OverDue = "OverDue";
        public const string OverDueAndToday = "OverDueAndToday";
        public const string Preparation = "Preparation";
        public const string PreparationEdit = "PreparationEdit";
        public const string PreparationUsage = "PreparationUsage";
        public const string PreparationWaste = "PreparationWaste";
        public const string RegisterDeadAnimal = "RegisterDeadAnimal";
        public const string RegisterDeath = "RegisterDeath";
        public const string RegisterPreparationUsage = "RegisterPreparationUsage";
        public const string RegisterPreparationWaste = "RegisterPreparationWaste";
        public const string RegisterTermination = "RegisterTermination";
        public const string RegisterTreatment = "RegisterTreatment";
        public const string Repeat = "Repeat";
        public const string RepeatUntil = "RepeatUntil";
        public const string Row = "Row";
        public const string Save = "Save";
        public const string Saved = "Saved";
        public const string SavedLocal = "SavedLocal";
        public const string Saving = "Saving";
        public const string ShouldBeTerminated = "ShouldBeTerminated";
        public const string Statistics = "Statistics";
        public const string StatisticsNoAnimals = "StatisticsNoAnimals";
        public const string SyncError = "SyncError";
        public const string SynchronizesData = "SynchronizesData";
        public const string Task = "Task";
        public const string TaskList = "TaskList";
        public const string Title = "Title";
        public const string ToBeTerminated = "ToBeTerminated";
        public const string ToBeTreated = "ToBeTreated";
        public const string Today = "Today";
        public const string Tomorrow = "Tomorrow";
        public const string Treated = "Treated";
        public const string Treatment = "Treatment";
        public const string TreatmentDone = "TreatmentDone";
        public const string TreatmentList = "TreatmentList";
        public const string TreatmentOngoing = "TreatmentOngoing";
        public const string TreatmentStarted = "TreatmentStarted";
        public const string Type = "Type";
        public const string UnsyncedError = "UnsyncedError";
        public const string Update = "Update";
        public const string UpdateMessage = "UpdateMessage";
        public const string Weighing = "Weighing";
        public const string Weight = "Weight";
        /// <summary>
        /// Well is the last key in order; a new key such as "Weekly" would belong before Weighing,
        /// since 'e' precedes 'i' at the third character.
        /// </summary>
        public const string Well = "Well";
        /// <summary>
        /// Each subclass returns its own dictionary, which must contain every key above that the
        /// app asks for; GetText indexes it directly, so a missing key throws KeyNotFoundException
        /// instead of falling back to English or to the key itself. As a property, a subclass may
        /// build a new dictionary on each read or return a stored one.
        /// </summary>
        public abstract Dictionary<string, string> LanguageDictionary { get; }
    }
}
