/*
 * Supplies the Danish display texts for the app's language keys by overriding LanguageDictionary.
 * Each key member inherited from Language maps to one string. The getter builds and fills a new
 * Dictionary on every read, so changes made to one returned dictionary never reach the next read.
 * Dictionary.Add throws ArgumentException on a repeated key. If two key members ever held the same
 * value, every read of this property would fail, not just the lookup of that key.
 */
using System.Collections.Generic;

namespace NordeRex.Core.Shared.Language
{
    /// <summary>
    /// Danish translation
    /// </summary>
    public class Danish : Language
    {
        /// <summary>
        /// Each read allocates and fills the whole table again, so code that looks up many texts in
        /// a row may keep the returned dictionary instead of reading the property each time.
        /// </summary>
        public override Dictionary<string, string> LanguageDictionary
        {
            get
            {
                // A fresh instance per call; nothing is cached between reads, and no other caller
                // shares it.
                var d = new Dictionary<string, string>();
                // Entries are ordered by key name only for the reader; lookup does not depend on
                // insertion order.
                d.Add(AboutAmount, "ca. mængde");
                d.Add(AfterTerminationTreatmentCantBeComplete, "Behandlingen kan ikke afsluttes, når dyret er aflivet");
                d.Add(All, "Alle");
                d.Add(Amount, "Mængde");
                d.Add(AnimalTypeCapitalized, "Dyretype");
                d.Add(AssignedTo, "Udføres af");
                d.Add(BarcodeNotValid, "Stregkode ikke gyldig");
                d.Add(Cage, "Bur");
                d.Add(Cancel, "Fortryd");
                // {0} is a string.Format placeholder for the single value the caller formats in. A
                // translation must keep it, because dropping it loses the value and writing {1}
                // would make string.Format throw FormatException with one argument.
                d.Add(ChangedFarmTo, "Skiftet til {0}");
                d.Add(ChangeFarm, "Skift farm");
				d.Add(ChangeFarmOnline, "Du skal være online for at skifte farm");
				d.Add(ChangingFarm, "Skifter farm...");
                d.Add(ChooseDate, "Vælg dato");
                d.Add(ChooseDiagnose, "Vælg diagnose");
                d.Add(ChooseFarm, "Vælg farm");
                d.Add(ChooseFromDate, "Vælg fra dato");
                d.Add(ChooseHall, "Vælg hal");
                d.Add(ChooseToDate, "Vælg til dato");
                d.Add(ChooseType, "Vælg type");
                d.Add(ConfirmLogout,"Er du sikker på at du vil logge ud?");
                d.Add(Count, "Antal");
                d.Add(Date, "Dato");
                d.Add(DateError, "Fra dato kan ikke være senere end til dato");
                d.Add(Dead, "Død");
                // One of the longer texts; it holds two sentences, one for choosing the dates and
                // one about needing to be online.
                d.Add(DefaultStatisticsText, "Vælg til- og fradato for statistikken. For at hente statistikken skal du være online.");
                // Diagnose maps to its own key value, so the text shown is whatever string that
                // key holds. Note and Type below do the same, unlike DiagnoseCapitalized, which
                // has its own text.
                d.Add(Diagnose, Diagnose);
                d.Add(DiagnoseCapitalized, "Diagnose");
                d.Add(Done, "Færdig");
                d.Add(DownloadingData, "Henter data...");
                d.Add(DownloadingStatistics, "Henter statistik...");
                d.Add(DownloadingStatisticsError, "Statistikken kunne ikke hentes, prøv igen senere");
                d.Add(DownloadLogError, "Loggen kunne ikke hentes, prøv igen senere");
                d.Add(DownloadPreparationsError, "Præparater kunne ikke hentes, prøv igen senere");
                d.Add(DownloadTasksError, "Opgaver kunne ikke hentes, prøv igen senere");
                d.Add(DownloadTreatmentsError, "Behandlinger kunne ikke hentes, prøv igen senere");
                d.Add(Error, "Fejl");
				// Paired with ChangeFarmOnline and ChangingFarm above; the three texts cover the
				// offline, in-progress and failed cases of changing farm.
				d.Add(ErrorChangingFarm, "Der kunne ikke skiftes farm. Tjek om du har rettigheder til farmen.");
                d.Add(EveryDay, "Hver dag");
                d.Add(EveryMonth, "Hver måned");
                d.Add(EveryWeek, "Hver uge");
                d.Add(EveryYear, "Hvert år");
                d.Add(FodderUsage, "Foderforbrug");
                d.Add(FodderUsageKilo, "Kg");
                d.Add(FodderUsageTodaysTotal, "Dagens samlede forbrug");
                d.Add(FollowingFieldsMissingOrWrongInput, "Følgende felter mangler eller er forkerte");
                d.Add(Gender, "Køn");
                d.Add(GetStatistics, "Hent statistik");
                d.Add(Hall, "Hal");
                d.Add(IssueAllDiagnose, "Diagnose ikke gyldig for alle");
                d.Add(IssueDiagnose, "Ingen/ugyldig diagnose valgt");
                d.Add(IssueGender, "Intet/ugyldigt køn valgt");
                d.Add(IssueGenderDiagnose, "Køn/diagnose kombination ikke gyldig");
                d.Add(IssueLocation, "Ingen/ugyldig lokation valgt");
                // Issues and Error are separate keys that happen to share the text "Fejl". Either
                // can be retranslated without touching the other.
                d.Add(Issues, "Fejl");
                d.Add(IssueTaskLocation, "Lokation mangler");
                d.Add(IssueTaskNote, "Opgavebeskrivelse mangler");
                d.Add(IssueTaskTitle, "Titel mangler");
                d.Add(IssueTaskUser, "Opgaveløser mangler");
                d.Add(IssueType, "Ingen/ugyldig type valgt");
                d.Add(IssueWeight, "Ingen vægt angivet");
                d.Add(IsTerminated, "Er aflivet");
                // The trailing colon is part of the text itself, as in OverDue, Today and
                // Tomorrow. The English entries keep it too, so both languages render the same
                // punctuation.
                d.Add(Later, "Senere:");
                d.Add(LocalSyncError, "Du skal være online for at synkronisere med serveren");
                d.Add(Location, "Lokation");
                d.Add(LocationNotFound, "Hal/bur kombination findes ikke");
                d.Add(LoggingIn, "Logger ind...");
                // Login is lower case, as in the English table, while Logout and LoggingIn start
                // with a capital.
                d.Add(Login, "login");
                d.Add(LoginChrNumber, "CHR nr.");
                d.Add(LoginDataError, "Farmens data kunne ikke hentes, prøv igen");
                d.Add(LoginError, "Kontrollér dine login oplysninger og prøv igen");
                // Mentions the NordeRex administrator by name; the English entry spells the name
                // differently.
                d.Add(LoginInfoText, "Har du ikke allerede modtaget reg.nr., brugernavn og adgangskode skal du spørge din NordeRex administrator");
                d.Add(LoginOfflineError, "Du skal være online for at logge ind første gang");
                d.Add(LoginPassword, "Adgangskode");
                d.Add(LoginUsername, "Brugernavn");
                d.Add(LogList, "Logbog");
                d.Add(Logout, "Log ud");
                d.Add(NetworkError, "Kontrollér din forbindelse og prøv igen");
                d.Add(NewTask, "Ny opgave");
                d.Add(No, "Nej");
                d.Add(NoFutureDateIssue, "Datoen må ikke ligge i fremtiden");
                d.Add(Note, Note);
                d.Add(NoTreatmentForDiagnoseIssue, "Diagnosen har ingen behandling");
                d.Add(Ok, "OK");
                // OverDue carries a colon, while OverDueAndToday, which combines two states with a
                // slash, does not.
                d.Add(OverDue, "Overskredet:");
                d.Add(OverDueAndToday, "Overskredet/i dag");
                d.Add(Preparation, "Præparat");
                d.Add(PreparationEdit, "Regulering af beholdning");
                // PreparationUsage, PreparationEdit and PreparationWaste describe screens, while
                // the Register... entries below read as actions on them.
                d.Add(PreparationUsage, "Medicin på lager");
                d.Add(PreparationWaste, "Registrering af spild");
                d.Add(RegisterDeadAnimal, "Registrer dødt dyr");
                d.Add(RegisterDeath, "Døde dyr");
                d.Add(RegisterPreparationUsage, "Reguler beholdning");
                d.Add(RegisterPreparationWaste, "Registrer spild");
                d.Add(RegisterTermination, "Aflivede dyr");
                d.Add(RegisterTreatment, "Registrer behandling");
                d.Add(Repeat, "Gentag");
                d.Add(RepeatUntil, "Indtil");
                d.Add(Row, "Række");
                d.Add(Save, "Gem");
                d.Add(Saved, "Gemt!");
                d.Add(SavedLocal, "Gemt lokalt!");
                d.Add(Saving, "Gemmer...");
                d.Add(ShouldBeTerminated, "Skal aflives");
                d.Add(Statistics, "Statistik");
                d.Add(StatisticsNoAnimals, "Statistik kan ikke hentes. Antal dyr/tæver på farmen er ikke angivet.");
                // SyncError and LocalSyncError are separate keys: this one is a short status text,
                // and LocalSyncError explains that going online is needed.
                d.Add(SyncError, "Ikke online!");
                d.Add(SynchronizesData, "Synkroniserer data...");
                d.Add(Task, "Opgave");
                d.Add(TaskList, "Opgaveliste");
                d.Add(Title, "Titel");
                d.Add(ToBeTerminated, "Aflives");
                d.Add(ToBeTreated, "Skal behandles");
                d.Add(Today, "I dag:");
                d.Add(Tomorrow, "I morgen:");
                d.Add(Treated, "Behandlet");
                d.Add(Treatment, "Behandling");
                d.Add(TreatmentDone, "Færdigbehandlet");
                d.Add(TreatmentList, "Behandlingsliste");
                d.Add(TreatmentOngoing, "Igangværende behandlinger");
                d.Add(TreatmentStarted, "Behandling startet");
                d.Add(Type, Type);
                // Warns that unsynchronised data is lost on logout; ConfirmLogout above holds the
                // plain yes/no question.
                d.Add(UnsyncedError, "Du har data der endnu ikke er synkroniseret med serveren. Hvis du logger ud går dataene tabt.");
                d.Add(Update, "Opdatering");
				d.Add(UpdateMessage, "Der findes en nyere version, som du skal hente for fortsat at bruge app'en.");
                d.Add(Weighing, "Vejning");
                d.Add(Weight, "Vægt");
                d.Add(Well, "Rask");
                // A key that never got an entry above is simply absent. A lookup with the indexer
                // then throws KeyNotFoundException, while TryGetValue returns false.
                return d;
            }
        }
    }
}
