using System;

namespace Qualeria.Calculation.Common.LookupValue
{
	public struct LookupValueType
	{
    /// <summary>
    /// The name of the lookup value, i.e. "Chapter"
    /// </summary>
		public readonly string Name;
    /// <summary>
    /// The unique Guid for the lookup value
    /// </summary>
		public readonly Guid ID;

		public LookupValueType(string name, Guid id)
		{
			this.Name = name;
			this.ID = id;
		}
	}
}
