/*
 * Supplies a localized string to a XAML property as a one-way Binding on the Value of a private
 * TranslationViewModel. ProvideValue derives the project's '.no.hlx' resource Uri from BaseUri and
 * gets the text in the chosen language from LocalizationResourceFactory.GetText. It places that
 * text, optionally run through StringFormat, in TargetNullValue, so it is shown while Value is
 * null. In design mode the raw Path is returned instead. UpdateResource and UpdateStringFormat
 * fill the view model's sentences, language and format parameters from the target object and the
 * factory's cached documents.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Localization
{
	[MarkupExtensionReturnType(typeof(string))]
	public class LocalizeExtension : MarkupExtension, IUriContext
	{
		/// <summary>
		/// Each extension instance has its own view model as binding source, so later changes to
		/// its sentences or language reach the target.
		/// </summary>
		private readonly TranslationViewModel _translation;
		/// <summary>
		/// Null or whitespace means following the application language; a set value also locks the
		/// view model in UpdateResource.
		/// </summary>
		private string _language;
		private DependencyObject _targetObject;

		public LocalizeExtension()
		{
			this._translation = new TranslationViewModel();
		}

		public LocalizeExtension(string path, LocalizationResource resource) : this()
		{
			Resource = resource;
			Path = path;
			IsTemplate = false;
		}

		public LocalizeExtension(string path, LocalizationResource resource, bool isTemplate) :
			this()
		{
			Resource = resource;
			Path = path;
			IsTemplate = isTemplate;
		}

		#region properties
		[ConstructorArgument("resource")]
		public LocalizationResource Resource { get; set; }
		public LocalizationResource CommonResource { get; set; }

		/// <summary>
		/// Path to sentence, i.e. {file}/{element}/{element}/{sentence}
		/// e.g. MainWindow/TitleText
		/// supports nested elements
		/// </summary>
		[ConstructorArgument("path")]
		public string Path { get; set; }

		[ConstructorArgument("isTemplate")]
		public bool IsTemplate { get; set; }

		/// <summary>
		/// Language you want to translate to, defaults to the current application language
		/// </summary>
		public string Language
		{
			get { return string.IsNullOrWhiteSpace(this._language) ? LocalizationResource.Language : this._language; }
			set { this._language = value; }
		}

		/// <summary>
		/// A string used for a custom format, occurances of {0} will be replace with the actual translation string
		/// </summary>
		public string StringFormat { get; set; }

		/// <summary>
		/// Uri used for retriving posible resources files
		/// </summary>
		public Uri BaseUri { get; set; }
		#endregion

		#region public methods
		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			// serviceProvider or its target may be null, in which case the design-mode check is
			// skipped.
			var target = serviceProvider?.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;
			if (target?.TargetObject != null)
			{
				var dependencyObject = target.TargetObject as DependencyObject;
				if (dependencyObject != null)
				{
					if (DesignerProperties.GetIsInDesignMode(dependencyObject))
					{
						return this.Path;
					}
				}
			}

			string projectname = BaseUri.LocalPath.Substring(1).Split(';').First();

			string txt = BaseUri.AbsoluteUri.Substring(0, BaseUri.AbsoluteUri.IndexOf("component") + 10) + "LocalizationResource/" + projectname + ".no.hlx";

			// Value stays null while the view model has no sentences, so TargetNullValue carries
			// the text looked up now, and FallbackValue shows if the binding cannot resolve.
			return new Binding("Value")
			{
				Source = _translation,
				Mode = BindingMode.OneWay,
				UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
				FallbackValue = "[null]",
				TargetNullValue = StringFormat == null
					? LocalizationResourceFactory.GetText(new Uri(txt), Path, Language)
					: string.Format(StringFormat, LocalizationResourceFactory.GetText(new Uri(txt), Path, Language))
			}
			.ProvideValue(serviceProvider);
		}
		#endregion

		#region private methods
		/// <summary>
		/// Returns true only when more than one distinct unescaped placeholder matches, e.g. '{0}
		/// of {1}' gives true and '{0}-{0}' gives false.
		/// </summary>
		private bool ValidateStringFormat()
		{
			if (StringFormat != null)
			{
				// This regular expressions checks for duplicate instances of the format item placeholder. Escaped braces are accounted for.	
				int nDistinctMatches = System.Text.RegularExpressions.Regex.Matches(StringFormat, @"(?<!\{)(?>\{\{)*\{\d(.*?)")
					.OfType<System.Text.RegularExpressions.Match>()
					.Select(m => m.Value)
					.Distinct()
					.Count();

				if (nDistinctMatches > 1)
				{ return true; }
			}
			return false;
		}

		private void UpdateStringFormat()
		{
			// Runs once; once the view model has a format, it is not configured again.
			if (this._translation.StringFormat != null)
			{ return; }

			// Parameters come from LocalizationParametersProperty on the target, which must be
			// non-null; nothing changes unless both that value and StringFormat are set.
			object lp = this._targetObject.GetValue(LocalizationResource.LocalizationParametersProperty);
			if (lp != null && this.StringFormat != null)
			{
				this._translation.StringFormat = this.StringFormat;
				this._translation.Parameters = lp;
				this._translation.Update();
			}
		}

		private void UpdateResource()
		{
			if (this._targetObject == null)
			{ return; }

			if (Resource == null)
			{ Resource = new LocalizationResource(); }

			if (CommonResource == null)
			{ CommonResource = new LocalizationResource(); }

			Assembly currentAssembly = Assembly.GetAssembly(Application.Current.MainWindow.GetType());

			string projectname = BaseUri.LocalPath.Substring(1).Split(';').First();
			string sourcepath = BaseUri.AbsoluteUri.Substring(0, BaseUri.AbsoluteUri.IndexOf("component") + 10) + "LocalizationResource/" + projectname + ".no.hlx";

			// When the current-language document for Resource.Source was not cached by Add,
			// Resource is cleared and the view model is left as it was.
			if (LocalizationResourceFactory.GetDocument(Resource.Source) == null)
			{
				Resource = null;
				return;
			}

			// An explicit Language locks the view model, so language-change handling leaves it
			// alone.
			_translation.IsLocked = (this._language != null);

			_translation.CurrentLanguage = this.Language;
			// An empty text for the chosen language is replaced with the 'no' text; the indexers
			// throw if either language is absent from the dictionary.
			_translation.Sentences = LocalizationResourceFactory.GetSentences(Resource.Source, Path, _language);

			// This is a patch to make LocalizationExtension more stable ...
			if (string.IsNullOrEmpty(this._translation.Sentences[this.Language]))
			{ this._translation.Sentences[this.Language] = this._translation.Sentences["no"]; }
		}
		#endregion
	}
}
