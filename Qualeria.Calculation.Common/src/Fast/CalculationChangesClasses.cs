/*
 * Holds plain data classes that describe changes made to a calculation, with no logic of their
 * own, so all behaviour lies with the code that creates and reads them. Three of them identify the
 * calculation by its Guid, while CalculationSettingsChanged carries the calculation object itself.
 * The rate and number change classes each pair an item with its previous and new value, typed as
 * double and string respectively.
 */
using System;
using Newtonsoft.Json;
using Qualeria.Calculation.Common.Interfaces;


// ReSharper disable once CheckNamespace
namespace Qualeria.Calculation.Common.Fast
{
    public class IsExpandedBatchChange 
    {
        public Guid CalculationId { get; set; }
        public bool IsExpanded { get; set; }
    }

    public  class CalculationItemRateChanged
    {
        public Guid CalculationId { get; set; }
        public ICalculationItem Item { get; set; }
        public double OldValue { get; set; }
        public double NewValue { get; set; }
    }

    public  class CalculationItemNumberChanged
    {
        public Guid CalculationId { get; set; }
        public ICalculationItem Item { get; set; }
        public string OldValue { get; set; }
        public string NewValue { get; set; }
    }

    /// <summary>
    /// Represents the operation that is executed after the changes of the calculation settings 
    /// collection is finished. 
    /// </summary>
    public  class CalculationSettingsChanged
    {
        public ChangeOrigin Source { get; set; }

        public ChangeDirection Target { get; set; }

        public ICalculation Calculation { get; set; }

        public bool TriggerCalculation { get; set; }

        public bool MenuChanged { get; set; }

        public bool IndexChanged { get; set; }

        public bool TariffChanged { get; set; }

        public bool MarkupChanged { get; set; }

        public bool OtherDataChanged { get; set; }
    }


}
