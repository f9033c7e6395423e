using System;

namespace Qualeria.Calculation.Common.Interfaces
{
    public interface IBuildingType
    {
        Guid ID { get; set; }

        string Name { get; set; }
    }
}
