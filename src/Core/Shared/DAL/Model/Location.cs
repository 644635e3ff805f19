/*
 * Resolves a storage place (hall, cage range or row, and cage number) from user text, from
 * database IDs, or from scanned Code 128 or QR barcode text, and returns it as a Location. Each
 * lookup starts with IsValid true and only ever clears it, so callers read IsValid to learn
 * whether every part matched. The All flags mark parts given as the localized "All" text or, in
 * GetLocation, left out. The barcode readers split or parse their text and pass the pieces to
 * GetLocationByNumbers, which queries the Hall and CageRange tables through
 * EntityManager.Instance.Db and skips rows marked Deleted.
 */
using NordeRex.Core.Shared.Language;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;

namespace NordeRex.Core.Shared.DAL.Model
{
    public class Location
    {
        public Hall Hall { get; set; }
        /// <summary>
        /// Set by a range lookup; when a row query matches several ranges it stays null and RowName
        /// is filled instead.
        /// </summary>
        public CageRange CageRange { get; set; }
        /// <summary>
        /// Filled only by GetLocationByNumbers, and only when several ranges share the requested
        /// row.
        /// </summary>
        public string RowName { get; set; }
        public int CageNumber { get; set; }

        public bool AllHalls { get; set; }
        public bool AllRows { get; set; }
        public bool AllCages { get; set; }

        /// <summary>
        /// Starts true in every factory below and is only ever set to false, never back to true.
        /// </summary>
        public bool IsValid { get; set; }

        public static Location GetLocationByNumbers(string hallValue, string rowValue, int? cageValue)
        {
            // A null cage becomes the text ToString gives for a missing value, which int.TryParse
            // below rejects, so such a call yields an invalid Location.
            return Location.GetLocationByNumbers(hallValue, rowValue, cageValue.ToString());
        }

        /// <summary>
        /// Works in three stages that share the location object: the hall is fixed first, then a
        /// cage range is looked up within that hall, then the cage number is checked against that
        /// range's bounds.
        /// </summary>
        public static Location GetLocationByNumbers(string hallValue, string rowValue, string cageValue)
        {
            var location = new Location() { IsValid = true };
            // Each part is compared with this localized text to decide whether it means every
            // hall, row or cage.
            var allString = LanguageHelper.SharedHelper.GetText("All");

            try
            {
                #region Hall

                // A named hall is matched case-insensitively and may come back null when no hall
                // has that name; a blank hall marks the result invalid but the later stages still
                // run.
                if (hallValue == allString)
                {
                    location.AllHalls = true;
                }
                else if (!string.IsNullOrWhiteSpace(hallValue))
                    location.Hall = (from h in EntityManager.Instance.Db.Query<Hall>("SELECT * FROM Hall WHERE UPPER(Name) = UPPER(?) AND Deleted = 0", hallValue) select h).FirstOrDefault();
                else
                    location.IsValid = false;

                #endregion

                #region Cage Range

                int cageNumber;

                // check if only hall was searched for
                if (string.IsNullOrEmpty(rowValue))
                {
                    // With no row, AllHalls only sets AllRows; otherwise the hall's range that
                    // holds cageValue is taken. If the hall lookup found nothing, Hall is null
                    // here and reading HallID throws, which the catch turns into IsValid false.
                    if (location.AllHalls)
                        location.AllRows = true;
                    else
                        location.CageRange = (from cr in EntityManager.Instance.Db.Query<CageRange>("SELECT * FROM CageRange WHERE HallID = ? AND ? >= NumberFrom AND NumberTo >= ? AND Deleted = 0", location.Hall.HallID, cageValue, cageValue) select cr).FirstOrDefault();
                }
                else
                {
                    if (rowValue == allString)
                        location.AllRows = true;
                    else
                    {
                        string query;
                        object[] args;

                        if (cageValue == allString)
                        {
                            // "? = ?" compares cageValue with allString, which are equal on this
                            // branch, so the condition always holds and the query returns every
                            // range of that row in the hall.
                            query = "SELECT * FROM CageRange WHERE UPPER(RowName) = UPPER(?) AND HallID = ? AND ? = ? AND Deleted = 0";
                            args = new object[] { rowValue, location.Hall.HallID, cageValue, allString };
                        }
                        else
                        {
                            query = "SELECT * FROM CageRange WHERE UPPER(RowName) = UPPER(?) AND HallID = ? AND (? >= NumberFrom AND NumberTo >= ?) AND Deleted = 0";
                            args = new object[] { rowValue, location.Hall.HallID, cageValue, cageValue };
                        }

                        var cageRanges = EntityManager.Instance.Db.Query<CageRange>(query, args);
                        // Zero matches make the result invalid; one match becomes CageRange;
                        // several, as with an "All" cage over a row split into ranges, leave
                        // CageRange null and keep only the shared RowName.
                        switch (cageRanges.Count)
                        {
                            case 0:
                                location.CageRange = null;
                                location.IsValid = false;
                                break;
                            case 1:
                                location.CageRange = cageRanges.First();
                                break;
                            default:
                                location.CageRange = null;
                                location.RowName = cageRanges.First().RowName;
                                break;
                        }
                    }
                }

                #endregion

                #region Cage Number

                // A specific cage must parse and lie in the range inclusive: for a range from 10
                // to 20, "15" sets CageNumber 15 while "21" marks the result invalid. Without a
                // single CageRange (several matches or AllRows) only an "All" cage stays valid.
                if (cageValue == allString)
                    location.AllCages = true;
                else if (int.TryParse(cageValue, out cageNumber) && location.CageRange != null && cageNumber >= location.CageRange.NumberFrom && cageNumber <= location.CageRange.NumberTo)
                    location.CageNumber = cageNumber;
                else
                    location.IsValid = false;
                #endregion

            }
            catch (Exception)
            {
                // Any database or null-reference failure above ends here, keeping the flags
                // already set but marking the result invalid.
                location.IsValid = false;
            }

            return location;
        }

        /// <summary>
        /// A null or non-positive ID means "all" for that part; the cage number is stored without
        /// any check against the range.
        /// </summary>
        public static Location GetLocation(int? hallId, int? cageRangeId, int? cageNumber)
        {
            Location location = new Location() { IsValid = true };

            try
            {
                if (hallId.HasValue && hallId.Value > 0)
                {
                    location.Hall = (from h in EntityManager.Instance.Db.Query<Hall>("SELECT * FROM Hall WHERE HallID = ? AND Deleted = 0", hallId) select h).FirstOrDefault();
                }
                else
                    location.AllHalls = true;

                if (cageRangeId.HasValue && cageRangeId.Value > 0)
                {
                    location.CageRange = (from cr in EntityManager.Instance.Db.Query<CageRange>("SELECT * FROM CageRange WHERE CageRangeID = ? AND Deleted = 0", cageRangeId) select cr).FirstOrDefault();
                    // When only a range is given, its hall is loaded from the range's HallID; if
                    // the range was not found, CageRange is null here and the throw makes the
                    // result invalid.
                    if (location.AllHalls)
                    {
                        location.AllHalls = false;
                        location.Hall = (from h in EntityManager.Instance.Db.Query<Hall>("SELECT * FROM Hall WHERE HallID = ? AND Deleted = 0", location.CageRange.HallID) select h).FirstOrDefault();
                    }
                }
                else
                    location.AllRows = true;

                if (cageNumber.HasValue && cageNumber.Value > 0)
                {
                    location.CageNumber = cageNumber.Value;
                }
                else
                    location.AllCages = true;
            }
            catch (Exception)
            {
                location.IsValid = false;
            }

            return location;
        }



        /// <summary>
        /// Splits on "-" and uses the first two parts: "3-17" becomes hall text "3", no row and
        /// cage 17, and any parts after the second are ignored. A part that fails to parse becomes
        /// 0; this method has no catch, so text without a "-" throws here.
        /// </summary>
        public static Location GetLocationByCode128BarcodeString(string text)
        {
            var valueStrings = text.Split(new[] { "-" }, StringSplitOptions.None);
            int hallNumber, cageNumber;

            int.TryParse(valueStrings[0], out hallNumber);
            int.TryParse(valueStrings[1], out cageNumber);

            return Location.GetLocationByNumbers(hallNumber.ToString(), null, cageNumber);
        }

        /// <summary>
        /// True only when the first two "-" parts are both positive integers; null text or text
        /// with no "-" throws inside and ends in the catch as false.
        /// </summary>
        public static bool IsCode128BarcodeStringValid(string text)
        {
            try
            {
                var valueStrings = text.Split(new[] { "-" }, StringSplitOptions.None);
                int hallNumber, cageNumber;

                return int.TryParse(valueStrings[0], out hallNumber) && hallNumber > 0 && int.TryParse(valueStrings[1], out cageNumber) && cageNumber > 0;
            }
            catch (Exception)
            {
                return false;
            }
        }



        /// <summary>
        /// Reads "hall" as text and "cage" as an integer, and reads "row" only when the stored
        /// settings say rows are used; otherwise the row is null and the lookup goes by hall and
        /// cage alone.
        /// </summary>
        public static Location GetLocationByQRBarcodeString(string jsonString)
        {
            var jsonResult = JObject.Parse(jsonString);
            var cageNumber = jsonResult.Value<int>("cage");
            var rowName = Settings.GetSettings().UsesRows ? jsonResult.Value<string>("row") : null;

            return Location.GetLocationByNumbers(jsonResult.Value<string>("hall"), rowName, cageNumber);
        }

        public static bool IsQRBarcodeStringValid(string jsonString)
        {
            try
            {
                var usesRows = Settings.GetSettings().UsesRows;

                var jsonResult = JObject.Parse(jsonString);

                // The hall must be non-blank and the cage above 0, and a non-blank row is required
                // only when rows are used; malformed JSON ends in the catch as false.
                return !string.IsNullOrWhiteSpace(jsonResult.Value<string>("hall")) && jsonResult.Value<int>("cage") > 0 && ((usesRows && !string.IsNullOrWhiteSpace(jsonResult.Value<string>("row"))) || !usesRows);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
