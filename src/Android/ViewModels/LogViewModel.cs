/*
 * Holds the data of one log entry: diagnosis, gender, location, optional time, step text and
 * animal count. The values can only be set through the constructor.
 */
using System;
using NordeRex.Core.Shared.DAL.Model;

namespace NordeRex.Android.ViewModels
{
    public class LogViewModel
    {
        /// <summary>
        /// When stepsText or animalCount are left out, they default to null and 1.
        /// </summary>
        public LogViewModel(int diagnoseId, int genderId, Location location, DateTime? when, string stepsText = null, int animalCount = 1)
        {
            DiagnoseId = diagnoseId;
            GenderId = genderId;
            Location = location;
            StepsText = stepsText;
            When = when;
            AnimalCount = animalCount;
        }

        public int DiagnoseId { get; private set; }
        public Location Location { get; private set; }
        public int GenderId { get; private set; }
        public DateTime? When { get; private set; }
        public string StepsText { get; private set; }
        public int AnimalCount { get; private set; }
    }
}
