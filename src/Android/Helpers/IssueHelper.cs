using System;
using System.Collections.Generic;
using System.Linq;
using NordeRex.Android.Controls;
using NordeRex.Core.Shared.Language;

namespace NordeRex.Android.Helpers
{
	/// <summary>
	/// The issues of the input controls, for screens whose entity has no check of its own: each
	/// control gives the text of its missing or wrong input, or nothing.
	/// </summary>
	public static class IssueHelper
	{
		public static IEnumerable<string> BuildIssueString(this FLDatePicker datePicker)
		{
			if (datePicker.SelectedDate.Date > DateTime.Today)
				yield return LanguageHelper.SharedHelper.GetText("NoFutureDateIssue");
		}

		public static IEnumerable<string> BuildIssueString(this FLDiagnosePicker diagnosePicker)
		{
			if (diagnosePicker.SelectedDiagnose == null)
				yield return LanguageHelper.SharedHelper.GetText("IssueDiagnose");
		}

		public static IEnumerable<string> BuildIssueString(this FLAnimalTypePicker animalTypePicker)
		{
			if (animalTypePicker.SelectedAnimalType == null)
				yield return LanguageHelper.SharedHelper.GetText("IssueType");
		}

		public static IEnumerable<string> BuildIssueString(this FLGenderSelector genderSelector)
		{
			if (!genderSelector.SelectedGender.HasValue)
				yield return LanguageHelper.SharedHelper.GetText("IssueGender");
		}

		public static IEnumerable<string> BuildIssueString(this FLLocationBar locationBar)
		{
			var location = locationBar.GetLocation();
			if (location == null || !location.IsValid)
				yield return LanguageHelper.SharedHelper.GetText("IssueLocation");
		}

		/// <summary>
		/// Folds the issues from an empty string, so no issues give "" and two give "A\nB\n" with
		/// the callers' line-joining function.
		/// </summary>
		public static string AggregateOrDefault(this IEnumerable<string> issues, Func<string, string, string> func)
		{
			return issues.Aggregate(string.Empty, func);
		}
	}
}
