using Qualeria.Calculation.Common.Format;
using Qualeria.Calculation.Common.Interfaces;
using Qualeria.Calculation.Common.Utils;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;

namespace Qualeria.Calculation.Common.Dtos
{
    public abstract class ItemWithNumber : Item, ICalculationItemWithNumber
    {
        #region Private members

        private string _number;
        private string _code;
        private CodeType? _codeType;
        private CodeUserSelection _userSelection;
        private Guid? _buildingTypeID;
        private string _buildingPartNumber;
        private string _tradeNr;
        private bool _isFinished;
        private NumberDetails _details;
        private ItemSubType _itemSubType;

        private string _userDescription;
        private string _externalComment;
        private string _internalComment;

        private string _ns3459ID;
        private string _codeRevision;
        private string _codeName;
        private string _ns3459Number;

        private string _ns8360ID;
        private Guid? _candidateId;
        private Guid? _candidateContactId;
        #endregion Private members

        #region Public members
        /// <summary>
        ///     A shorter version of DisplayName that returns Number and Name, but not the path
        /// </summary>
        [JsonIgnore]
        public override string DisplayName => $"{Number} {Name}";
        [JsonIgnore]
        public string QuantityDisplayText => $"{InEdges.First().QuantitySum:N2}\t{Number}\t{Name}";

        /// <summary>
        ///     Gets or sets the number.
        /// </summary>
        /// <value>
        ///     The number.
        /// </value>
        public string Number
        {
            get => _number;
            set
            {
                if (value != _number)
                {
                    _number = value;
                    SendPropertyChanged("Number");
                }
            }
        }

        /// <summary>
        ///     Gets or sets the code.
        /// </summary>
        /// <value>
        ///     The code.
        /// </value>
        public string Code
        {
            get => _code;
            set
            {
                if (value != Code)
                {
                    _code = value;
                    SendPropertyChanged("Code");
                }
            }
        }

        /// <summary>
        ///     Gets or sets the type of the code.
        /// </summary>
        /// <value>
        ///     The type of the code.
        /// </value>
        public CodeType? CodeType
        {
            get => _codeType;
            set
            {
                if (value != _codeType)
                {
                    _codeType = value;
                    SendPropertyChanged("CodeType");
                }
            }
        }

        /// <summary>
        ///     Gets or sets the user selection.
        /// </summary>
        /// <value>
        ///     The user selection.
        /// </value>
        public CodeUserSelection CodeUserSelection
        {
            get => _userSelection;
            set
            {
                _userSelection = value;
                SendPropertyChanged("CodeUserSelection");
            }
        }

        /// <summary>
        ///     A string version of the item used in menus
        /// </summary>
        public override string TooltipString => $"{Number} {Name}";

        /// <summary>
        ///     Gets or sets the building type identifier.
        /// </summary>
        /// <value>
        ///     The building type identifier.
        /// </value>
        public Guid? BuildingTypeID
        {
            get => _buildingTypeID;
            set
            {
                if (_buildingTypeID != value)
                {
                    _buildingTypeID = value;
                    SendPropertyChanged("BuildingTypeID");
                }
            }
        }

        /// <summary>
        ///     Gets or sets the building part number.
        /// </summary>
        /// <value>
        ///     The building part number.
        /// </value>
        public string BuildingPartNumber
        {
            get => _buildingPartNumber;
            set
            {
                if (_buildingPartNumber != value)
                {
                    _buildingPartNumber = value;
                    SendPropertyChanged("BuildingPartNumber");
                }
            }
        }

        /// <summary>
        ///     Gets or sets the trade nr.
        /// </summary>
        /// <value>
        ///     The trade nr.
        /// </value>
        public string TradeNr
        {
            get
            {
                if (CalculationSettings != null && CalculationSettings.IsCalculationItemTemplates)
                {
                    return _tradeNr;
                }

                var part = NumberTool.GetPostNumberPart(this, NumberFormatType.Chapter);
                if (part != null)
                {
                    return part.Code;
                }
                return _tradeNr;
            }
            set
            {
                if (_tradeNr != value)
                {
                    _tradeNr = value;
                    SendPropertyChanged("TradeNr");
                }
            }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether this instance is finished.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance is finished; otherwise, <c>false</c>.
        /// </value>
        public bool IsFinished
        {
            get
            {
                if (OutEdges.Any(i => i.Target is ICanFinish))
                {
                    return OutEdges.Where(e => e.Target is ICanFinish).All(p => ((ICanFinish)p.Target).IsFinished);
                }

                return _isFinished;
            }

            set
            {
                if (OutEdges.Any(i => i.Target is ICanFinish))
                {
                    foreach (var item in OutEdges.Where(i => i.Target is ICanFinish))
                    {
                        item.Target.PropertyChanged -= post_PropertyChanged;
                        ((ICanFinish)item.Target).IsFinished = value;
                        item.Target.PropertyChanged += post_PropertyChanged;
                    }

                    _isFinished = IsFinished;
                }
                else
                {
                    _isFinished = value;
                }

                SendPropertyChanged("IsFinished");
            }
        }

        /// <summary>
        ///     Used during de-serialization to set the finished value of this item without validating to
        ///     prevent out of edges having a mix of true and false <see cref="IsFinished"/> values
        /// </summary>
        /// <param name="isFinished"></param>
        public virtual void SetFinishedValue(bool isFinished) => _isFinished = isFinished;

        /// <summary>
        ///     This property is used to store specific details if the <see cref="ICalculationPost"/> or <see cref="ICalculationGroup "/> represents
        ///     a norwegian NS3450 code.
        /// </summary>
        /// <value>
        ///     The details.
        /// </value>
        public NumberDetails NumberDetails
        {
            get => _details;
            set
            {
                _details = value;
                SendPropertyChanged("NumberDetails");
            }
        }

        /// <summary>
        ///     Gets or sets the sub type of item. This property has different values for Group items and for Resource items.
        /// </summary>
        /// <value>
        ///     The type of the sub.
        /// </value>
        public ItemSubType ItemSubType
        {
            get => _itemSubType;
            set
            {
                if (value != _itemSubType)
                {
                    _itemSubType = value;
                    SendPropertyChanged("ItemSubType");
                }
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        ///     Initializes a new instance of the <see cref="ItemWithNumber"/> class.
        /// </summary>
        /// <param name="itemType">Type of the item.</param>
        public ItemWithNumber(char itemType) : base(itemType)
        {
            SetupPropertyChanged();
        }

        #endregion Constructor

        #region Event handling

        /// <summary>
        ///     Handles the PropertyChanged event of the link control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void post_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsFinished")
            {
                RaisePropertyChanged(() => IsFinished);
            }
        }

        private void SetupPropertyChanged()
        {
        }

        #endregion Event handling

        internal void SetupPostPropertyChanged()
        {
            foreach (var edge in OutEdges.Where(e => e.Target != null && e.Target is ICanFinish))
            {
                edge.Target.PropertyChanged -= post_PropertyChanged;
                edge.Target.PropertyChanged += post_PropertyChanged;
            }
        }

        [JsonIgnore]
        public string Level1Number => CalculationSettings == null ? null : NumberTool.GetPostNumberPartValue(this, CalculationSettings.MenuRoot.Level1, false, false);

        [JsonIgnore]
        public string Level2Number => CalculationSettings == null ? null : NumberTool.GetPostNumberPartValue(this, CalculationSettings.MenuRoot.Level2, false, false);

        [JsonIgnore]
        public string Level3Number => CalculationSettings == null ? null : NumberTool.GetPostNumberPartValue(this, CalculationSettings.MenuRoot.Level3, false, false);

        /// <summary>
        ///     Gets or sets the user description.
        /// </summary>
        /// <value>
        ///     The user description.
        /// </value>
        public string UserDescription
        {
            get => _userDescription;
            set
            {
                if (value != _userDescription)
                {
                    _userDescription = value;
                    SendPropertyChanged("UserDescription");
                }
            }
        }

        /// <summary>
        ///     Gets or sets the external comment.
        /// </summary>
        /// <value>
        ///     The external comment.
        /// </value>
        public string ExternalComment
        {
            get => _externalComment;
            set
            {
                if (value != _externalComment)
                {
                    _externalComment = value;
                    SendPropertyChanged("ExternalComment");
                }
            }
        }

        /// <summary>
        ///     Gets or sets the internal comment.
        /// </summary>
        /// <value>
        ///     The internal comment.
        /// </value>
        public string InternalComment
        {
            get => _internalComment;
            set
            {
                _internalComment = value;
                SendPropertyChanged("InternalComment");
            }
        }

        [JsonIgnore]
        public string DisplayDescriptionWithExternalCommentRtf => throw new NotImplementedException("This method is not implemented");

        [JsonIgnore]
        public string DisplayDescriptionWithExternalCommentText => throw new NotImplementedException("This method is not implemented");

        public string NS3459ID
        {
            get => _ns3459ID;
            set
            {
                if (value != _ns3459ID)
                {
                    _ns3459ID = value;
                    SendPropertyChanged("NS3459ID");
                }
            }
        }

        public string CodeRevision
        {
            get => _codeRevision;
            set
            {
                if (value != _codeRevision)
                {
                    _codeRevision = value;
                    SendPropertyChanged("CodeRevision");
                }
            }
        }

        public string CodeName
        {
            get => _codeName;
            set
            {
                if (value != _codeName)
                {
                    _codeName = value;
                    SendPropertyChanged("CodeName");
                    SendPropertyChanged("CombinedDescription");
                }
            }
        }

        public string NS3459Number
        {
            get => _ns3459Number;
            set
            {
                if (value != _ns3459Number)
                {
                    _ns3459Number = value;
                    SendPropertyChanged("NS3459Number");
                }
            }
        }

        public string NS8360ID
        {
            get => _ns8360ID;
            set
            {
                if (value != _ns8360ID)
                {
                    _ns8360ID = value;
                    SendPropertyChanged("NS8360ID");
                }
            }
        }

        public Guid? CandidateID
        {
            get => _candidateId;
            set
            {
                _candidateId = value;
                SendPropertyChanged("CandidateID");
                SendPropertyChanged("PriceSource");
            }
        }

        public Guid? CandidateContactID
        {
            get => _candidateContactId;
            set
            {
                _candidateContactId = value;
                SendPropertyChanged("CandidateContactID");
                SendPropertyChanged("PriceSource");
            }
        }

        #region IDisposable Support

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {               
                if (OutEdges != null)
                {
                    foreach (var edge in OutEdges.Where(e => e.Target != null))
                    {
                        edge.Target.PropertyChanged -= post_PropertyChanged;
                    }
                }
            }

            _userDescription = null;
            _externalComment = null;
            _internalComment = null;
            _details = null;

            base.Dispose(disposing);
        }
        #endregion IDisposable Support
    }

}
