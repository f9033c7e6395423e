using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Qualeria.Calculation.Common.LookupValue
{
	/// <summary>
	/// Base class for lookup value types
	/// </summary>
	public class LookupValueTypeBase
	{

		/// <summary>
		/// Gets the document tag.
		/// </summary>
		/// <value>The document tag.</value>
		public static Guid DocumentTag
		{
			get
			{
				return new Guid("{0251A7CF-2579-4d6c-839C-9E9240894908}");
			}
		}
		/// <summary>
		/// Gets the task category.
		/// </summary>
		/// <value>The task category.</value>
		public static Guid TaskCategory
		{
			get
			{
				return new Guid("{33d9bd59-7dfb-41c6-9e41-05760fdc3f44}");
			}
		}

		/// <summary>
		/// Gets the chapters.
		/// </summary>
		/// <value>The chapters.</value>
		public static Guid Chapter
		{
			get
			{
				return new Guid("{6DCA10AC-28F8-43FF-AE38-DD7A86500E92}");
			}
		}

		/// <summary>
		/// Gets the id for the project status lookup.
		/// </summary>
		/// <value>The id for the project status lookup.</value>
		public static Guid ProjectStatus
		{
			get
			{
				return new Guid("f4935f57-ffb6-4554-8b10-bcc7f831be89");
			}
		}

		/// <summary>
		/// Gets the id for the project type lookup.
		/// </summary>
		/// <value>The id for the project type lookup.</value>
		public static Guid ProjectType
		{
			get
			{
				return new Guid("25E3056C-13C3-47D9-BA7D-EA14FBD0D408");
			}
		}

		public static Guid Milestone
		{
			get
			{
				return new Guid("6AA05978-0DB5-4653-BB96-58D7958BE5A5");
			}
		}

		public static Guid CustomAccount1
		{
			get
			{
				return new Guid("71D9382F-0A40-418C-846E-5FE9FD09C383");
			}
		}

		public static Guid CustomAccount2
		{
			get
			{
				return new Guid("5512E471-101A-4E66-8A79-315D031E0C52");
			}
		}

		public static Guid CustomAccount3
		{
			get
			{
				return new Guid("D79A7D2D-0703-4B0F-8157-65CADA7D3A10");
			}
		}

		/// <summary>
		/// Gets the id for the building type lookup.
		/// </summary>
		/// <value>The id for the building type lookup.</value>
		public static Guid BuildingType
		{
			get
			{
				return new Guid("4F2E54C0-3E25-432D-A22A-629D807F45D9");
			}
		}

		/// <summary>
		/// Gets the name of the lookup value name from GUID.
		/// </summary>
		/// <param name="guid">The GUID.</param>
		/// <param name="lookupValueInstanceType">Type of the lookup value instance.</param>
		/// <returns>System.String.</returns>
		public static string GetLookupValueNameFromGuid(Guid guid, Type lookupValueInstanceType)
		{
			var lookupValueType = GetAllLookupValueNames(lookupValueInstanceType).FirstOrDefault(p => p.ID == guid);
			return lookupValueType.Name;
		}

		/// <summary>
		/// Gets all lookup value names.
		/// </summary>
		/// <param name="lookupValueInstanceType">Type of the lookup value instance.</param>
		/// <returns>List&lt;LookupValueType&gt;.</returns>
		public static List<LookupValueType> GetAllLookupValueNames(Type lookupValueInstanceType)
		{
			List<LookupValueType> result = new List<LookupValueType>();
			PropertyInfo[] propertyInfos = lookupValueInstanceType.GetProperties(BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
			foreach (var propertyInfo in propertyInfos)
			{
				object value = propertyInfo.GetValue(null, null);
				if (value != null)
				{
					Guid id = (Guid)value;
					string name = propertyInfo.Name;
					result.Add(new LookupValueType(name, id));
				}
			}
			return result;
		}
	}

	
}
