using System;

namespace Qualeria.Calculation.Common.Dtos;

public class CalculationMarkupDetailsDto
{
    /// <summary>
    /// ID för ber?kningen (eller session-ID vid tempor?ra ber?kningar)
    /// </summary>
    public Guid Id { get; set; }

    /// <summary>
    /// Transaction-ID f?r enklare hantering vid redigerings-operationer
    /// </summary>
    public Guid? TransactionId { get; set; }

    /// <summary>
    /// Ber?knings-ID
    /// </summary>
    public Guid CalculationID { get; set; }

    /// <summary>
    /// Om det avancerade l?get ?r aktivt
    /// </summary>
    public bool ProfitsAdvancedModeIsEnabled { get; set; }

    /// <summary>
    /// Bygg-del-nivaen
    /// </summary>
    public int? ProfitsAdvancedModeBuildingPart { get; set; }

    /// <summary>
    /// Markups grupperade efter Kapitel, Bygg-del och Vånings-nivå
    /// </summary>
    public GroupedMarkupData ProfitsAdvancedMarkup { get; set; }

}
