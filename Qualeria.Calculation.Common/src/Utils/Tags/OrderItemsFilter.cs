/*
 * Builds order items for the resources of a calculation. It walks each resource's incoming edges
 * and attaches the tags selected on the edge itself as resource tags and the tags selected on the
 * edge's source object as post tags. Edges and selected-tag records are read from the stored
 * calculation. Resource enumeration, per-object tag lookup and the selected post and resource tag
 * sets come from the base filter. The public queries filter edges by tag, by the source post's
 * level numbers, or not at all, and each merges all edges of one resource into a single item.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Qualeria.Calculation.Api;
using Qualeria.Calculation.Common.Extensions;
using Qualeria.Calculation.Common.Dtos;
using Qualeria.Calculation.Common.Interfaces;
using Tag = Qualeria.Calculation.Common.Dtos.Tag;

namespace Qualeria.Calculation.Common.Utils.Tags
{
    public class OrderItemsFilter : TagFilter
    {
        private readonly Dtos.Calculation _calculation;

        /// <summary>
        /// With Intersection, GetOrderItemsByTags drops edges that lack any of the base filter's
        /// selected post or resource tags; other values skip that check.
        /// </summary>
        private FilterAction _filterAction;

        public OrderItemsFilter(Dtos.Calculation calculation, FilterAction filterAction) : base(calculation, filterAction)
        {
            _calculation = calculation;
            _filterAction = filterAction;
            // Each order item created here copies this flag when it is built, so changing the
            // property later affects only items created afterwards.
            RoundUpQuantityToOrder = true;
        }

        /// <summary>
        /// Defaults to Union, so tag queries keep any edge that carries at least one tag before the
        /// final match against the searched tags.
        /// </summary>
        public OrderItemsFilter(Dtos.Calculation calculation) : base(calculation, FilterAction.Union)
        {
            _calculation = calculation;
            _filterAction = FilterAction.Union;
            RoundUpQuantityToOrder = true;
        }

        /// <summary>
        /// Groups selected-tag records by resource: it takes the edges whose target is the
        /// resource, then the records attached to those edge IDs, and keeps distinct tags and edges
        /// for each resource. A resource with no tagged incoming edge gets no entry, so the result
        /// can be shorter than the input.
        /// </summary>
        public IEnumerable<ResourceWithTags> AddAllResourceTags(IEnumerable<IResource> resources)
        {
            List<ResourceWithTags> result = new List<ResourceWithTags>();
            // Pairs each resource with every edge ending at it, which scans all edges once per
            // resource.
            var allIEdgesForRessources = resources.SelectMany(r => _calculation.AllEdges.Where(i => i.TargetID == r.ID), (r, e) => new { r, e });
            var allSelectedTags = allIEdgesForRessources.SelectMany(a => _calculation.AllSelectedTags.Where(i => i.ObjectId == a.e.ID), (a, st) => new { a.r, a.e, st });
            foreach (var item in allSelectedTags)
            {
                // Entries are matched by reference to the resource instance, so the same resource
                // passed as two distinct objects yields two entries.
                var resourceTags = result.FirstOrDefault(p => p.Item == item.r);
                if (resourceTags == null)
                {
                    resourceTags = new ResourceWithTags() { Item = item.r };
                    result.Add(resourceTags);
                }

                if (!resourceTags.Tags.Contains(item.st.SelectedTag))
                {
                    resourceTags.Tags.Add(item.st.SelectedTag);
                }

                if (!resourceTags.Edges.Contains(item.e))
                {
                    resourceTags.Edges.Add(item.e);
                }
            }

            return result;
        }

        /// <summary>
        /// Creates one order item per input resource, even when it has no tag entry. An item with
        /// an entry also receives that entry's resource tags and the tags of the posts at the
        /// edges' sources. The resourceTags argument is expected in the shape that
        /// AddAllResourceTags produces.
        /// </summary>
        public List<OrderItem> GetResourcesListCore(IEnumerable<IResource> resources, IEnumerable<ResourceWithTags> resourceTags)
        {
            var list = new List<OrderItem>();
            foreach (var resource in resources)
            {
                var scheme = resourceTags.FirstOrDefault(r => r.Item == resource);
                var orderItem = new OrderItem(resource) { RoundUpQuantityToOrder = RoundUpQuantityToOrder };
                list.Add(orderItem);
                if (scheme != null)
                {
                    AddAllResourceTags(scheme.Tags, orderItem);
                    GetPostTags(scheme, orderItem);
                }

                // The total is always the resource's calculated consumption, whatever its tags.
                orderItem.ConsumptionTotal = resource.ConsumptionCalculated;
            }

            return list;
        }

        /// <summary>
        /// Adds each assigned tag once, compared by tag ID; if ResourceTags is not a
        /// List&lt;Tag&gt;, the cast yields null and nothing is added.
        /// </summary>
        protected virtual void AddAllResourceTags(IEnumerable<SelectedTag> resourceTags, OrderItem item)
        {
            foreach (var tag in resourceTags)
            {
                if (item.ResourceTags.All(i => i.Id != tag.AssignedTag.TagId))
                {
                    (item.ResourceTags as List<Tag>)?.Add(tag.AssignedTag.Tag);
                }
            }
        }

        private TagAndObjectId GetTagAndObjectIdFromSelectedTag(SelectedTag st)
        {
            return new TagAndObjectId
            {
                AssignedTagId = st.GroupAssignedTagID,
                GroupId = st.AssignedTag.TagId,
                ObjectId = st.ObjectID,
                SelectedTag = st,
                Tag = st.AssignedTag.Tag
            };
        }

        public bool RoundUpQuantityToOrder { get; set; }

        /// <summary>
        /// Post IDs are the source IDs of the resource's tagged edges; each selected-tag record on
        /// one of those objects adds its tag once, compared by ID.
        /// </summary>
        public void GetPostTags(ResourceWithTags tags, OrderItem item)
        {
            IEnumerable<Guid> postIds = tags.Edges.Select(e => e.SourceID);
            foreach (var tag in _calculation.AllSelectedTags.Where(a => postIds.Contains(a.ObjectId)))
            {
                if (item.PostTags.All(t => t.Id != tag.Tag.Id))
                {
                    ((List<Tag>)item.PostTags)?.Add(tag.Tag);
                }
            }
        }

        /// <summary>
        /// Returns selected-tag records that sit on any post of the calculation and whose tag ID
        /// matches a searched tag. The query is lazy and re-reads all items each time it is
        /// enumerated.
        /// </summary>
        public IEnumerable<TagAndObjectId> GetPostTags(IEnumerable<Tag> searchedTags)
        {
            var allPosts = _calculation.AllItems.Select<KeyValuePair<Guid, Item>, Item>(i => i.Value).OfType<IPost>();
            var allPostIds = allPosts.Select(p => p.ID);
            return _calculation.AllSelectedTags.Where(t => allPostIds.Contains(t.ObjectId) && searchedTags.Any(s => s.Id == t.Tag.Id));
        }

        /// <summary>
        /// Collects tagged, non-optional edges per resource, then keeps only items whose post or
        /// resource tags hold at least one searched tag. An empty search returns an empty list at
        /// once.
        /// </summary>
        public List<OrderItem> GetOrderItemsByTags(IEnumerable<Tag> selectedTags)
        {
            var result = new List<OrderItem>();
            if (!selectedTags.Any())
            {
                return result;
            }

            foreach (var resource in GetResources())
            {
                foreach (var edg in resource.InEdges)
                {
                    if (!edg.IsConnectedToOptional())
                    {
                        var postSelectedTags = GetSelectedTagsForObjectId(edg.SourceID);
                        var resourceSelectedTags = GetSelectedTagsForObjectId(edg.ID);
                        if (_filterAction == FilterAction.Intersection)
                        {
                            // Example: with selected post tags {A, B} and an edge source tagged
                            // only A, this is false and the edge is skipped; with no selected post
                            // tags, All returns true.
                            bool selected = SelectedPostTags.All(t => postSelectedTags.Select(i => i.AssignedTag.TagId).Contains(t.Id));
                            bool access = true;
                            // With no selected resource tags, every edge passes this check.
                            if (SelectedResourceTags.Any())
                            {
                                access = SelectedResourceTags.All(t => resourceSelectedTags.Select(i => i.AssignedTag.TagId).Contains(t.Id));
                            }

                            if (!selected || !access)
                            {
                                continue;
                            }
                        }

                        // Edges with no tags on either side never create or extend an item, so
                        // their consumption is left out of ConsumptionFiltered.
                        if (postSelectedTags.Any() || resourceSelectedTags.Any())
                        {
                            CreateItemWithNoGroup(result, resource, edg, postSelectedTags, resourceSelectedTags);
                        }
                    }
                }
            }

            var finalResult = new List<OrderItem>();
            foreach (var orderItem in result)
            {
                foreach (var tag in selectedTags)
                {
                    // Example: for searched tags {A, C} and an item with post tag B and resource
                    // tag C, A is skipped, C matches, and the item is added once before the loop
                    // breaks.
                    if (!orderItem.PostTags.Select(p => p.Id).Contains(tag.Id)
                        && !orderItem.ResourceTags.Select(p => p.Id).Contains(tag.Id))
                    {
                        continue;
                    }

                    finalResult.Add(orderItem);
                    break;
                }
            }

            return finalResult;
        }

        /// <summary>
        /// Finds or creates the single item for the resource and adds this edge's consumption; for
        /// example, two matching edges with consumption 2 and 3 give ConsumptionFiltered 5.
        /// SingleOrDefault stays valid because an item is added only when none with that resource
        /// ID exists.
        /// </summary>
        private void CreateItemWithNoGroup(List<OrderItem> orderItems, IResource resource, ICalculationEdge edge, IEnumerable<SelectedTag> postSelectedTags, IEnumerable<SelectedTag> resourceSelectedTags)
        {
            var orderItem = orderItems.SingleOrDefault(i => i.ResourceId == resource.ID);
            if (orderItem == null)
            {
                orderItem = new OrderItem(resource) { RoundUpQuantityToOrder = RoundUpQuantityToOrder, ConsumptionFiltered = edge.Consumption };
                orderItems.Add(orderItem);
            }
            else
            {
                orderItem.ConsumptionFiltered += edge.Consumption;
            }

            // Reassigned on every call with the same value, so repeated edges do not inflate it.
            orderItem.ConsumptionTotal = resource.ConsumptionCalculated;
            AddAllPostTagsFromSelectedTags(postSelectedTags, orderItem);
            AddAllResourceTags(resourceSelectedTags, orderItem);
        }

        private void CreateOrderItem(List<OrderItem> orderItems, IResource resource, ICalculationEdge edge, IEnumerable<SelectedTag> postSelectedTags, IEnumerable<SelectedTag> resourceSelectedTags)
        {
            var orderItem = orderItems.SingleOrDefault(i => i.ResourceId == resource.ID);
            if (orderItem == null)
            {
                orderItem = new OrderItem(resource) { RoundUpQuantityToOrder = RoundUpQuantityToOrder, ConsumptionFiltered = edge.Consumption };
                orderItems.Add(orderItem);
            }
            else
            {
                orderItem.ConsumptionFiltered += edge.Consumption;
            }

            orderItem.ConsumptionTotal = resource.ConsumptionCalculated;
            AddAllPostTagsFromSelectedTags(postSelectedTags, orderItem);
            AddAllResourceTags(resourceSelectedTags, orderItem);
        }
        private void CreateOrderItem(List<OrderItem> orderItems, IResource resource, ICalculationEdge edge)
        {
            var orderItem = orderItems.SingleOrDefault(i => i.ResourceId == resource.ID);
            if (orderItem == null)
            {
                orderItem = new OrderItem(resource) { RoundUpQuantityToOrder = RoundUpQuantityToOrder, ConsumptionFiltered = edge.Consumption };
                orderItems.Add(orderItem);
            }
            else
            {
                orderItem.ConsumptionFiltered += edge.Consumption;
            }

            orderItem.ConsumptionTotal = resource.ConsumptionCalculated;
        }

        /// <summary>
        /// Mirrors AddAllResourceTags for post tags: one entry per assigned tag ID, and nothing is
        /// added when PostTags is not a List&lt;Tag&gt;.
        /// </summary>
        protected virtual void AddAllPostTagsFromSelectedTags(IEnumerable<SelectedTag> postTags, OrderItem item)
        {
            foreach (var tag in postTags)
            {
                if (item.PostTags.All(i => i.Id != tag.AssignedTag.TagId))
                {
                    (item.PostTags as List<Tag>)?.Add(tag.AssignedTag.Tag);
                }
            }
        }

        /// <summary>
        /// A null level list means no restriction on that level; a non-null list, even an empty
        /// one, requires the post's level number to be in it. Only edges whose source is a Post
        /// count, and those edges need no tags to be included.
        /// </summary>
        public List<OrderItem> GetOrderItemsByLevels(IEnumerable<string> level1Numbers, IEnumerable<string> level2Numbers, IEnumerable<string> level3Numbers)
        {
            var result = new List<OrderItem>();
            foreach (var resource in GetResources())
            {
                foreach (var edg in resource.InEdges)
                {
                    if (!edg.IsConnectedToOptional())
                    {
                        if (edg?.Source is Post post)
                        {
                            if (level1Numbers == null || level1Numbers.Contains(post.Level1Number))
                            {
                                if (level2Numbers == null || level2Numbers.Contains(post.Level2Number))
                                {
                                    if (level3Numbers == null || level3Numbers.Contains(post.Level3Number))
                                    {
                                        var postSelectedTags = GetSelectedTagsForObjectId(edg.SourceID);
                                        var resourceSelectedTags = GetSelectedTagsForObjectId(edg.ID);

                                        CreateOrderItem(result, resource, edg, postSelectedTags, resourceSelectedTags);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Lazy, so GetAllOrderItems runs only when enumeration starts. The match uses
        /// string.Contains, which is case-sensitive and ordinal, and a null search string throws
        /// during enumeration.
        /// </summary>
        public IEnumerable<IOrderItem> GetOrderItemsByName(string searchedName)
        {
            foreach (var item in GetAllOrderItems())
            {
                if (item.Name.Contains(searchedName))
                {
                    yield return item;
                }
            }
        }

        /// <summary>
        /// Builds one item per resource from every non-optional incoming edge, with no tag or level
        /// filter, and sums the edge consumptions per resource.
        /// </summary>
        public IEnumerable<IOrderItem> GetAllOrderItems()
        {
            var result = new List<OrderItem>();
            foreach (var resource in GetResources())
            {
                foreach (var edg in resource.InEdges)
                {
                    if (!edg.IsConnectedToOptional())
                    {
                        var postSelectedTags = GetSelectedTagsForObjectId(edg.SourceID);
                        var resourceSelectedTags = GetSelectedTagsForObjectId(edg.ID);
                        CreateItemWithNoGroup(result, resource, edg, postSelectedTags, resourceSelectedTags);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// The values are distinct bits so they can be combined; for example, Post | Resource is
        /// 24.
        /// </summary>
        [Flags]
        public enum TagType
        {
            Template = 1,
            Calculation = 2,
            Element = 4,
            Post = 8,
            Resource = 16
        }
    }

    /// <summary>
    /// Holds one resource with the distinct selected-tag records and incoming edges found for it;
    /// both lists start empty, so callers can add to them without null checks.
    /// </summary>
    public class ResourceWithTags
    {
        public IResource Item { get; set; }
        public List<SelectedTag> Tags { get; set; }
        public List<ICalculationEdge> Edges { get; set; }
        public ResourceWithTags()
        {
            Tags = new List<SelectedTag>();
            Edges = new List<ICalculationEdge>();
        }
    }
}
