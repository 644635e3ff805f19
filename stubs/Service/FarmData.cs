// Stand-in for the farm service's database: the seed's rows (seed.json) held in memory as the
// Core's model classes, with the time each row last changed on the service.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using NordeRex.Core.Shared.DAL.Model;
using Newtonsoft.Json;
using SQLite;
using Version = NordeRex.Core.Shared.DAL.Model.Version;

namespace NordeRex.Service
{
    public class FarmData
    {
        public Dictionary<string, object> Customer;
        public Dictionary<string, string> Passwords = new Dictionary<string, string>();
        public List<Version> Versions = new List<Version>();
        public List<User> Users = new List<User>();
        public List<Farm> Farms = new List<Farm>();
        public List<Hall> Halls = new List<Hall>();
        public List<CageRange> CageRanges = new List<CageRange>();
        public List<AnimalType> AnimalTypes = new List<AnimalType>();
        public List<AnimalGender> AnimalGenders = new List<AnimalGender>();
        public List<Diagnose> Diagnoses = new List<Diagnose>();
        public List<DiagnoseAnimalGender> DiagnoseAnimalGenders = new List<DiagnoseAnimalGender>();
        public List<DiagnosePreparation> DiagnosePreparations = new List<DiagnosePreparation>();
        public List<FarmPreparation> FarmPreparations = new List<FarmPreparation>();
        public List<TreatmentOutcome> TreatmentOutcomes = new List<TreatmentOutcome>();
        public List<FarmTask> Tasks = new List<FarmTask>();
        public List<Treatment> Treatments = new List<Treatment>();
        public List<TreatmentStep> TreatmentSteps = new List<TreatmentStep>();
        public List<Termination> Terminations = new List<Termination>();
        public List<Death> Deaths = new List<Death>();
        public List<Weighing> Weighings = new List<Weighing>();
        public List<FodderUsage> FodderUsages = new List<FodderUsage>();
        public List<FarmPreparationWaste> FarmPreparationWastes = new List<FarmPreparationWaste>();

        /// <summary>When each row last changed here; seed rows have no entry (changed long ago).</summary>
        [JsonIgnore] public readonly Dictionary<object, DateTime> Changed = new Dictionary<object, DateTime>();

        public DateTime ChangedOn(object row) => Changed.TryGetValue(row, out var on) ? on : DateTime.MinValue;

        public IList Table(Type type) =>
            (IList)GetType().GetFields().Single(f => f.FieldType == typeof(List<>).MakeGenericType(type)).GetValue(this);

        /// <summary>
        /// Stores a posted row by its primary key (the GUID; FarmPreparation's is its id), gives it
        /// a server id when it has none, and returns the saved row. A new waste lowers the stock.
        /// </summary>
        public object Upsert(object row)
        {
            var now = DateTime.Now;
            var type = row.GetType();
            var table = Table(type);
            var key = type.GetProperties().Single(p => p.IsDefined(typeof(PrimaryKeyAttribute), true));
            var id = type.GetProperty(key.Name.Replace("GUID", "ID"));
            var old = table.Cast<object>().FirstOrDefault(o => Equals(key.GetValue(o), key.GetValue(row)));
            if (old != null)
                table.Remove(old);
            if ((int)id.GetValue(row) == 0)
                id.SetValue(row, old != null ? id.GetValue(old) : table.Cast<object>().Select(o => (int)id.GetValue(o)).DefaultIfEmpty(0).Max() + 1);
            ((BaseEntity)row).NeedsSync = false;
            type.GetProperty("ModifiedOn")?.SetValue(row, now);
            table.Add(row);
            Changed[row] = now;

            var stock = row is FarmPreparationWaste waste && old == null ? FarmPreparations.FirstOrDefault(f => f.FarmPreparationID == waste.FarmPreparationID) : null;
            if (stock != null)
            {
                stock.Amount = Math.Max(0, stock.Amount - ((FarmPreparationWaste)row).Amount);
                Changed[stock] = now;
            }
            return row;
        }

        /// <summary>
        /// The farm a row belongs to: its FarmID, else through its hall or cage range, else through
        /// its treatment; 0 when none is known.
        /// </summary>
        public int FarmOf(object row)
        {
            int? Get(string name) => row.GetType().GetProperty(name)?.GetValue(row) as int?;
            if (Get("FarmID") is int farmId)
                return farmId;
            var hallId = Get("HallID") ?? CageRanges.FirstOrDefault(c => c.CageRangeID == Get("CageRangeID"))?.HallID;
            if (hallId != null)
                return Halls.FirstOrDefault(h => h.HallID == hallId)?.FarmID ?? 0;
            var guid = row is Treatment ? null : row.GetType().GetProperty("TreatmentGUID")?.GetValue(row) as string;
            var treatment = Treatments.FirstOrDefault(t => t.TreatmentGUID == guid);
            return guid == null || treatment == null ? 0 : FarmOf(treatment);
        }
    }
}
