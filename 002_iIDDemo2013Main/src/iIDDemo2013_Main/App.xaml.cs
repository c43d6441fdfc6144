/*
 * Moves the string resource dictionary for the requested culture to the end of the application's
 * merged dictionaries so its keys win in resource lookups. If that culture's file is not already
 * merged, the German dictionary is used instead; if neither is present, nothing changes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace iIDDemo2013_Main
{
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App : Application
	{
		public static void SelectUICulture(string _culture)
		{
			List<ResourceDictionary> dictionaryList = new List<ResourceDictionary>();
			foreach (ResourceDictionary dictionary in Application.Current.Resources.MergedDictionaries)
			{
				dictionaryList.Add(dictionary);
			}
			// The path must equal the dictionary's Source.OriginalString exactly, e.g. "en" gives
			// "Language\\StringResources.en.xaml".
			string requestedCulture = string.Format("Language\\StringResources.{0}.xaml",_culture);
			var resourceDictionary = dictionaryList.FirstOrDefault(d => d.Source.OriginalString == requestedCulture);
			if (resourceDictionary == null)
			{
				requestedCulture = "Language\\StringResources.de.xaml";
				resourceDictionary = dictionaryList.FirstOrDefault(d => d.Source.OriginalString == requestedCulture);
			}
			if (resourceDictionary != null)
			{
				// Remove then Add puts the dictionary last, and the last merged dictionary takes
				// precedence when keys repeat.
				Application.Current.Resources.MergedDictionaries.Remove(resourceDictionary);
				Application.Current.Resources.MergedDictionaries.Add(resourceDictionary);
			}
		}
	}
}
