/*
 * Backs a window that loads one calculation through the repository and fills a single shared grid,
 * MainDataGrid, from several queries. These are order items found by OrderItemsSearcher under a
 * name, kind, tag, level or article-number filter; posts or elements sorted by number; the
 * calculation list; or the production's items, invoices, changes and hour registrations. The
 * constructor loads the selected calculation with its nested assemblies, posts and elements, fills
 * the kind and tag choices, and wires each command to one private method. Each query method
 * replaces MainDataGrid, and ShowAsText and SaveToFile serialize whatever it holds at that moment,
 * so a query must run first for either to give useful output. The production is fetched on first
 * need and cached in CurrentProduction, and only the items query reloads it.
 */
using Qualeria.Calculation.Api;
using Qualeria.Calculation.Common;
using Qualeria.Calculation.Common.Dtos;
using Qualeria.Calculation.Common.Interfaces;
using Qualeria.Production.Common.Dtos;
using Qualeria.Utilities;
using Microsoft.Win32;
using Newtonsoft.Json;
using Zaltaren.Infrastructure.Commanding;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Input;

namespace Qualeria.Calculation.TestApplication
{
    public class MainWindowViewModel : NotifyObject
    {
    
        #region public fields

        /// <summary>
        /// Source for the calculation loaded in the constructor, the calculation list and the
        /// production looked up by the calculation's Id.
        /// </summary>
        public Repository Repository;


        #endregion public fields

        #region private fields

        private Qualeria.Production.Common.Dtos.Production _currentProducton;
        private IEnumerable _mainDataGrid;
        public IEnumerable _allAvalableKinds;
        private IEnumerable<Tag> _allAvalableTags;
        private String _textOutput;
        private String _filteredName;
        private ResourceKind _filteredKind;
        private Tag _filteredTag;
        private String _filteredLevel1;
        private String _filteredLevel2;
        private String _filteredLevel3;
        private String _filteredProdNumber;

        /// <summary>
        /// Starts true so GetItems shows posts until the user picks otherwise; the two flags are
        /// stored separately, and nothing here clears one when the other is set.
        /// </summary>
        private bool _postFiltered = true;
        private bool _elementFiltered;

        // The grids hold objects that point back at their owners (a progress item at its period, an invoice line at
        // its invoice, an item at its in-edges), so each object is written once and referred to after that.
        private static readonly JsonSerializerSettings _jsonSettings = new JsonSerializerSettings { PreserveReferencesHandling = PreserveReferencesHandling.Objects };

        #endregion private fields
        /// <summary>
        /// Kept as passed in; only its Id is read, to load SelectedCalculation.
        /// </summary>
        public CalculationListItemDto SelectedCalculationDto { get; }
        public Qualeria.Calculation.Common.Dtos.Calculation SelectedCalculation { get;  set; }

        public Qualeria.Production.Common.Dtos.Production CurrentProduction
        {
            get => _currentProducton;
            set
            { _currentProducton = value;
              RaisePropertyChanged(() => CurrentProduction);
            }
        }
        public IEnumerable MainDataGrid
        {
            get => _mainDataGrid;
            set
            {
                _mainDataGrid = value;
                RaisePropertyChanged(() => MainDataGrid);
            }
        }
        public IEnumerable AllAvalableKinds
        {
            get => _allAvalableKinds;
            set
            {
                _allAvalableKinds = value;
                RaisePropertyChanged(() => AllAvalableKinds);
            }
        }
        public IEnumerable<Tag> AllAvalableTags
        {
            get => _allAvalableTags;
            set
            {
                _allAvalableTags = value;
                RaisePropertyChanged(() => AllAvalableTags);
            }
        }
        public String TextOutput
        {
            get => _textOutput;
            set
            {
                _textOutput = value;
                RaisePropertyChanged(() => TextOutput);
            }
        }
        public String FilteredName
        {
            get => _filteredName;
            set
            {
                _filteredName = value;
                RaisePropertyChanged(() => FilteredName);
            }
        }
        public ResourceKind FilteredKind
        {
            get => _filteredKind;
            set
            {
                _filteredKind = value;
                RaisePropertyChanged(() => FilteredKind);
            }
        }
        public Tag FilteredTag
        {
            get => _filteredTag;
            set
            {
                _filteredTag = value;
                RaisePropertyChanged(() => FilteredTag);
            }
        }
        public String FilteredLevel1
        {
            get => _filteredLevel1;
            set
            {
                _filteredLevel1 = value;
                RaisePropertyChanged(() => FilteredLevel1);
            }
        }
        public String FilteredLevel2
        {
            get => _filteredLevel2;
            set
            {
                _filteredLevel2= value;
                RaisePropertyChanged(() => FilteredLevel2);
            }
        }
        public String FilteredLevel3
        {
            get => _filteredLevel3;
            set
            {
               _filteredLevel3 = value;
                RaisePropertyChanged(() => FilteredLevel3);
            }
        }
        public String FilteredProdNumber
        {
            get => _filteredProdNumber;
            set
            {
                _filteredProdNumber = value;
                RaisePropertyChanged(() => FilteredProdNumber);
            }
        }
        /// <summary>
        /// Also raises ElementFiltered's notification so views bound to both flags re-read them
        /// together; the other flag's stored value is left as it was.
        /// </summary>
        public bool PostFiltered
        {
            get => _postFiltered;
            set
            {
                _postFiltered = value;
                RaisePropertyChanged(() => PostFiltered);
                RaisePropertyChanged(() => ElementFiltered);
            }
        }
        /// <summary>
        /// Mirrors PostFiltered: raises both notifications but changes only its own field.
        /// </summary>
        public bool ElementFiltered
        {
            get => _elementFiltered;
            set
            {
                _elementFiltered = value;
                RaisePropertyChanged(() => ElementFiltered);
                RaisePropertyChanged(() => PostFiltered);
            }
        }
        #region public properties
        public ICommand GetAllOrderItemsCommand { get; set; }
        public ICommand GetAllOrderItemsByNameCommand { get; set; }
        public ICommand GetAllOrderItemsByKindCommand { get; set; }
        public ICommand GetAllOrderItemsByTagCommand { get; set; }
        public ICommand GetAllOrderItemsByLevelCommand { get; set; }
        public ICommand GetAllOrderItemsByProdNumberCommand { get; set; }
        public ICommand ListCalculationsCommand { get; set; }
        public ICommand GetItemsCommand { get; set; }
        public ICommand ShowAsTextCommand { get; set; }
        public ICommand SaveToFileCommand { get; set; }
        public ICommand GetProdItemsCommand { get; set; }
        public ICommand GetProdInvoicesCommand { get; set; }
        public ICommand GetProdChangesCommand { get; set; }
        public ICommand GetProdTimesCommand { get; set; }

        #endregion public properties

        #region constructor

        /// <summary>
        /// Loads the calculation immediately, so the dto must be non-null; the tag choices are
        /// computed once here from that calculation and later queries do not refresh them.
        /// </summary>
        public MainWindowViewModel(Repository repository, CalculationListItemDto selectedCalculationDto)
        {
            Repository = repository;
            SelectedCalculationDto = selectedCalculationDto;
            SelectedCalculation = Repository.LoadCalculation(SelectedCalculationDto.Id,
                includeNestedAssemblies: true, includePosts: true, nestedPosts: true, nestedElements: true);

            // Enum.GetValues returns a non-generic Array, which is why the kinds property is typed
            // as IEnumerable.
            AllAvalableKinds = Enum.GetValues(typeof(ResourceKind));
            AllAvalableTags = new TagsSearcher(SelectedCalculation).GetAllUsedTags();

            GetAllOrderItemsCommand = new RelayCommand(GetAllOrderItems);
            GetAllOrderItemsByNameCommand = new RelayCommand(GetAllOrderItemsByName);
            GetAllOrderItemsByKindCommand = new RelayCommand(GetAllOrderItemsByKind);
            GetAllOrderItemsByTagCommand = new RelayCommand(GetAllOrderItemsByTag);
            GetAllOrderItemsByLevelCommand = new RelayCommand(GetAllOrderItemsByLevel);
            GetAllOrderItemsByProdNumberCommand = new RelayCommand(GetAllOrderItemsByProdNumber);
            ListCalculationsCommand = new RelayCommand(ListCalculations);
            GetItemsCommand = new RelayCommand(GetItems);
            ShowAsTextCommand = new RelayCommand(ShowAsText);
            SaveToFileCommand = new RelayCommand(SaveToFile);
            GetProdItemsCommand = new RelayCommand(GetProdItems);
            GetProdInvoicesCommand = new RelayCommand(GetProdInvoices);
            GetProdChangesCommand = new RelayCommand(GetProdChanges);
            GetProdTimesCommand= new RelayCommand(GetProdTimes);
        }

        private void GetProdTimes()
        {
            // Reuses a production already loaded by any production command and fetches one only
            // when none is cached yet.
            if (CurrentProduction is null) GetCurrentProduction();
            MainDataGrid = CurrentProduction.HourRegistrations.ToList();
        }

        private void GetProdChanges()
        {
            if (CurrentProduction is null) GetCurrentProduction();
            MainDataGrid = CurrentProduction.Changes.ToList();
        }

        private void GetProdInvoices()
        {

            if (CurrentProduction is null) GetCurrentProduction();
            MainDataGrid = CurrentProduction.Invoices.ToList();
        }

        private void GetProdItems()
        {
            // Unlike the other production commands, this always reloads, so it is the way to pick
            // up a changed production; the invoices, changes and times views then use this
            // refreshed copy.
            GetCurrentProduction();
            MainDataGrid = CurrentProduction.Items.Values.ToList();
        }

        private void GetCurrentProduction()
        {
            // The production is looked up by the calculation's Id, not by a separate production
            // key.
            CurrentProduction = Repository.GetProduction(SelectedCalculation.Id);
        }

        private void SaveToFile()
        {
            var dlg = new SaveFileDialog() { FileName = "TestOutput.txt" };

            // ShowDialog returns a nullable bool; a null result is handled like Cancel, and
            // nothing is written.
            var saveFile = dlg.ShowDialog();

            if (saveFile ?? false)
            {
                // Writes the grid's current content as UTF-8, replacing any existing file at the
                // chosen path.
                File.WriteAllText(dlg.FileName, JsonConvert.SerializeObject(MainDataGrid, _jsonSettings), Encoding.UTF8);
            }
        }

        private void ShowAsText()
        {
            // Uses the same serializer settings as SaveToFile, so the text shown matches what
            // would be saved.
            TextOutput = JsonConvert.SerializeObject(MainDataGrid, _jsonSettings);
        }

        private void GetItems()
        {
            // The flags are checked independently: if both are true the element list replaces the
            // post list, and if both are false the grid keeps its previous content. OrderBy is
            // deferred, so the sort with PostNumberComparer runs again each time the grid or a
            // serializer enumerates the result.
            if (PostFiltered) MainDataGrid = SelectedCalculation.AllItemsWithNumber.OfType<IPost>().OrderBy(i => i.Number, new PostNumberComparer());
            if (ElementFiltered) MainDataGrid = SelectedCalculation.AllItemsWithNumber.OfType<IElement>().OrderBy(i => i.Number, new PostNumberComparer());
        }

        private void ListCalculations()
        {
            // Shows the repository's calculation list instead of data taken from
            // SelectedCalculation.
            MainDataGrid = Repository.ListCalculations();
        }
        #endregion constructor

        #region private methods
        private void GetAllOrderItemsByProdNumber()
        {
            // A null number leaves the grid unchanged; an empty string is still passed to the
            // searcher, unlike the level filter, which treats whitespace as unset.
            if (FilteredProdNumber is null) return;

            // A new searcher is built over SelectedCalculation on every call, so no search state
            // carries over between commands.
            var ovs = new OrderItemsSearcher(SelectedCalculation);

            var res1 = ovs.GetOrderItemsByArticleNumber(FilteredProdNumber);


            var itemlist = new List<IOrderItem>();
            // The searcher returns a sequence of sequences; flattening keeps each inner sequence's
            // order and appends them one after another, e.g. groups [a, b] and [c] become a, b, c.
            foreach (var item in res1)
            {
                foreach (var foo in item)
                {
                    itemlist.Add(foo);
                }
            }

            MainDataGrid = itemlist;
        }

        private void GetAllOrderItemsByLevel()
        {
            var ovs = new OrderItemsSearcher(SelectedCalculation);

            List<String> level1 = null;
            List<String> level2 = null;
            List<String> level3 = null;

            // Blank or whitespace-only levels are passed as null rather than as a one-element
            // list, so only filled-in levels are sent as values; e.g. Level1 "A" with Level2 " "
            // gives ["A"], null, null.
            if (!String.IsNullOrWhiteSpace(FilteredLevel1))
            {
                level1 = new List<string> { FilteredLevel1 };
            }
            if (!String.IsNullOrWhiteSpace(FilteredLevel2))
            {
                level2 = new List<string> { FilteredLevel2 };
            }
            if (!String.IsNullOrWhiteSpace(FilteredLevel3))
            {
                level3 = new List<string> { FilteredLevel3 };
            }
            // Result is flattened into one list in the same way as the article-number query.
            var res1 = ovs.GetOrderItemsByLevel(level1, level2, level3);


            var itemlist = new List<IOrderItem>();
            foreach (var item in res1)
            {
                foreach (var foo in item)
                {
                    itemlist.Add(foo);
                }
            }

            MainDataGrid = itemlist;
        }

        private void GetAllOrderItemsByTag()
        {
            var ovs = new OrderItemsSearcher(SelectedCalculation);

            // Filters by the one selected tag with Include; FilteredTag is sent as it is, even if
            // no tag has been chosen yet.
            var res1 = ovs.GetOrderItemsByTag(new List<Tag> { FilteredTag }, Common.Utils.Tags.FilterAction.Include);


            var itemlist = new List<IOrderItem>();
            foreach (var item in res1)
            {
                foreach (var foo in item)
                {
                    itemlist.Add(foo);
                }
            }

            MainDataGrid = itemlist;
        }

        private void GetAllOrderItemsByKind()
        {
            var ovs = new OrderItemsSearcher(SelectedCalculation);

            // If no kind was chosen, FilteredKind holds the enum's default value, and that value
            // is what gets searched for.
            var res1 = ovs.GetOrderItemsByKind(new List<ResourceKind> { FilteredKind});


            var itemlist = new List<IOrderItem>();
            foreach (var item in res1)
            {
                foreach (var foo in item)
                {
                    itemlist.Add(foo);
                }
            }

            MainDataGrid = itemlist;
        }

        private void GetAllOrderItemsByName()
        {
            // A null name returns early and leaves the previous grid in place; an empty name still
            // reaches the searcher.
            if (FilteredName is null) return;

            var ovs = new OrderItemsSearcher(SelectedCalculation);

            var res1 = ovs.GetOrderItemsByName(FilteredName);


            var itemlist = new List<IOrderItem>();
            foreach (var item in res1)
            {
                foreach (var foo in item)
                {
                    itemlist.Add(foo);
                }
            }

            MainDataGrid = itemlist;
        }

        private void GetAllOrderItems()
        {
            var ovs = new OrderItemsSearcher(SelectedCalculation);

            // No filter is applied: every order item the searcher returns for the calculation is
            // shown, flattened the same way as the filtered queries.
            var res1 = ovs.GetAllOrderItems();


            var itemlist = new List<IOrderItem>();
            foreach(var item in res1)
            {
                foreach(var foo in item)
                {
                    itemlist.Add(foo);
                }
            }

            MainDataGrid = itemlist;
        }
        #endregion private methods
    }
}
