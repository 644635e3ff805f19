/*
 * Connects the hall, row and cage typed into an FLLocationBar to the location fields of treatments
 * and weighings, and formats locations as readable text. Both setters resolve the bar's numbers
 * through Location.GetLocationByNumbers, copy hall, cage range, cage number and row onto the
 * record, and take animal type and gender from the cage range only where the record has none.
 * GetLocationString and GetAnimalTypeAndGenderFromLocation work from a stored Location instead,
 * producing display text or defaults.
 */
using System;
using System.Globalization;
using System.Linq;
using NordeRex.Android.Controls;
using NordeRex.Core.Shared.DAL;
using NordeRex.Core.Shared.DAL.Model;
using NordeRex.Core.Shared.Language;

namespace NordeRex.Android.Helpers
{
	public class LocationHelper
	{
		/// <summary>
		/// Mutates and returns the same treatment; when no location matches the typed numbers it is
		/// returned unchanged. The row text is ignored unless the bar uses rows.
		/// </summary>
		public static Treatment SetLocationOnTreatment(FLLocationBar locationBar, Treatment treatment)
		{
			string hall = locationBar.HallText;
			string cage = locationBar.CageText;
			string row = locationBar.UsesRows ? locationBar.RowText : null;

			Location location = Location.GetLocationByNumbers(hall, row, cage);

			if (location != null)
			{
				// A treatment for more than one animal may use a location that is not itself
				// valid, as long as a hall was found; this decides whether fields are copied,
				// while the flag kept at the end is location.IsValid.
				treatment.IsLocationValid = location.IsValid || (treatment.AnimalCount > 1 && location.Hall != null);

				if (treatment.IsLocationValid)
				{
					treatment.RowName = location.RowName;

					if (location.CageRange != null)
					{
						treatment.CageRangeID = location.CageRange.CageRangeID;
						treatment.CageNumber = location.CageNumber;

						if (!treatment.AnimalTypeID.HasValue)
						{
							if (location.CageRange.AnimalTypeID.HasValue)
							{
								if (location.CageRange.AnimalTypeID.Value > 0)
								{
									treatment.AnimalTypeID = location.CageRange.AnimalTypeID.Value;
								}
							}
						}

						if (!treatment.AnimalGenderID.HasValue)
						{
							if (location.CageRange.AnimalGenderID.HasValue)
							{
								if (location.CageRange.AnimalGenderID.Value > 0)
								{
									treatment.AnimalGenderID = location.CageRange.AnimalGenderID.Value;
								}
							}
						}

						// Fills an empty row box from the matched cage range so the user sees the
						// row that was resolved.
						if (locationBar.UsesRows && string.IsNullOrWhiteSpace(locationBar.RowText))
						{
							locationBar.RowText = location.CageRange.RowName;
						}
					}
					else if ((treatment.AnimalCount > 1 && location.Hall != null))
					{
						// Use the first cage range of the hall
						location.CageRange = CageRange.GetCageRangesByHall(location.Hall.HallID).FirstOrDefault();

						// Example: five animals in a hall with no cage range matched; if the hall
						// has any cage range, the first one is taken and the location becomes
						// valid, and the blocks below then copy it as CageRangeID unless all rows
						// were chosen.
						if (location.CageRange != null)
						{
							location.IsValid = true;
						}
					}

					// All halls point at the farm's "[ALL]" hall, so the treatment is listed and synced
					// under it; all rows and all cages clear the matching ID.
					if (location.AllHalls)
					{
						treatment.IsAllHallsSelected = true;
						treatment.HallID = Hall.GetAllHall()?.HallID;
					}
					else if (location.Hall != null)
					{
						treatment.HallID = location.Hall.HallID;
						treatment.IsAllHallsSelected = false;
					}

					if (location.AllRows)
					{
						treatment.IsAllRowsSelected = true;
						treatment.CageRangeID = null;
					}
					else if (location.CageRange != null)
					{
						treatment.CageRangeID = location.CageRange.CageRangeID;
						treatment.IsAllRowsSelected = false;
					}

					if (location.AllCages)
					{
						treatment.IsAllCagesSelected = true;
						treatment.CageNumber = null;
					}
					else if (location.CageRange != null)
					{
						treatment.CageNumber = location.CageNumber;
						treatment.IsAllCagesSelected = false;
					}
				}

				// Replaces the combined check above: the stored flag follows location.IsValid,
				// including the change made for a multi-animal hall match.
				treatment.IsLocationValid = location.IsValid;
			}

			return treatment;
		}

		/// <summary>
		/// Same lookup as for treatments, but fields are copied only when the location itself is
		/// valid, with no multi-animal fallback and no all-halls, all-rows or all-cages handling.
		/// </summary>
		public static Weighing SetLocationOnWeighing(FLLocationBar locationBar, Weighing weighing)
		{
			string hall = locationBar.HallText;
			string cage = locationBar.CageText;
			string row = locationBar.UsesRows ? locationBar.RowText : null;

			Location location = Location.GetLocationByNumbers(hall, row, cage);

			if (location != null)
			{
				if (location.IsValid)
				{
					weighing.RowName = location.RowName;

					if (location.CageRange != null)
					{
						weighing.CageRangeID = location.CageRange.CageRangeID;
						weighing.CageNumber = location.CageNumber;

						if (!weighing.AnimalTypeID.HasValue)
						{
							if (location.CageRange.AnimalTypeID.HasValue)
							{
								if (location.CageRange.AnimalTypeID.Value > 0)
								{
									weighing.AnimalTypeID = location.CageRange.AnimalTypeID.Value;
								}
							}
						}

						if (!weighing.AnimalGenderID.HasValue)
						{
							if (location.CageRange.AnimalGenderID.HasValue)
							{
								if (location.CageRange.AnimalGenderID.Value > 0)
								{
									weighing.AnimalGenderID = location.CageRange.AnimalGenderID.Value;
								}
							}
						}
					}

					if (location.Hall != null)
					{
						weighing.HallID = location.Hall.HallID;
					}

					if (location.CageRange != null)
					{
						weighing.CageRangeID = location.CageRange.CageRangeID;
					}

					if (location.CageRange != null)
					{
						weighing.CageNumber = location.CageNumber;
					}
				}

				weighing.IsLocationValid = location.IsValid;
			}


			return weighing;
		}

		/// <summary>
		/// Builds text such as "Hall: A - Row: 3 - Cage: 12 - Count: 4 " from translated labels,
		/// always ending in a space. The hall shows All for all halls, a missing or blank name, or
		/// the "[ALL]" hall. The row part appears only when settings use rows, and a cage number of
		/// zero or less shows All.
		/// </summary>
		public static string GetLocationString(Location location, int? count = 1)
		{
			string locationString = string.Format("{0}: {1}", LanguageHelper.SharedHelper.GetText("Hall"), (!location.AllHalls && location.Hall != null) && !string.IsNullOrWhiteSpace(location.Hall.Name) && location.Hall.Name != "[ALL]" ? location.Hall.Name : LanguageHelper.SharedHelper.GetText("All"));

			var settings = Settings.GetSettings();
			if (settings.UsesRows)
			{
				string rowName = string.Empty;

				// The cage range's row name wins, then the location's own RowName, which the
				// ITreatment overload fills from the record.
				if (!location.AllRows && location.CageRange != null && !string.IsNullOrWhiteSpace(location.CageRange.RowName))
				{
					rowName = location.CageRange.RowName;
				}
				else if (!string.IsNullOrWhiteSpace(location.RowName))
				{
					rowName = location.RowName;
				}
				else
				{
					rowName = LanguageHelper.SharedHelper.GetText("All");
				}

				locationString += string.Format(" - {0}: {1}", LanguageHelper.SharedHelper.GetText("Row"), rowName); 
			}

			locationString += string.Format(" - {0}: {1}", LanguageHelper.SharedHelper.GetText("Cage"), (location.AllCages || location.CageNumber <= 0) ? LanguageHelper.SharedHelper.GetText("All") : location.CageNumber.ToString(CultureInfo.InvariantCulture));

			// If count is not null, the count is higher than one then append it to the string
			if (count != null && count > 1)
			{
				locationString += string.Format(" - {0}: {1}", LanguageHelper.SharedHelper.GetText("Count"), count);
			}
				
			locationString += " ";

			return locationString;
		}

		public static string GetLocationString(ITreatment treatment)
		{
			// Only treatments look up the hall ID; terminations resolve from the cage range and cage
			// number alone.
			Location location = treatment.Type == TreatmentType.Treatment ? Location.GetLocation(treatment.HallID, treatment.CageRangeID, treatment.CageNumber) 
				: Location.GetLocation(null, treatment.CageRangeID, treatment.CageNumber);
			
			if (location != null)
			{
				int count = 1;
				// Only terminations carry an animal count; treatments display as a single animal.
				if (treatment.Type == TreatmentType.Termination)
				{
					count = ((Termination)treatment).AnimalCount;
				}

				location.RowName = treatment.RowName;
				return GetLocationString(location, count);
			}
			return string.Empty;
		}

		/// <summary>
		/// Returns an object with both members null unless the location is valid and has a cage
		/// range. IDs of zero or below count as unset, and a type ID that GetAnimalType cannot find
		/// leaves Type null.
		/// </summary>
		public static TypeGender GetAnimalTypeAndGenderFromLocation(Location location)
		{
			TypeGender returnObject = new TypeGender();

			if (location != null && location.IsValid && location.CageRange != null)
			{
				// The cage range only holds the AnimalTypeID - so we load the animal type here
				if (location.CageRange.AnimalTypeID.HasValue)
				{
					if (location.CageRange.AnimalTypeID.Value > 0)
					{
						AnimalType type = AnimalType.GetAnimalType(location.CageRange.AnimalTypeID.Value);

						if (type != null)
						{
							returnObject.Type = type;
						}
					}
				}

				if (location.CageRange.AnimalGenderID.HasValue)
				{
					if (location.CageRange.AnimalGenderID.Value > 0)
					{
						returnObject.GenderId = location.CageRange.AnimalGenderID.Value;
					}
				}
			}

			return returnObject;
		}

		public class TypeGender
		{
			public AnimalType Type { get; set; }

			public int? GenderId { get; set; }
		}
	}
}
