/*
 * Chooses the help overlay image for a screen in the device's language. A static dictionary pairs
 * each HelpScreen value with a Danish and an English drawable ID. GetOverlay looks up the screen
 * and uses LocaleHelper.GetLocale to pick between the two. Only Danish gets its own images; every
 * other language gets the English ones.
 */
using System.Collections.Generic;

namespace NordeRex.Android.Helpers
{
    public static class OverlayHelper
    {
        /// <summary>
        /// Holds the two drawable resource IDs for one screen: the Danish image in Da and the
        /// English one in En.
        /// </summary>
        private class OverlayRessource
        {
            public int Da { get; set; }
            public int En { get; set; }
        }

        /// <summary>
        /// Has one entry for each of the 22 HelpScreen values.
        /// </summary>
        private static readonly Dictionary<HelpScreen, OverlayRessource> OverlayRessources = new Dictionary<HelpScreen, OverlayRessource>
        {
            { HelpScreen.ChangeFarm,               new OverlayRessource { Da = Resource.Drawable.ChangeFarmDa, En = Resource.Drawable.ChangeFarmEn }},
            { HelpScreen.AnimalType,               new OverlayRessource { Da = Resource.Drawable.AnimalTypeDa, En = Resource.Drawable.AnimalTypeEn }},
            { HelpScreen.RegisterTreatment,        new OverlayRessource { Da = Resource.Drawable.RegisterTreatmentDa, En = Resource.Drawable.RegisterTreatmentEn }},
            { HelpScreen.ChooseDiagnose,           new OverlayRessource { Da = Resource.Drawable.ChooseDiagnoseDa, En = Resource.Drawable.ChooseDiagnoseEn }},
            { HelpScreen.FodderUsage,              new OverlayRessource { Da = Resource.Drawable.FodderUsageDa, En = Resource.Drawable.FodderUsageEn }},
            { HelpScreen.ChooseHall,               new OverlayRessource { Da = Resource.Drawable.ChooseHallDa, En = Resource.Drawable.ChooseHallEn }},
            { HelpScreen.LogList,                  new OverlayRessource { Da = Resource.Drawable.LogListDa, En = Resource.Drawable.LogListEn }},
            { HelpScreen.MainMenu,                 new OverlayRessource { Da = Resource.Drawable.MainMenuDa, En = Resource.Drawable.MainMenuEn }},
            { HelpScreen.RegisterPreparationWaste, new OverlayRessource { Da = Resource.Drawable.RegisterPreparationWasteDa, En = Resource.Drawable.RegisterPreparationWasteEn }},
            { HelpScreen.RegisterPreparationUsage, new OverlayRessource { Da = Resource.Drawable.RegisterPreparationUsageDa, En = Resource.Drawable.RegisterPreparationUsageEn }},
            { HelpScreen.PreparationUsage,         new OverlayRessource { Da = Resource.Drawable.PreparationUsageDa, En = Resource.Drawable.PreparationUsageEn }},
            { HelpScreen.RegisterWaste,            new OverlayRessource { Da = Resource.Drawable.RegisterWasteDa, En = Resource.Drawable.RegisterWasteEn }},
            { HelpScreen.RegisterStock,            new OverlayRessource { Da = Resource.Drawable.RegisterStockDa, En = Resource.Drawable.RegisterStockEn }},
            { HelpScreen.RegisterDeath,            new OverlayRessource { Da = Resource.Drawable.RegisterDeathDa, En = Resource.Drawable.RegisterDeathEn }},
            { HelpScreen.RegisterTermination,      new OverlayRessource { Da = Resource.Drawable.RegisterTerminationDa, En = Resource.Drawable.RegisterTerminationEn }},
            { HelpScreen.Statistics,               new OverlayRessource { Da = Resource.Drawable.StatisticsDa, En = Resource.Drawable.StatisticsEn }},
            { HelpScreen.Treatment,                new OverlayRessource { Da = Resource.Drawable.TreatmentDa, En = Resource.Drawable.TreatmentEn }},
            { HelpScreen.TreatmentList,            new OverlayRessource { Da = Resource.Drawable.TreatmentListDa, En = Resource.Drawable.TreatmentListEn }},
            { HelpScreen.CreateTask,               new OverlayRessource { Da = Resource.Drawable.CreateTaskDa, En = Resource.Drawable.CreateTaskEn }},
            { HelpScreen.ViewTask,                 new OverlayRessource { Da = Resource.Drawable.ViewTaskDa, En = Resource.Drawable.ViewTaskEn }},
            { HelpScreen.TaskList,                 new OverlayRessource { Da = Resource.Drawable.TaskListDa, En = Resource.Drawable.TaskListEn }},
            { HelpScreen.Weighing,                 new OverlayRessource { Da = Resource.Drawable.WeighingDa, En = Resource.Drawable.WeighingEn }}
        };

        /// <summary>
        /// Each value names a screen with a help overlay. A value added here also needs an entry in
        /// OverlayRessources, or the dictionary lookup in GetOverlay throws KeyNotFoundException.
        /// </summary>
        public enum HelpScreen
        {
            ChangeFarm,
            AnimalType,
            RegisterTreatment,
            ChooseDiagnose,
            FodderUsage,
            ChooseHall,
            LogList,
            MainMenu,
            RegisterPreparationWaste,
            RegisterPreparationUsage,
            PreparationUsage,
            RegisterWaste,
            RegisterStock,
            RegisterDeath,
            RegisterTermination,
            Statistics,
            Treatment,
            TreatmentList,
            CreateTask,
            ViewTask,
            TaskList,
            Weighing,
        }

        /// <summary>
        /// Returns the drawable ID for the screen in the current device language, or -1 when the
        /// stored entry is null.
        /// </summary>
        public static int GetOverlay(HelpScreen helpScreen)
        {
            // The locale is read on every call, so a change of device language takes effect the
            // next time an overlay is requested.
            var locale = LocaleHelper.GetLocale();
            var overlay = OverlayRessources[helpScreen];

            if (overlay == null)
            {
                return -1;
            }

            // "da" selects the Danish image; "en" and any other code, e.g. "de", get the English
            // one.
            switch (locale)
            {
                case "da":
                    return overlay.Da;

                case "en":
                    return overlay.En;

                default:
                    return overlay.En;
            }
        }
    }
}
