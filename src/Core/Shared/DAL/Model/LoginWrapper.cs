/*
 * Carries the payload of the login call: the logged-in User, a LatestSync time and one list per
 * kind of farm data. Settings.Login reads only User, taking its UserID and IsAdministrator, and
 * checks for a null wrapper or User before doing so.
 */
using System;
using System.Collections.Generic;

namespace NordeRex.Core.Shared.DAL.Model
{
    public class LoginWrapper
    {
        public User User { get; set; }
        public DateTime LatestSync { get; set; }
        public List<Farm> FarmList { get; set; }
        public List<AnimalGender> AnimalGenderList { get; set; }
        public List<AnimalType> AnimalTypeList { get; set; }
        public List<CageRange> CageRangeList { get; set; }
        public List<Death> DeathList { get; set; }
        public List<Diagnose> DiagnoseList { get; set; }
        public List<DiagnoseAnimalGender> DiagnoseAnimalGenderList { get; set; }
        public List<DiagnosePreparation> DiagnosePreparationList { get; set; }
        public List<FarmPreparation> FarmPreparationList { get; set; }
        public List<Hall> HallList { get; set; }
        public List<Termination> TerminationList { get; set; }
        public List<Treatment> TreatmentList { get; set; }
        public List<TreatmentOutcome> TreatmentOutcomeList { get; set; }
        public List<FarmTask> TaskList { get; set; }
        public List<User> UserList { get; set; }
    }
}
