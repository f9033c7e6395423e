namespace Qualeria.Calculation.Common
{
    /// <summary>
    /// The kind of a resource. Stored as an int (TargetKind); Undefined, the default, is "no kind".
    /// </summary>
    public enum ResourceKind
    {
        Undefined = 0,
        Salary = 1,
        Material = 2,
        SubContractor = 3,
        Machine = 4,
        Miscellaneous = 5,
        SupportingMaterial = 6,
        FasteningMaterial = 7,
        Timber = 8,
        Plate = 9,
        Insulation = 10,
        Door = 11,
        Window = 12,
        List = 13,
        Roofing = 14,
        Percentage = 15,
        PercentageMaterial = 16,
        PercentageTime = 17,
        Waste = 18,
        InternalSubContractor = 19
    }

    /// <summary>
    /// The code standard of a post's code. Unknown is the fallback when none is stored.
    /// </summary>
    public enum CodeType
    {
        Unknown = 0,
        NotDefined = 1,
        NS34204 = 2,
        NS3420_2011 = 3,
        NS3459 = 4,
        Process = 5,
        ProcessCodeRail = 6,
        ProcessCodeRoad = 7
    }

    /// <summary>
    /// The parts a number is built of (NumberFormatPart.Type, NumberPart.Type).
    /// </summary>
    public enum NumberFormatType
    {
        Series,
        SubSeries,
        MainGroup,
        SubGroup,
        Floor,
        Element,
        BuildingPart,
        Chapter,
        Place,
        Process,
        Trade,
        Name,
        ZenvoriaMenuItemType
    }

    public enum ItemSubType
    {
        None = 0,
        Header = 1,
        Tariff = 2,
        Change = 3,
        SubcontractorChange = 4
    }

    /// <summary>
    /// Type 0 is an element (building based) calculation, type 1 a post calculation.
    /// </summary>
    public enum CalculationType
    {
        BuildingBased = 0,
        Post = 1,
        Premises = 2
    }

    public enum CalculationSubType
    {
        Default = 0,
        PostCalcWithSimpleNumbers = 1,
        PostCalcWithAdvancedNumbers = 2,
        NS3459Quotation = 4
    }

    public enum LockStatus
    {
        Open = 0,
        Locked = 1,
        Unlocked = 2
    }

    public enum SortMode
    {
        ByOrder = 0,
        ByNumber = 1,
        ByPrice = 2,
        ByDimension = 3,
        ByQuantity = 4,
        ByCode = 5,
        SPEKNUM = ByNumber
    }

    public enum OriginType
    {
        None = 0,
        QualeriaPriceBank = 1
    }

    /// <summary>
    /// Where an item or a calculation comes from.
    /// </summary>
    public enum ObjectSourceType
    {
        NotDefined = 0,
        QualeriaPricebankOld = 1,
        QualeriaPriceBank2 = 2,
        MyPricebank = 3,
        SharedPricebank = 4,
        GenericElement = 5,
        UserCalculation = 6,
        Article = 7,
        Tariff = 8
    }

    public enum ArticleNumberType
    {
        None = 0,
        Nobb = 1
    }

    public enum ProjectDeleteStatus
    {
        Deleted = 0,
        NotFound = 1,
        Error = 2
    }

    public enum OrderStatus
    {
        None = 0
    }

    public enum OrderLineStatus
    {
        None = 0
    }
}
