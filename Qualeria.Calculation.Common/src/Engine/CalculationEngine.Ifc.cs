/*
 * Imports model objects from an IFC mapping into a calculation graph, where items are joined by
 * edges that carry quantities. AddMappedIfcObject first looks for an existing item by its custom
 * identifier at the mapped item level. If it finds one, it either adds to that item's quantity or
 * copies it onto the root. If not, it builds a new item from the price bank or another source,
 * then sets quantities, precut data, space numbering and IFC properties on it. If any step in that
 * building phase throws, a fallback element describing the IFC data is added instead. The helpers
 * below turn units into quantities, map IFC types and codes to building part numbers, and parse
 * space numbers. Every change is announced to the GUI through _dataContext.SendEvent with
 * AutoCalculate off.
 */
using System.ComponentModel;
using Qualeria.Calculation.Common.Extensions;
using Qualeria.Calculation.Common.Fast.DTOs;
using Qualeria.Calculation.Common.Format;
using Qualeria.Calculation.Common.IFC;
using Qualeria.Calculation.Common.Interfaces;
using Qualeria.Calculation.Common.PriceBank;
using Qualeria.Calculation.Common.Utils;
using Qualeria.PriceBank;
using Qualeria.PriceBank.Contracts;
using Qualeria.Resources;
using Qualeria.Utilities;

namespace Qualeria.Calculation.Common.Engine;

public abstract partial class CalculationEngine : ICalculationEngine, INotifyPropertyChanging, INotifyPropertyChanged
{
    #region IFC
    /// <summary>
    /// Returns the edge that holds the imported object. In the merge path this is the existing
    /// item's first incoming edge; otherwise it is the new, copied or fallback edge.
    /// </summary>
    public ICalculationEdge? AddMappedIfcObject(FastCalculation fastCalculation, ISpaceMapping mappedElement, DimensionsHelper dimensions, string spaceNumber, bool addQuantityInsteadOfCopy, bool createNewIfReferenceDiffer, bool copyDocuments, IPriceBankRepository? priceBankRepository = null)
    {
        var calculation = _dataContext!.GetCalculation(fastCalculation.Id);

        var sourceType = (ObjectSourceType)mappedElement.SourceType;
        var area = dimensions.Area;
        var length = dimensions.Length;
        if (mappedElement.IsDoor || mappedElement.IsWindow)
        {
            // For doors and windows we use width as length since they are wider than their opening.
            length = dimensions.Width;
        }
        // Only precut objects get a precut length, so the resource lookup at level 3 also matches
        // on length only for them. For example, a precut object of length 2.4 looks for a resource
        // with precut length 2.4, and any other object passes null.
        var precutLength = mappedElement.IsPrecut ? length : (double?)null;
        var height = dimensions.Height;
        var floor = dimensions.FloorNumber;
        var customIdentifier = mappedElement.ItemReference;
        // The inverse of the merge flag; it is handed to Copy and to price bank element creation
        // as their "only if reference same" switch.
        var addOnlyIfReferenceSame = !addQuantityInsteadOfCopy;
        // When createNewIfReferenceDiffer is false this stays null, so the lookups below ignore
        // the IFC reference and match on the custom identifier alone.
        var ifcReferenceToMatch = createNewIfReferenceDiffer ? mappedElement.IfcReference : null;

        var resourceSearcher = _dataContext!.GetResourceSearcher();

        ICalculationItem existingItem = null;
        ICalculationEdge? newEdge = null;

        // Level 2 is looked up as a post, level 3 through the resource searcher (which also
        // matches precut length), and every other level as an element.
        if (mappedElement.ItemLevel == 2)
        {
            existingItem = GetPostOnRootByCustomIdentifier(calculation, customIdentifier, ifcReferenceToMatch, floor);
        }
        else if (mappedElement.ItemLevel == 3)
        {
            existingItem = resourceSearcher.GetResourceByCustomIdentifier(calculation, customIdentifier, ifcReferenceToMatch, precutLength);
        }
        else
        {
            existingItem = GetElementByCustomIdentifier(calculation, customIdentifier, ifcReferenceToMatch, floor);
        }

        if (existingItem != null)
        {
            // The first incoming edge is taken as the item's placement. An item without one aborts
            // the import before anything has been changed.
            var calculationEdge = existingItem.InEdges.FirstOrDefault();
            if (calculationEdge == null)
            {
                throw new InvalidOperationException("Calculation item has no incoming edges");
            }

            // Merging happens only when requested, and only when neither the mapped object nor the
            // existing item comes from an IfcSpace, so a space is never merged into another item.
            if (addQuantityInsteadOfCopy && !mappedElement.IsSpace && !IsCalculationItemFromIfcSpace(existingItem))
            {
                ICalculationEdge? existingPiecesEdge = null;
                // For a precut resource the piece count lives on the edge above the resource's
                // parent, so one more piece adds 1 there instead of adding length. If that edge is
                // missing, the branch below adds the quantity to the resource edge.
                if (mappedElement.IsPrecut)
                {
                    existingPiecesEdge = calculationEdge.Source.InEdges.FirstOrDefault();
                }

                if (existingPiecesEdge != null)
                {
                    existingPiecesEdge.Quantity += 1;
                }
                else
                {
                    var quantity = GetQuantity(existingItem.Unit, dimensions);
                    // QuantityString keeps the sum as an expression. Existing 12.5 with an empty
                    // string first becomes "12.5"; adding 3.2 then gives "12.5+3.2", and Quantity
                    // becomes 15.7. "0.####" keeps up to four decimals in the current culture.
                    if (string.IsNullOrEmpty(calculationEdge.QuantityString))
                    {
                        calculationEdge.QuantityString = calculationEdge.Quantity.ToString("0.####");
                    }
                    calculationEdge.QuantityString = calculationEdge.QuantityString + "+" + quantity.ToString("0.####");
                    calculationEdge.Quantity += quantity;
                }

                if (existingItem is IHaveIfcConnection hasIfcConnection)
                {
                    // The global ID is appended even if already present, so every merged object's
                    // ID is recorded; the entity type is appended only when it is not already
                    // contained.
                    hasIfcConnection.IfcDrawingID = AddIfcString(hasIfcConnection.IfcDrawingID, mappedElement.IfcGlobalId, false);
                    hasIfcConnection.IfcDrawingType = AddIfcString(hasIfcConnection.IfcDrawingType, mappedElement.IfcEntityType);
                }

                _dataContext.SendEvent(new Fast.ItemChanged
                {
                    CalculationId = existingItem.CalculationId,
                    Item = existingItem,
                    Source = Fast.ChangeOrigin.Code,
                    Target = Fast.ChangeDirection.ToGui,
                    AutoCalculate = false
                });
                _dataContext.SendEvent(new Fast.EdgeChanged
                {
                    CalculationId = existingItem.CalculationId,
                    Edge = calculationEdge,
                    Source = Fast.ChangeOrigin.Code,
                    Target = Fast.ChangeDirection.ToGui,
                    AutoCalculate = false
                });

                // This early return skips the shared code below, including ResetInAndOutEdges on
                // the root.
                return calculationEdge;

            }
            else
            {
                // Pending changes are submitted before the existing item is copied.
                _dataContext.SubmitChanges();

                if (mappedElement.ItemLevel == 3)
                {
                    // When the item is a resource we need to copy the parent (post or element) to place it on the root again
                    // We also copy with templates to make an existing group an template
                    newEdge = Copy(calculationEdge.CalculationId, fastCalculation, calculationEdge, calculationEdge.Source, string.Empty, false, false, copyDocuments, isCalculationItemTemplates: calculationEdge.CalculationSettings.IsCalculationItemTemplates, forceOutputOnItems: false, increaseCounter: false, copyCustomIdentifier: true);
                }
                else
                {
                    // Posts and elements are copied straight under the root;
                    // addOnlyIfReferenceSame decides whether Copy reuses a matching item.
                    newEdge = Copy(calculationEdge.CalculationId, fastCalculation, calculationEdge, calculation.Root, string.Empty, addOnlyIfReferenceSame, false, copyDocuments, isCalculationItemTemplates: calculationEdge.CalculationSettings.IsCalculationItemTemplates, forceOutputOnItems: false, increaseCounter: false, copyCustomIdentifier: true);
                }

                if (newEdge.Target is IHaveIfcConnection hasIfcConnection)
                {
                    // Remove ifc-connection since it should not be bound to same linked model
                    hasIfcConnection.IfcDrawingID = null;
                    hasIfcConnection.IfcDrawingType = null;
                    // The area calculation type is cleared along with the drawing data, so the
                    // copy takes the mapped object's values only if it is a space.
                    hasIfcConnection.AreaCalculationType = 0;
                }
            }
        }
        // Any exception from here to the end of the block, including a failed GUID parse or a
        // missing price bank repository, replaces newEdge with a fallback element.
        try
        {
            // newEdge is still null here when no existing item matched, or when Copy returned
            // null.
            if (newEdge == null)
            {
                // Some properties (like data from qualeria pricebank) is not copied when using copy, so we need to prepare these items manually if they have not been copied
                var isPricebank = sourceType == ObjectSourceType.QualeriaPriceBank2 || sourceType == ObjectSourceType.QualeriaPricebankOld;
                if (isPricebank)
                {
                    // Price bank imports go through a separate builder, since copying does not
                    // carry price bank data.
                    newEdge = CreateItemFromQualeriaPricebank(mappedElement, dimensions, calculation, priceBankRepository, floor, customIdentifier, ifcReferenceToMatch, precutLength, addOnlyIfReferenceSame);
                }
                else
                {
                    newEdge = AddCalculationItem(fastCalculation, sourceType, customIdentifier, false,
                    false, copyDocuments, mappedElement.IfcEntityType, ifcReferenceToMatch, floor, mappedElement.IsPrecut);
                }
            }

            // At level 3, newEdge joins the post (Source) to the resource (Target). The post's
            // edge to the root gets the quantity for the post's unit. The resource edge is
            // overwritten only when the post is counted in pieces. For example, a post in "m2"
            // with area 20 gets 20, while a post in "stk" gets 1 and its resource edge gets the
            // quantity for the resource's unit.
            if (mappedElement.ItemLevel == 3)
            {
                // Also set quantity for the post (edge to root)
                var postEdge = newEdge.Source.InEdges.FirstOrDefault();
                if (postEdge != null)
                {
                    postEdge.Quantity = GetQuantity(newEdge.Source.Unit, dimensions);
                }

                if (IsPieces(newEdge.Source.Unit))
                {
                    newEdge.Quantity = GetQuantity(newEdge.Target.Unit, dimensions);
                }
            }
            else
            {
                newEdge.Quantity = GetQuantity(newEdge.Target.Unit, dimensions);
            }

            if (mappedElement.IsPrecut)
            {
                // The precut length comes from the dimensions (width for doors and windows), and
                // the waste percentage is reset to 0.
                if (newEdge.Target is IResource resource)
                {
                    resource.IsPrecut = true;
                    resource.PrecutLength = precutLength;
                    resource.PrecutPercent = 0;
                }
            }

            if (mappedElement.IsSpace)
            {
                if (newEdge.Target is ICalculationItemWithNumber calculationItemWithNumber)
                {
                    calculationItemWithNumber.AreaCalculationType = mappedElement.SpaceAreaCalculationType;
                    // Posts are numbered with the calculation's post format and other items with
                    // the element format; spaceNumber fills the third number part.
                    NumberTool.SetNumber(calculation, calculation.Root, newEdge.Target.IsPost() ? calculation.NumberFormat : calculation.NumberFormatElements, newEdge.Source as ICalculationItemWithNumber, calculationItemWithNumber, calculationItemWithNumber.Level1Number, calculationItemWithNumber.Level2Number, spaceNumber);

                    if (newEdge.Target.IsElement())
                    {
                        // Each post under an element taken from a space gets its Place part set to
                        // the space number and its Element part set to the element's Series part,
                        // so the post numbers follow the element.
                        var numberString = NumberTool.GetPostNumberPartValue(calculationItemWithNumber, NumberFormatType.Series);
                        foreach (var outEdge in newEdge.Target.OutEdges)
                        {
                            if (outEdge.Target is ICalculationItemWithNumber postItem)
                            {
                                postItem.Number = NumberTool.SetPostNumberPart(postItem, NumberFormatType.Place, spaceNumber, calculation.NumberFormat);
                                postItem.Number = NumberTool.SetPostNumberPart(postItem, NumberFormatType.Element, numberString, calculation.NumberFormat);
                            }
                        }
                    }
                }
            }

            SetCommonIfcProperties(newEdge.Target, mappedElement, customIdentifier);
            // At level 3 the post created or copied above the resource also gets the identifier
            // and IFC data.
            if (mappedElement.ItemLevel == 3)
            {
                SetCommonIfcProperties(newEdge.Source, mappedElement, customIdentifier);
            }
        }
        catch (Exception)
        {
            // The fallback element is added in addition to anything already put into the graph
            // before the exception.
            newEdge = CreateFallbackItemForFailedIfcImport(mappedElement, calculation, sourceType, area, length, height, customIdentifier);
        }

        // Every path except the merge path resets the root's edges before the events are sent.
        calculation.Root.ResetInAndOutEdges();

        _dataContext.SendEvent(new Fast.ItemChanged
        {
            CalculationId = newEdge.CalculationId,
            Item = newEdge.Target,
            Source = Fast.ChangeOrigin.Code,
            Target = Fast.ChangeDirection.ToGui,
            AutoCalculate = false
        });
        _dataContext.SendEvent(new Fast.EdgeChanged
        {
            CalculationId = newEdge.CalculationId,
            Edge = newEdge,
            Source = Fast.ChangeOrigin.Code,
            Target = Fast.ChangeDirection.ToGui,
            AutoCalculate = false
        });

        return newEdge;
    }

    /// <summary>
    /// Builds the item from the price bank using customIdentifier as a GUID; a non-GUID identifier
    /// throws, and the caller turns that into the fallback element.
    /// </summary>
    private ICalculationEdge CreateItemFromQualeriaPricebank(ISpaceMapping mappedElement, DimensionsHelper dimensions, ICalculation calculation, IPriceBankRepository? priceBankRepository, int floor, string customIdentifier, string? ifcReferenceToMatch, double? precutLength, bool createGroupIfElementExist)
    {
        if (priceBankRepository == null)
        {
            throw new InvalidOperationException("IPriceBankRepository is required for Qualeria Pricebank imports");
        }

        ICalculationEdge? newEdge;
        if (mappedElement.ItemLevel == 2)
        {
            var postFromPriceBank = priceBankRepository.GetPostWithResources(new Guid(customIdentifier));
            // The building part comes from the IFC type, but for non-space posts any non-empty
            // NS3420 code overrides it. GetBuildingPartNumberFromCode returns null only for an
            // empty code, so every other code wins.
            var buildingPartNumber = GetBuildingPartNumberFromIfcType(mappedElement);
            if (!mappedElement.IsSpace)
            {
                var postBuildingPartNumber = GetBuildingPartNumberFromCode(postFromPriceBank.NS3420Code);
                if (!string.IsNullOrEmpty(postBuildingPartNumber))
                {
                    buildingPartNumber = postBuildingPartNumber;
                }
            }
            var postItem = new PostItem
            {
                Post = postFromPriceBank,
                Amount = 1,
            };
            // The floor number becomes the second number level of the post.
            newEdge = AddPostFromQualeriaPricebank(postItem, calculation.Root, postItem.Amount, buildingPartNumber, floor.ToString(), null, false);
        }
        else if (mappedElement.ItemLevel == 3)
        {
            var resource = priceBankRepository.GetResource(new Guid(customIdentifier));
            var resourceItem = new ResourceItem
            {
                ResourceId = resource.Id,
                ResourceName = resource.Name,
                ResourceUnitName = resource.UnitName,
                ResourcePrice = resource.Price,
                ResourceNobbNumber = resource.NobbNumber,
                ResourceDimension = resource.Dimension,
                Amount = 1,
            };
            // A resource is placed under a new post on the root, named and unit-typed after the
            // resource and numbered by building part and floor. The edge from Root.Add is then
            // replaced by the resource edge, so the caller sees the post as Source.
            var post = _dataContext.CreatePost(resource.Name, resource.UnitName);
            var buildingPartNumber = GetBuildingPartNumberFromIfcType(mappedElement);
            var level2Number = floor.ToString();
            newEdge = calculation.Root.Add(post);
            NumberTool.SetNumber(calculation, calculation.Root, calculation.NumberFormat, null, post, buildingPartNumber, level2Number, string.Empty);

            newEdge = AddResourceFromQualeriaPricebank(resourceItem, post, 1, null, ifcReferenceToMatch, null, precutLength, false);
        }
        else
        {
            var elementFromPriceBank = priceBankRepository.GetElement(new Guid(customIdentifier));
            var elementItem = new ElementItem(elementFromPriceBank);
            // The element's quantity comes from its own unit, and it is numbered by the element's
            // building part code and the floor.
            newEdge = AddElementFromQualeriaPriceBank(elementItem, calculation.Root, GetQuantity(elementItem.Element.UnitName, dimensions), elementFromPriceBank.BuildingPart.Code, floor.ToString(), null, createGroupIfElementExist, false, false);
        }

        return newEdge;
    }

    /// <summary>
    /// Builds a placeholder element, named from the IFC type, reference and a localized suffix. It
    /// is measured in "m2" by the object's area, whatever its real shape.
    /// </summary>
    private ICalculationEdge CreateFallbackItemForFailedIfcImport(
    ISpaceMapping mappedElement,
    ICalculation calculation,
    ObjectSourceType sourceType,
    double area,
    double length,
    double height,
    string customIdentifier)
    {

        var element = _dataContext.CreateElement(mappedElement.IfcEntityType + " - " + mappedElement.IfcReference + LocalizationResourceFactory.Get("-LinkedElementNotFoundInSource"), "m2", area);
        // Only items that carry a number get the drawing data and a readable description listing
        // the IFC GUID, type, area, length, height, source, identifier and level.
        var hasIfcItem = element as ICalculationItemWithNumber;
        if (hasIfcItem != null)
        {
            hasIfcItem.IfcDrawingID = mappedElement.IfcGlobalId;
            hasIfcItem.IfcDrawingType = mappedElement.IfcEntityType;
            hasIfcItem.UserDescription = LocalizationResourceFactory.Get("LinkedElementNotFoundYouMustUpgradeYourTemplate")
                + "\nIFC guid: " + mappedElement.IfcGlobalId
                + LocalizationResourceFactory.Get("NifcType") + mappedElement.IfcEntityType
                + LocalizationResourceFactory.Get("NifcArea") + area.ToString()
                + LocalizationResourceFactory.Get("NifcLength") + length.ToString()
                + LocalizationResourceFactory.Get("NifcHeight") + height.ToString()
                + "\n" + Extensions.Extensions.GetDescription(sourceType)
                + LocalizationResourceFactory.Get("Identificator") + customIdentifier
                + LocalizationResourceFactory.Get("Nlevel") + mappedElement.ItemLevel.ToString();
        }
        // The drawing type and ID set just above are already contained, so AddIfcString leaves
        // them unchanged here.
        SetCommonIfcProperties(element, mappedElement, customIdentifier);
        var newEdge = calculation.Root.AddElement(element, area);
        return newEdge;
    }

    /// <summary>
    /// The custom identifier is set even when there is no mapping. IfcReference is replaced, while
    /// the type and ID are appended to space-separated lists without duplicates; the ID can be
    /// skipped through setIfcDrawingId.
    /// </summary>
    private void SetCommonIfcProperties(ICalculationItem? item, ISpaceMapping? mappedElement, string customIdentifier, bool setIfcDrawingId = true)
    {
        if (item == null)
        {
            return;
        }
        item.CustomIdentifier = customIdentifier;

        if (mappedElement == null)
        {
            return;
        }
        if (item is IHaveIfcConnection hasIfcItem)
        {
            hasIfcItem.IfcReference = mappedElement.IfcReference;
            hasIfcItem.IfcDrawingType = AddIfcString(hasIfcItem.IfcDrawingType, mappedElement.IfcEntityType);
            if (setIfcDrawingId)
            {
                hasIfcItem.IfcDrawingID = AddIfcString(hasIfcItem.IfcDrawingID, mappedElement.IfcGlobalId);
            }
        }
    }

    private string GetBuildingPartNumberFromIfcType(ISpaceMapping mappedElement)
    {
        if (!mappedElement.IsSpace)
        {
            // Space objects always map to building part "29", whatever their entity type.
            return GetBuildingPartNumberFromIfcType(mappedElement.IfcEntityType);
        }
        else
        {
            return "29"; // Room installasions
        }
    }

    /// <summary>
    /// Uses a substring test, so a space-separated type list built by AddIfcString counts as a
    /// space if any entry contains "IfcSpace".
    /// </summary>
    private bool IsCalculationItemFromIfcSpace(ICalculationItem calculationItem)
    {
        var hasIfcItem = calculationItem as IHaveIfcConnection;
        if (string.IsNullOrEmpty(hasIfcItem?.IfcDrawingType))
        {
            return false;
        }
        if (hasIfcItem.IfcDrawingType.Contains("IfcSpace"))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Unit checks ignore case. Pieces give 1, volume and weight use their dimensions, and any
    /// other unit, null included, gives area. Length falls back to area when it is not positive;
    /// for example, "LM" with Length 0 and Area 5 gives 5.
    /// </summary>
    private double GetQuantity(string unit, DimensionsHelper dimensions)
    {
        double quantity = 0;
        if (IsPieces(unit))
        {
            quantity = 1;
        }
        else if (IsLength(unit))
        {
            quantity = dimensions.Length > 0 ? dimensions.Length : dimensions.Area;
        }
        else if (IsVolume(unit))
        {
            quantity = dimensions.Volume;
        }
        else if (IsWeight(unit))
        {
            quantity = dimensions.Weight;
        }
        else
        {
            quantity = dimensions.Area;
        }

        return quantity;
    }

    /// <summary>
    /// When number is empty, returns the key of the first space with the same name. If no name
    /// matches, it returns one more than the largest key, starting at 1; for example, keys "1" and
    /// "3" give "4". Keys must parse as integers. A number not yet used as a key is added with its
    /// name; an existing key keeps its old name.
    /// </summary>
    public string GetNumberFromIfcSpaceDisplayName(List<KeyValuePair<string, string>> spaces, string number, string name)
    {
        if (string.IsNullOrEmpty(number))
        {
            int max = 1;
            foreach (var space in spaces)
            {
                if (space.Value == name)
                {
                    return space.Key;
                }
                // Get new space number
                int spaceNumber = int.Parse(space.Key);
                if (spaceNumber >= max)
                {
                    max = spaceNumber + 1;
                }
            }
            number = max.ToString();
        }

        // We need to store number and name, if the space has been changed
        if (spaces.All(k => k.Key != number))
        {
            spaces.Add(new KeyValuePair<string, string>(number, name));
        }

        return number;
    }

    /// <summary>
    /// Same lookup as the overload above, except the number is first parsed from the mapping's
    /// display name and the mapping's name is used.
    /// </summary>
    public string GetNumberFromIfcSpaceDisplayName(List<KeyValuePair<string, string>> spaces, ISpaceMapping item)
    {
        var number = GetNumberFromIfcSpaceDisplayName(item.DisplayName);
        var name = item.Name;
        if (string.IsNullOrEmpty(number))
        {
            int max = 1;
            foreach (var space in spaces)
            {
                if (space.Value == name)
                {
                    return space.Key;
                }
                // Get new space number
                int spaceNumber = int.Parse(space.Key);
                if (spaceNumber >= max)
                {
                    max = spaceNumber + 1;
                }
            }
            number = max.ToString();
        }

        // We need to store number and name, if the space has been changed
        if (spaces.All(k => k.Key != number))
        {
            spaces.Add(new KeyValuePair<string, string>(number, name));
        }

        return number;
    }

    /// <summary>
    /// Takes the text after the first "[" up to one character before the end, expecting a trailing
    /// "]", and removes dots; for example, "Room [1.02]" gives "102". Substring errors are
    /// swallowed and leave the string empty, and a non-numeric result gives null.
    /// </summary>
    public string? GetNumberFromIfcSpaceDisplayName(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return null;
        }

        string numberString = string.Empty;
        try
        {
            var indexOfStart = name.IndexOf("[");
            if (indexOfStart >= 0)
            {
                numberString = name.Substring(indexOfStart + 1, name.Length - indexOfStart - 2);
            }
            if (numberString.Contains("."))
            {
                numberString = numberString.Replace(".", "");
            }
        }
        catch
        {
        }

        if (!StringUtils.IsNumeric(numberString))
        {
            return null;
        }

        return numberString;
    }

    #endregion IFC

    #region Common

    /// <summary>
    /// Appends to a space-separated list. With the check on, "IfcWallStandardCase" already contains
    /// "IfcWall", so "IfcWall" is not added again. With the check off, "a" plus "b" gives "a b",
    /// and a null or empty existing value gives just the new value.
    /// </summary>
    private string AddIfcString(string existingValue, string newValue, bool addOnlyIfNotContains = true)
    {
        if (addOnlyIfNotContains && existingValue != null && existingValue.Contains(newValue))
        {
            return existingValue;
        }
        if (!string.IsNullOrEmpty(existingValue))
        {
            existingValue += " ";
        }
        existingValue += newValue;

        return existingValue;
    }

    /// <summary>
    /// Maps the leading letters of an NS3420 code to a building part number; "BQ" is the only B
    /// prefix matched. Any other non-empty code gives "29", and an empty code gives null.
    /// </summary>
    private string GetBuildingPartNumberFromCode(string code)
    {
        if (string.IsNullOrEmpty(code))
        {
            return null;
        }
        if (code.StartsWith("A"))
        {
            return "12";
        }
        if (code.StartsWith("BQ"))
        {
            return "623";
        }
        if (code.StartsWith("F")) //  FB, FY, FJ ,FR
        {
            return "21";
        }
        if (code.StartsWith("G"))
        {
            return "21";
        }
        if (code.StartsWith("J"))
        {
            return "25";
        }
        if (code.StartsWith("K"))
        {
            return "77";
        }
        if (code.StartsWith("U"))
        {
            return "39";
        }
        if (code.StartsWith("V"))
        {
            return "39";
        }
        if (code.StartsWith("W"))
        {
            return "41";
        }
        if (code.StartsWith("X"))
        {
            return "51";
        }
        if (code.StartsWith("Y"))
        {
            return "69";
        }
        if (code.StartsWith("Z"))
        {
            return "12";
        }
        return "29";
    }

    /// <summary>
    /// Checks run in order on substrings, so "IfcWallStandardCase" gives "23" and "IfcFlowSegment"
    /// gives "39". Unmatched types give "29".
    /// </summary>
    private string GetBuildingPartNumberFromIfcType(string ifcType)
    {
        if (ifcType.Contains("IfcWall"))
        {
            return "23";
        }
        else if (ifcType.Contains("IfcCurtainWall"))
        {
            return "24";
        }
        else if (ifcType.Contains("IfcBeam") || ifcType.Contains("IfcColumn"))
        {
            return "22";
        }
        else if (ifcType.Contains("IfcRoof"))
        {
            return "26";
        }
        else if (ifcType.Contains("IfcStair"))
        {
            return "28";
        }
        else if (ifcType.Contains("IfcRailing"))
        {
            return "28";
        }
        else if (ifcType.Contains("IfcSlab"))
        {
            return "25";
        }
        else if (ifcType.Contains("IfcFlow"))
        {
            return "39";
        }
        else if (ifcType.Contains("IfcSpace"))
        {
            return "29"; // Romfunksjoner
        }
        return "29"; // Romfunksjoner
    }

    /// <summary>
    /// Unit tests compare the lower-cased unit to fixed spellings and treat null as no match.
    /// </summary>
    private bool IsPieces(string unit)
    {
        if (unit == null)
        {
            return false;
        }
        if (unit.ToLower() == "stk")
        {
            return true;
        }
        return false;
    }

    private bool IsLength(string unit)
    {
        if (unit == null)
        {
            return false;
        }
        if (unit.ToLower() == "lm" || unit.ToLower() == "m" || unit.ToLower() == "mtr")
        {
            return true;
        }
        return false;
    }

    private bool IsVolume(string unit)
    {
        if (unit == null)
        {
            return false;
        }
        if (unit.ToLower() == "m3" || unit.ToLower() == "m³")
        {
            return true;
        }
        return false;
    }

    private bool IsWeight(string unit)
    {
        if (unit == null)
        {
            return false;
        }
        if (unit.ToLower() == "kg" || unit.ToLower() == "tonn" || unit.ToLower() == "ton")
        {
            return true;
        }
        return false;
    }

    #endregion 

    /// <summary>
    /// Adds without grouping, calculation or saving.
    /// </summary>
    public ICalculationEdge? AddElementFromQualeriaPriceBank(ElementItem elementItem, ICalculationItem? parent, double quantity, string level1Number, string level2Number, string? level3Number)
    {
        return AddElementFromQualeriaPriceBank(elementItem, parent, quantity, level1Number, level2Number, level3Number, false, false, false);
    }

    public ICalculationEdge? AddElementFromQualeriaPriceBank(ElementItem elementItem, ICalculationItem? parent, double quantity, string level1Number, string level2Number, string? level3Number, bool createGroupIfElementExist, bool calculate, bool submitChanges)
    {
        var calculation = parent?.Calculation ?? _calculation;
        if (calculation == null || elementItem == null)
        {
            return null;
        }

        // Auto-calculation is off while the element and its posts are added, and the finally block
        // turns it back on even when adding throws.
        DisableAutoCalculate(calculation, false, false);

        ICalculationEdge newEdge;
        try
        {
            newEdge = AddElementFromQualeriaPriceBankCore(elementItem, parent, quantity, level1Number, level2Number, level3Number, createGroupIfElementExist);

            // The selected factor is applied to the new edge and announced to the GUI separately.
            if (elementItem.SelectedFactor != null)
            {
                newEdge.Factor = (float)elementItem.SelectedFactor.Factor;
                _dataContext.SendEvent(new Fast.EdgeChanged
                {
                    CalculationId = newEdge.CalculationId,
                    Edge = newEdge,
                    Source = Fast.ChangeOrigin.Code,
                    Target = Fast.ChangeDirection.ToGui,
                    AutoCalculate = false
                });
            }
            // Each price bank post is added under the new element with its own amount and the same
            // number parts.
            foreach (var postItem in elementItem.Posts)
            {
                var edge = AddPostFromQualeriaPricebank(postItem, newEdge.Target, postItem.Amount, level1Number, level2Number, level3Number, false);
            }
            // The parent's edges are refreshed once, after all posts have been added.
            newEdge.Source.RefreshCalculationEdges(false, true);
        }
        finally
        {
            EnableAutoCalculate(calculation);
        }

        // The element is calculated from the root only after auto-calculation has been enabled
        // again, and saved only when submitChanges is set.
        if (calculate)
        {
            Calculate(newEdge.Target as IElement, calculation.Root, submitChanges);
        }

        return newEdge;
    }
}
