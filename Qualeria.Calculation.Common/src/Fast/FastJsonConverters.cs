/*
 * Supplies Newtonsoft.Json creation converters that map calculation interfaces to concrete Fast
 * types during deserialization. Each converter ignores the requested objectType and always builds
 * the same class. This lets interface-typed properties in incoming JSON be filled. GetAll gathers
 * the set that callers register on their serializer settings.
 */
using Qualeria.Calculation.Common.Fast.DTOs;
using Qualeria.Calculation.Common.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Qualeria.Calculation.Common.Fast;

public class FastJsonConverters
{
    /// <summary>
    /// Returns a fresh array of new converter instances on every call.
    /// </summary>
    public static JsonConverter[] GetAll()
    {
        return
        [
            new ItemToSubTypeConverter(), // Will override below if any more specific SubTypeConverter matches. 
            new FilterTypeConverter(),
            new AssignedTagTypeConverter(),
            new TagTypeConverter(),
            new NobbDocTypeConverter(),
            new SelectedTagTypeConverter(),
            new TagGroupTypeConverter(),
        ];
    }
}

/// <summary>
/// This class is not used in ItemToSubTypeConverter at Create(), however, it might be required for discriminating upon remark and remarkcopy
/// Currently it seems as a preference was made between the two, not using this one.
/// </summary>
public class SettingsTypeConverter : CustomCreationConverter<ICalculationSettings>
{
    /// <summary>
    /// Any JSON value deserialized as ICalculationSettings becomes a FastCalculationSettings,
    /// whatever the declared type.
    /// </summary>
    public override ICalculationSettings Create(Type objectType)
    {
        return new FastCalculationSettings();
    }
}

public class FilterTypeConverter : CustomCreationConverter<ICalculationItemFilter>
{
    public override ICalculationItemFilter Create(Type objectType)
    {
        // The created object is then populated from the JSON properties by the base converter.
        return new CalculationItemFilter();
    }
}

public class AssignedTagTypeConverter : CustomCreationConverter<IAssignedTag>
{
    public override IAssignedTag Create(Type objectType)
    {
        return new FastAssignedTag();
    }
}
public class TagTypeConverter : CustomCreationConverter<ITag>
{
    public override ITag Create(Type objectType)
    {
        return new FastTag();
    }
}
public class SelectedTagTypeConverter : CustomCreationConverter<ISelectedTag>
{
    public override ISelectedTag Create(Type objectType)
    {
        return new FastSelectedTag();
    }
}
public class TagGroupTypeConverter : CustomCreationConverter<ITagGroup>
{
    public override ITagGroup Create(Type objectType)
    {
        return new FastTagGroup();
    }
}
public class NobbDocTypeConverter : CustomCreationConverter<INobbDoc>
{
    public override INobbDoc Create(Type objectType)
    {
        return new FastNobbDoc();
    }
}
