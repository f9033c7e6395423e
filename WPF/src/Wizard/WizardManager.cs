/*
 * Runs a wizard over registered page mappings: it tracks the active page, keeps a history for
 * going back, and exposes Next, Previous, Finish and Cancel as commands. Next follows the route
 * that the active page's mapping holds for its current Result. A page with no route for its result
 * is final, so only Finish applies there, except on guide pages, which allow both Next and Finish.
 * Optional delegates let the host veto or react to each command using the shared view model, which
 * the manager pushes into every page. Pages must be mapped and an active page set, for example by
 * AddLinearPages, before Next can run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Qualeria.Utilities;
using System.Linq;
using Zaltaren.Infrastructure.Commanding;
using System.Windows.Input;
#pragma warning disable 1591

namespace WPF.Wizard
{
    public class WizardManager<T> : NotifyObject, IViewModelProperty<T>, IWizardManagerAvailablePages
    {
        #region Delegates and Events (1) 

        public event EventHandler ActivePageChanged;

        #endregion Delegates and Events 

        #region Fields (1) 

        /// <summary>
        /// Registration order is kept, and FindPage returns the first page with a matching ID.
        /// </summary>
        private readonly ObservableCollection<PageMapping<T>> _pageMappings;

        private IWizardPage<T> _activePage;
        private T _viewModel;

        #endregion Fields 

        #region Constructors (1) 

        public WizardManager()
        {
            _pageMappings = new ObservableCollection<PageMapping<T>>();
            // AvailablePages is a live projection of this collection, so listeners are told it
            // changed whenever a mapping is added.
            _pageMappings.CollectionChanged += (obj, args) => RaisePropertyChanged(() => AvailablePages);

            History = new ObservableCollection<IWizardPage<T>>();
            // Each command is enabled by its CanExecute method below, which also consults the
            // optional host delegate.
            PreviousCommand = new RelayCommand(ExecutePreviousPage, CanExecutePreviousPage);
            NextCommand = new RelayCommand(ExecuteNextPage, CanExecuteNextPage);
            FinishCommand = new RelayCommand(ExecuteFinish, CanExecuteFinish);
            CancelCommand = new RelayCommand(ExecuteCancel, CanExecuteCancel);
        }

        #endregion Constructors 

        #region Properties (14) 

        public ICommand NextCommand { get; set; }
        public ICommand PreviousCommand { get; set; }
        public ICommand CancelCommand { get; set; }
        public ICommand FinishCommand { get; set; }

        public CanExecute<T> NextCommand_CanExecute
        {
            get;
            set;
        }
        /// <summary>
        /// Called before moving forward; returning false keeps the current page.
        /// </summary>
        public CanExecute<T> NextCommand_Executed
        {
            get;
            set;
        }
        public CanExecute<T> PreviousCommand_CanExecute
        {
            get;
            set;
        }
        public Execute<T> PreviousCommand_Executed
        {
            get;
            set;
        }
        public CanExecute<T> FinishCommand_CanExecute
        {
            get;
            set;
        }
        public Execute<T> FinishCommand_Executed
        {
            get;
            set;
        }
        public CanExecute<T> CanExecuteCancelCommand
        {
            get;
            set;
        }
        public Execute<T> CancelCommand_Executed
        {
            get;
            set;
        }

        public T ViewModel
        {
            get { return _viewModel; }
            // Assigning a value pushes it into every page already registered, and AddPageMapping
            // does the same for pages added later, so it does not matter whether pages or the view
            // model come first.
            set
            {
                _viewModel = value;
                foreach (var page in AvailablePages)
                {
                    page.ViewModel = value;
                }
                RaisePropertyChanged(() => ViewModel);
            }
        }

        public IEnumerable<IWizardPage<T>> AvailablePages
        {
            // Evaluated lazily on each read, so it always reflects the current mappings.
            get { return _pageMappings.Select(a => a.Page); }
        }
        
        public IEnumerable GetAvailablePages()
        {
            return AvailablePages;
        }

        /// <summary>
        /// Pages visited on the current path, oldest first; the last entry is the active page.
        /// </summary>
        public ObservableCollection<IWizardPage<T>> History { get; private set; }

        public IWizardPage<T> ActivePage
        {
            get
            {
                return _activePage;
            }
            // Revisiting a page in the history trims everything after it: with history 1,2,3,4 and
            // value page 2, entries 4 and 3 are removed, leaving 1,2. A page not yet in the
            // history is appended. The value must not be null, because IsActive is set on it.
            set
            {
                if (History.Contains(value))
                {
                    for (int i = History.Count - 1; i > History.IndexOf(value); i--)
                        History.RemoveAt(i);
                }
                else
                {
                    History.Add(value);
                }

                if (_activePage != null && _activePage != value)
                    _activePage.IsActive = false;
                _activePage = value;
                _activePage.IsActive = true;

                OnActivePageChanged();
            }
        }

        #endregion Properties 

        #region Methods (17) 

        private void OnActivePageChanged()
        {
            // The property change is raised before the event, so bindings update before
            // ActivePageChanged handlers run.
            RaisePropertyChanged(() => ActivePage);
            if (ActivePageChanged != null)
            {
                ActivePageChanged(this, new EventArgs());
            }
        }

        private Boolean CanExecuteNextPage()
        {
            // Next needs a valid page that still has a route for its result, or a guide page;
            // after that, the host delegate, if any, has the last word.
            if (ActivePage != null && ActivePage.IsValid && (!IsFinalPage(ActivePage) || IsWizardGuidePage(ActivePage)))
            {
                return NextCommand_CanExecute != null ? NextCommand_CanExecute(ViewModel) : true;
            }
            return false;
        }

        private void ExecuteNextPage()
        {
            // A host delegate that returns false cancels the move and leaves ActivePage and
            // History unchanged.
            if (NextCommand_Executed != null && !NextCommand_Executed(ViewModel))
            {
                return;
            }

            IWizardPage<T> nextPage = GetNextPage(ActivePage);
            ActivePage = nextPage;
        }

        public IWizardPage<T> GetNextPage(IWizardPage<T> page)
        {
            // Looks up the given page's mapping but keys it by the active page's Result. For
            // example, with page 1 mapped from One to 2 and a Result of One, this gives ID 2. A
            // page with no mapping, or a result with no route, throws, and two mappings with the
            // same page ID make SingleOrDefault throw.
            int nextPageID = _pageMappings.SingleOrDefault(wp => wp.Page.ID == page.ID).Mapping[ActivePage.Result];
            // FindPage returns null for an ID that no registered page has.
            IWizardPage<T> nextPage = FindPage(nextPageID);
            return nextPage;
        }

        private Boolean CanExecutePreviousPage()
        {
            // Going back needs at least two visited pages; the delegate can only restrict this
            // further.
            return History.Count > 1 && ((PreviousCommand_CanExecute != null && PreviousCommand_CanExecute(ViewModel)) || PreviousCommand_CanExecute == null);
        }

        private void ExecutePreviousPage()
        {
            // Drops the current page: history 1,2,3 becomes 1,2, and re-assigning page 2 below
            // trims nothing more.
            if (History.Count > 1)
                History.Remove(History.Last());

            // The host callback runs after the history is trimmed but before the active page
            // changes.
            if (PreviousCommand_Executed != null)
                PreviousCommand_Executed(ViewModel);

            ActivePage = History.Last();
        }

        private Boolean CanExecuteCancel()
        {
            // Cancel is always allowed when no delegate is set.
            return (CanExecuteCancelCommand != null && CanExecuteCancelCommand(ViewModel)) || CanExecuteCancelCommand == null;
        }
        
        private void ExecuteCancel()
        {
            // Only notifies the host; the manager itself changes no page and no history on cancel.
            if (CancelCommand_Executed != null)
                CancelCommand_Executed(ViewModel);
        }

        private Boolean CanExecuteFinish()
        {
            if (ActivePage != null)
            {
                // Finish mirrors Next: the page must be final or a guide page, and it must also be
                // valid and approved by the optional delegate.
                return ActivePage.IsValid && (IsFinalPage(ActivePage) || IsWizardGuidePage(ActivePage)) &&
                    ((FinishCommand_CanExecute != null && FinishCommand_CanExecute(ViewModel)) || FinishCommand_CanExecute == null);
            }

            return false;
        }

        private void ExecuteFinish()
        {
            // As with cancel, what finishing does is left entirely to the host delegate.
            if (FinishCommand_Executed != null)
                FinishCommand_Executed(ViewModel);
        }

        public void AddPageMapping(PageMapping<T> pageMapping)
        {
            // The page receives the current view model before it becomes visible through
            // AvailablePages.
            pageMapping.Page.ViewModel = ViewModel;
            _pageMappings.Add(pageMapping);
        }

        /// <summary>
        /// Adds the page mapping with mappings.
        /// 
        ///  NOTE
        /// 
        /// use this when the action invoked on a page can lead to multiple pages.
        /// 
        /// </summary>
        /// <param name="page">The page.</param>
        /// <param name="mapping">The mapping.</param>
        public void AddPageMappingWithMappings(IWizardPage<T> page, params PageMap[] mapping)
        {
            var pageMapping = new PageMapping<T>(page);
            // With no maps, or a null array, the page is registered with an empty table, which
            // makes it final.
            if (mapping != null && mapping.Length > 0)
            {
                foreach (var map in mapping)
                {
                    // When a result appears twice, the first target is kept, as
                    // PageMapping.AddMapping ignores later ones.
                    pageMapping.AddMapping(map.Result, map.Id);
                }
            }

            AddPageMapping(pageMapping);
        }

        public IWizardPage<T> FindPage(int pageID)
        {
            foreach (var pageMapping in _pageMappings)
            {
                if (pageMapping.Page.ID == pageID)
                    return pageMapping.Page;
            }
            return null;
        }

        private Boolean IsFinalPage(IWizardPage<T> wizardPage)
        {
            PageMapping<T> mapping = _pageMappings.SingleOrDefault(wp => wp.Page.ID == wizardPage.ID);
            // A page is final when it is not registered or has no route for its current Result, so
            // changing Result at run time can make a page final or not final.
            return mapping == null || !mapping.Mapping.Any(a => a.Key == wizardPage.Result);
        }

        private Boolean IsWizardGuidePage(IWizardPage<T> activePage)
        {
            // A guide page is one whose Result is GuideNextPlusFinish; it enables both Next and
            // Finish.
            return activePage.Result == WizardResult.GuideNextPlusFinish;
        }

        /// <summary>
        /// Adds a collection of IWizardPage&lt;T&gt; that will be connected in a linear fashion
        /// unconditionally assigns the IDs in the order of the the collection
        /// adds a wizard page mapping for each of them in the order they appear
        /// and their connections
        /// </summary>
        public void AddLinearPages(List<IWizardPage<T>> pagesInOrder)
        {
            // Example with three pages: the IDs become 1, 2 and 3. Page 1 maps One to 2, page 2
            // maps One to 3, and page 3 gets None and an empty table, so it is final. Page 1
            // becomes active and starts the history. An empty list registers nothing and sets no
            // active page.
            for (int i = 0; i < pagesInOrder.Count; i++)
            {
                pagesInOrder[i].ID = i + 1;
                // Compared by reference against the last item, so only the last page takes the
                // final branch.
                if (pagesInOrder[i] != pagesInOrder.Last())
                {
                    pagesInOrder[i].Result = WizardResult.One;
                    AddPageMappingWithMappings(pagesInOrder[i], new PageMap(WizardResult.One, pagesInOrder[i].ID + 1));
                }
                else
                {
                    pagesInOrder[i].Result = WizardResult.None;
                    AddPageMapping(new PageMapping<T>(pagesInOrder[i]));
                }

                // Page 1 is activated right after its own mapping is added, so the history starts
                // with it.
                if (pagesInOrder[i].ID == 1)
                {
                    ActivePage = pagesInOrder[i];
                }

            }
        }

        #endregion Methods 
    }
}
