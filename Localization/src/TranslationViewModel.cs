/*
 * Holds the per-language texts for one localized value and exposes Value, the entry for
 * CurrentLanguage, optionally formatted with StringFormat and Parameters. Setting Sentences or
 * CurrentLanguage, or calling Update, raises a change notification for Value so bindings re-read
 * it. The language-change handler does nothing while IsLocked, and Dispose detaches it from
 * LocalizationResource.LanguageChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Qualeria.Utilities;

namespace Localization
{
	internal class TranslationViewModel : NotifyObject, IDisposable
	{
		private string _currentLanguage;
		private Dictionary<string, string> _sentences;
		private bool disposedValue;

		public TranslationViewModel()
		{
		}

		private void LocalizationResource_LanguageChanged(object sender, EventArgs e)
		{
			// A locked instance keeps the language it was given.
			if (this.IsLocked) { return; }

			string newLanguage = LocalizationResource.Language;

			this.CurrentLanguage = newLanguage;
		}

		#region Properties
		public bool IsLocked { get; set; }

		public string CurrentLanguage
		{
			get { return this._currentLanguage; }
			set
			{
				if (this._currentLanguage != value)
				{
					this._currentLanguage = value;
					RaisePropertyChanged(() => CurrentLanguage);
					RaisePropertyChanged(() => Value);
				}
			}
		}

		public string Value
		{
			get
			{
				// Null when no sentences are assigned or the current language has no entry.
				if (this.Sentences == null) { return null; }

				if (this.Sentences.ContainsKey(CurrentLanguage))
				{
					string value = this.Sentences[this.CurrentLanguage];
					if (this.StringFormat != null && this.Parameters != null)
					{
						// The translation is always argument {0}; Parameters fill {1} onward only
						// when it is an object array, e.g. '{0} ({1})' with 'Files' and {3} gives
						// 'Files (3)'.
						var inlineParameters = new List<object> { value };
						var p = this.Parameters as object[];
						if (p != null)
						{ inlineParameters.AddRange(p); }

						return string.Format(this.StringFormat, inlineParameters.ToArray());
					}

					return value;
				}
				return null;
			}
		}

		public object Parameters { get; set; }

		public string StringFormat { get; set; }

		public Dictionary<string, string> Sentences
		{
			get { return this._sentences; }
			set
			{
				if (this._sentences != value)
				{
					this._sentences = value;
					RaisePropertyChanged(() => Sentences);
					RaisePropertyChanged(() => Value);
				}
			}
		}
		#endregion

		public void Update()
		{
			RaisePropertyChanged(() => Value);
		}

		protected virtual void Dispose(bool disposing)
		{
			// The flag makes repeated calls detach only once; the disposing argument is not
			// consulted.
			if (!disposedValue)
			{
				LocalizationResource.LanguageChanged -= LocalizationResource_LanguageChanged;
				disposedValue = true;
			}
		}

		public void Dispose()
		{
			Dispose(true);
		}
	} // ===========================================================
}
