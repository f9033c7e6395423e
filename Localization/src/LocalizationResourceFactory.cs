/*
 * Loads localized texts from per-language XML resource files and answers lookups by path and
 * language through static shared caches. LoadResource opens each language variant of a file,
 * derived by GetSource swapping the '.no.hlx' suffix, and merges every 'text' element into
 * Sentences under prefix plus name. It then records the Uri in LoadedResources. GetText and
 * GetSentence load lazily under SyncRoot before reading Sentences, and TryGetFailoverText supplies
 * a fallback language. Separately, Add, GetDocument and GetSentences keep whole XDocuments in
 * Resources and query them by an XPath built from a slash-separated path; Get tries GetText first
 * and can fall back to that XPath lookup.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Linq;
using System.Xml.XPath;

namespace Localization
{
	/// <summary>
	/// LocalizationResource factory
	/// </summary>
	public static class LocalizationResourceFactory
	{
		/// <summary>
		/// Whole parsed documents keyed by the language-specific absolute Uri; filled only by Add
		/// and read by GetDocument.
		/// </summary>
		internal static readonly Dictionary<string, XDocument> Resources = new Dictionary<string, XDocument>();
		#region static fields
		/// <summary>
		/// Outer key is prefix, underscore and text name, inner key is the language code; only the
		/// first value seen for a key and language is kept.
		/// </summary>
		internal static readonly Dictionary<string, Dictionary<string, string>> Sentences = new Dictionary<string, Dictionary<string, string>>();
		/// <summary>
		/// Source Uris already passed to LoadResource, recorded whether or not any language variant
		/// opened, so they are not read again.
		/// </summary>
		internal static readonly List<Uri> LoadedResources = new List<Uri>();

		private static int ExceptionCount = 0;
		/// <summary>
		/// Guards Sentences and LoadedResources for GetText and GetSentence, since GetSentence runs
		/// on a thread-pool thread.
		/// </summary>
		private static readonly object SyncRoot = new object();
		#endregion

		static LocalizationResourceFactory()
		{
			// Languages decides which file variants LoadResource and Add open and which entries
			// GetSentences can return.
			Languages = new string[] { "no", "en", "pl", "sv" };
		}

		#region properties
		/// <summary>
		/// A collection of available languages e.g. {'no','en'}
		/// </summary>
		public static string[] Languages { get; set; }

		public static LocalizationResource Resource { get; set; }
		public static LocalizationResource CommonResource { get; set; }
		#endregion

		#region public static methods
		/// <summary>
		/// Gets the text stored under a given path in the resource file for a given language
		/// </summary>
		/// <param name="source">local file storage path e.g.: pack://application:,,,/Localization;component/LocalizationResource/Localization.no.hlx</param>
		/// <param name="path">containing full path to target element</param>
		/// <param name="lang">preffered language, if in debug this is 'no', else this parameter should be provided</param>
		/// <param name="noError">indicate if exceptions should be handled</param>
		/// <returns>InnerText of target element with a given language attribute. 
		/// If there is no such attribute or element displays 'MissingText' string.
		/// If 'noError' is true returns String.Empty</returns>
		public static string GetText(Uri source, string path, string lang = null, bool noError = false)
		{
			// Lazy loading and lookup share one lock, so concurrent callers neither load the same
			// file twice nor change Sentences at the same time.
			lock (SyncRoot)
			{
			lang = string.IsNullOrEmpty(lang) ? LocalizationResource.Language : lang;
			// The default file is loaded with an empty prefix, so its entries land under keys like
			// '_Title' and take priority over the source file's own entries below.
			Uri defaultSource = new Uri("pack://application:,,,/Localization;component/LocalizationResource/Localization.no.hlx");
			if (LoadedResources.Contains(defaultSource) == false)
			{ LoadResource(defaultSource, ""); }

			// Source entries get the file's last segment as prefix, e.g.
			// '.../LocalizationResource/App.no.hlx' with path 'Title' gives key
			// 'App.no.hlx_Title'.
			if (LoadedResources.Contains(source) == false)
			{ LoadResource(source, source.Segments.Last()); }

			try
			{
				string s = "_" + path;
				string file_prefix = source.Segments.Last() + "_" + path;
				string text = string.Empty;

				// A name present in the default file hides the same name in the source file; a
				// missing or empty entry for lang goes to TryGetFailoverText.
				if (Sentences.ContainsKey(s))
				{
					text = Sentences[s].ContainsKey(lang) == false || string.IsNullOrEmpty(Sentences[s][lang])
						? TryGetFailoverText(s, lang) : Sentences[s][lang];
				}
				else if (Sentences.ContainsKey(file_prefix))
				{
					text = Sentences[file_prefix].ContainsKey(lang) == false || string.IsNullOrEmpty(Sentences[file_prefix][lang])
						? TryGetFailoverText(file_prefix, lang) : Sentences[file_prefix][lang];
				}

				if (string.IsNullOrEmpty(text) == false)
				{ return text; }

				// An empty result, including an empty failover, gives 'MissingText' unless noError
				// asks for an empty string.
				return noError ? string.Empty : "MissingText";
			}
			catch
			{
				// Any exception in the lookup, such as the failover language having no entry,
				// produces the same result as a missing text.
				return noError ? string.Empty : "MissingText";
			}
			}
		}

		/// <summary>
		/// Fallback order: 'no' gets nothing further, 'pl' tries 'en' and then 'no', and every
		/// other language goes straight to 'no'; a key without 'no' throws KeyNotFoundException,
		/// which GetText catches.
		/// </summary>
		private static string TryGetFailoverText(string key, string lang)
		{
			if (lang == "no") { return string.Empty; }

			string failover = string.Empty;
			if (lang == "pl")
			{ Sentences[key].TryGetValue("en", out failover); }

			if (string.IsNullOrEmpty(failover))
			{ failover = Sentences[key]["no"]; }

			return failover;
		}

		/// <summary>
		/// Unlike GetText, this loads the source with an empty prefix and reads only the unprefixed
		/// key, using 'no' when lang is null or empty; a missing key or language makes the returned
		/// task faulted.
		/// </summary>
		public static async Task<string> GetSentence(Uri source, string path, string lang = null)
		{
			return await Task.Run(() =>
			{
				lock (SyncRoot)
				{
				if (LoadedResources.Contains(source) == false)
				{ LoadResource(source, ""); }

				return Sentences["_" + path][string.IsNullOrEmpty(lang) ? "no" : lang];
				}
			});
		}

		/// <summary>
		/// Load file from System storage, each file is teh same file with diffrent language 
		/// </summary>
		/// <param name="source">uri of file in resources, e.g. pack://application:,,,/Localization;component/LocalizationResource/Localization.no.hlx</param>
		[DebuggerNonUserCode]
		private static void LoadResource(Uri source, string prefix)
		{

			// Each language variant is opened on its own; one that cannot be opened is skipped, so
			// a file may supply only some languages.
			foreach (string item in Languages)
			{
				Stream stream;
				Uri s = GetSource(source, item);
				try
				{ stream = Application.GetResourceStream(s).Stream; }
				catch (IOException) { continue; } catch (Exception) { continue; }

				using (stream)
				try
				{
					foreach (XElement el in XDocument.Load(stream).Descendants("text"))
					{
						try
						{
							// Prefix '' and name 'Ok' give key '_Ok'; an element without a name
							// attribute throws and is skipped by the inner catch.
							string path = string.Format("{0}_{1}", prefix, el.Attribute("name").Value);
							if (Sentences.ContainsKey(path) == false)
							{ Sentences.Add(path, new Dictionary<string, string>()); }

							// The first value wins when a key and language repeat, also across
							// different files loaded with the same prefix.
							if (Sentences[path].ContainsKey(item) == false)
							{ Sentences[path].Add(item, el.Value); }
						} catch (Exception) { }
					}
				} catch (Exception) { }
			}

			// Recorded even when no variant opened, so later lookups do not retry this Uri.
			LoadedResources.Add(source);
		}

		/// <summary>
		/// Load file from Local storage, each file is teh same file with diffrent language 
		/// </summary>
		/// <param name="source">uri of file in resources, e.g. pack://application:,,,/Localization;component/LocalizationResource/Localization.no.hlx</param>
		[DebuggerNonUserCode]
		internal static void Add(Uri source)
		{
			// Only the current-language document is checked; once it is cached, the other variants
			// are not reloaded.
			if (GetDocument(source) != null) { return; }
			string local = Path.GetDirectoryName(Assembly.GetAssembly(Application.Current.MainWindow.GetType()).Location);
			local = Path.Combine(local, "debugLocalization");

			foreach (string key in Languages)
			{
				Stream stream;
				Uri s = GetSource(source, key);
				// A local override is looked up next to the main window's assembly, e.g.
				// '/App;component/LocalizationResource/App.en.hlx' maps to
				// 'debugLocalization/localizationresource.app.en.hlx'.
				string p = Regex.Replace(s.AbsolutePath, "^/.+;component/", string.Empty).ToLower().Replace("/", ".");
				p = Path.Combine(local, p);

				// A local file, when it exists, takes precedence over the embedded resource.
				try
				{ stream = File.Exists(p) ? File.OpenRead(p) : Application.GetResourceStream(s).Stream; }
				catch (IOException) { continue; } catch (Exception) { continue; }

				// A variant already cached is kept, but the newly opened stream is still disposed.
				using (stream)
				if (Resources.ContainsKey(s.AbsoluteUri) == false)
				{
					var document = XDocument.Load(stream);
					Resources.Add(s.AbsoluteUri, document);
				}
			}
		}

		internal static XDocument GetDocument(Uri source, string lang = null)
		{
			Uri s = GetSource(source, lang);

			if (Resources.ContainsKey(s.AbsoluteUri) == false)
			{ return null; }

			return Resources[s.AbsoluteUri];
		}

		internal static Dictionary<string, string> GetSentences(Uri source, string path, string lang = null)
		{
			Dictionary<string, string> sentences = new Dictionary<string, string>();
			// Path 'Main/Sub/Title' becomes
			// "/root/module[@name='Main']/module[@name='Sub']/text[@name='Title']"; a path without
			// slashes selects a text element directly under root.
			string[] substrings = path.Split('/');

			string outers = string.Empty;
			foreach (string item in substrings.Take(substrings.Length - 1))
			{ outers += string.Format("/module[@name='{0}']", item); }

			string xpath = string.Format("/root{0}/text[@name='{1}']", outers, substrings.Last());

			// Only languages whose document was cached by Add and contains the element appear in
			// the result.
			foreach (string key in Languages)
			{
				XDocument d = GetDocument(source, key);
				if (d != null)
				{
					XElement el = d.XPathSelectElement(xpath);

					if (el != null)
					{ sentences.Add(key, el.Value); }
				}
			}

			return sentences;
		}

		[DebuggerNonUserCode]
		public static string Get(string path, string lang = null, bool noError = false)
		{
			string currentLanguage = string.IsNullOrEmpty(lang) ? LocalizationResource.Language : lang;
			// Resource is created on first use because the fallback lookup below reads
			// Resource.Source.
			if (Resource == null)
			{ Resource = new LocalizationResource(); }

			// The calling assembly's simple name, the text before the first comma of its full
			// name, selects that project's '.no.hlx' file.
			string projectname = Assembly.GetCallingAssembly().FullName.Split(',').FirstOrDefault();

			string fileIdentifier = $"pack://application:,,,/{projectname};component/LocalizationResource/{projectname}.no.hlx";
			// Literal backslash-n sequences in the stored text become real line breaks.
			try { return GetText(new Uri(fileIdentifier), path, currentLanguage, noError).Replace("\\n", Environment.NewLine); }
			catch (Exception)
			{
				// With noError set, an exception from GetText falls through to the XPath lookup on
				// documents cached by Add.
				if (noError == false)
				{ throw; }
			}

			Dictionary<string, string> sentences = GetSentences(Resource.Source, path, string.IsNullOrEmpty(lang) ? currentLanguage : lang);

			string found;
			// Uses the 'no' entry when the requested language is missing or empty; if 'no' is
			// missing too, the indexer throws.
			return sentences.TryGetValue(string.IsNullOrEmpty(lang) ? currentLanguage : lang, out found) == false || string.IsNullOrEmpty(found)
				? sentences["no"]
				: found;
		}
		#endregion

		#region private static methods
		/// <summary>
		/// Swaps the trailing '.no.hlx' for '.{lang}.hlx', with null lang meaning the current
		/// language; a Uri not ending in '.no.hlx' comes back unchanged for every language.
		/// </summary>
		private static Uri GetSource(Uri source, string lang = null)
		{
			lang = lang == null ? LocalizationResource.Language : lang;

			return new Uri(Regex.Replace(source.AbsoluteUri, @"\.no\.hlx$", string.Format(".{0}.hlx", lang)));
		}
		#endregion
	}
}
