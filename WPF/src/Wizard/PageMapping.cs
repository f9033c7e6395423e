/*
 * Describes the routes between wizard pages. Each PageMapping pairs a page with a table that maps
 * a WizardResult to the ID of the page that follows when that result is set. PageMap is the result
 * and target ID pair that callers pass in bulk. PageMapping2 keeps the same kind of table for
 * pages built on IWizardPage2 with an IPageViewModel view model. Mapping is internal, so code
 * outside the assembly adds routes only through AddMapping.
 */
using System.Collections.Generic;
using System.Diagnostics;
#pragma warning disable 1591

namespace WPF.Wizard
{
    /// <summary>
    /// A single route: when a page's result equals Result, the wizard moves to the page whose ID is
    /// Id.
    /// </summary>
    public class PageMap
    {
        #region Constructors (1) 

        public PageMap(WizardResult result, int pageID)
        {
            Id = pageID;
            Result = result;
        }

        #endregion Constructors 

        #region Properties (2) 

        public int Id { get; set; }

        public WizardResult Result { get; set; }

        #endregion Properties 
    }

    /// <summary>
    /// The debugger shows the page ID and how many results lead onward; a count of zero means
    /// WizardManager treats the page as final whatever its result.
    /// </summary>
    [DebuggerDisplay("ID = {Page.ID}; Mapping.Count = {Mapping.Count}")]
    public class PageMapping<T>
    {
        #region Properties (2) 

        internal IDictionary<WizardResult, int> Mapping { get; set; }

        public IWizardPage<T> Page { get; set; }

        #endregion Properties 

        #region Constructors (2) 

        /// <summary>
        /// The given dictionary is stored as it is, not copied, so later AddMapping calls also
        /// write into the caller's dictionary.
        /// </summary>
        public PageMapping(IWizardPage<T> page, IDictionary<WizardResult, int> mapping)
        {
            Page = page;
            Mapping = mapping;
        }

        public PageMapping(IWizardPage<T> page)
            : this(page, new Dictionary<WizardResult, int>())
        {
        }

        #endregion Constructors 

        #region Methods (1) 

        /// <summary>
        /// The first target registered for a result wins and any later call with the same result is
        /// ignored, so one result never leads to two pages.
        /// </summary>
        public void AddMapping(WizardResult result, int pageID)
        {
            if (!Mapping.ContainsKey(result))
            {
                Mapping.Add(result, pageID);
            }
        }

        #endregion Methods 
    }

    public class PageMapping2<T> where T : IPageViewModel
    {
        #region Constructors (2) 

        /// <summary>
        /// Stores the given dictionary itself, just as PageMapping does.
        /// </summary>
        public PageMapping2(IWizardPage2<T> page, IDictionary<WizardResult, int> mapping)
        {
            Page = page;
            _mapping = mapping;
        }

        public PageMapping2(IWizardPage2<T> page)
            : this(page, new Dictionary<WizardResult, int>())
        {
        }

        #endregion Constructors 

        #region Properties (3) 

        private IDictionary<WizardResult, int> _mapping;

        /// <summary>
        /// Gets or sets the mapping.
        /// </summary>
        /// <value>
        /// The mapping.
        /// </value>
        internal IDictionary<WizardResult, int> Mapping
        {
            get { return _mapping; }
            set { _mapping = value; }
        }

        /// <summary>
        /// Gets or sets the page.
        /// </summary>
        /// <value>
        /// The page.
        /// </value>
        public IWizardPage2<T> Page { get; set; }

        #endregion Properties 

        #region Methods (1) 

        /// <summary>
        /// Adds the mapping.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <param name="pageID">The page ID.</param>
        public void AddMapping(WizardResult result, int pageID)
        {
            if (!_mapping.ContainsKey(result))
            {
                _mapping.Add(result, pageID);
            }
        }

        #endregion Methods 
    }
}
