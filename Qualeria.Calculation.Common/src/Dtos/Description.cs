using Qualeria.Calculation.Common.Interfaces;

namespace Qualeria.Calculation.Common.Dtos
{
    /// <summary>
    ///     A text-only item ('D') (twin of FastDescription).
    /// </summary>
    public class Description : ItemWithNumber, IDescription
    {
        public Description() : base('D')
        {
        }
    }
}
