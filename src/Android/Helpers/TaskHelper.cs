/*
 * Supplies the translated repeat choices in a fixed order: none, daily, weekly, monthly, yearly; a
 * new list is built on every get, so it follows the current language.
 */
using System.Collections.Generic;
using NordeRex.Core.Shared.Language;

namespace NordeRex.Android.Helpers
{
	public class TaskHelper
	{
		public static List<string> Repeat
		{
			get
			{
				return new List<string>()
				{
					LanguageHelper.SharedHelper.GetText("No"),
					LanguageHelper.SharedHelper.GetText("EveryDay"),
					LanguageHelper.SharedHelper.GetText("EveryWeek"),
					LanguageHelper.SharedHelper.GetText("EveryMonth"),
					LanguageHelper.SharedHelper.GetText("EveryYear")
				};
			}
		}
	}
}
