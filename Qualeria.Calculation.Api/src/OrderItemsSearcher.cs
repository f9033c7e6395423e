using System;
using System.Collections.Generic;
using Qualeria.Calculation.Common.Dtos;
using System.Linq;
using Qualeria.Calculation.Common;
using Qualeria.Calculation.Common.Interfaces;
using Qualeria.Calculation.Common.Utils.Tags;

namespace Qualeria.Calculation.Api
{
    public class OrderItemsSearcher
    {
        /// <summary>
        /// Get the calculation that will be search in
        /// used for all types of search
        /// </summary>
        public Qualeria.Calculation.Common.Dtos.Calculation Calculation { get; set; }
        
        /// <summary>
        /// Constructor sends the calculation that will be search in
        /// </summary>
        /// <param name="calculation"></param>
        public OrderItemsSearcher(Qualeria.Calculation.Common.Dtos.Calculation calculation)
        {
            Calculation = calculation;
        }

        /// <summary>
        /// Gets all the orderItems that is kinds
        /// </summary>
        /// <param name="kinds">
        /// One or more <see cref="ResourceKind"/>
        /// Example:
        ///     ResourceKind.KittingItem
        /// </param>
        /// <returns> List of IGrouping of IorderItem grouped by ResourceType </returns>
        public IEnumerable<IGrouping<object, IOrderItem>> GetOrderItemsByKind(IEnumerable<ResourceKind> kinds)
        {
            return GetOrderItemsByKind(kinds, OrderByNameFunc, GroupByResourceTypeFunc);
        }

        /// <summary>
        /// Gets all the order items that is kinds
        /// And ordered by sortfunction
        /// </summary>
        /// <param name="kinds">
        /// One or more <see cref="ResourceKind"/>
        /// Example ResourceKind.InviteeArticle </param>
        /// <param name="orderBy">Function for sorting the returned order items
        ///                       By default Name is used
        ///
        /// Example: (order item)=>orderItem.Name
        /// </param>
        /// <returns> List of IGrouping of IorderItem grouped by ResourceType </returns>
        public IEnumerable<IGrouping<object, IOrderItem>> GetOrderItemsByKind(IEnumerable<ResourceKind> kinds, Func<IOrderItem, string> orderBy)
        {
            return GetOrderItemsByKind(kinds, orderBy, GroupByResourceTypeFunc);
        }

        /// <summary>
        /// Gets all the order items that is kinds
        /// And grouped with GroupFuc
        /// </summary>
        /// <param name="kinds">
        /// One or more <see cref="ResourceKind"/>
        /// Example ResourceKind.InviteeArticle </param>
        /// <param name="groupBy">Function for grouping the returned order items
        ///                       By default ResourceType is used
        ///
        /// Example: (order item)=>orderItem.ResourceType
        /// </param>
        /// <returns> List of IGrouping</returns>
        public IEnumerable<IGrouping<object, IOrderItem>> GetOrderItemsByKind(IEnumerable<ResourceKind> kinds, Func<IOrderItem, object> groupBy)
        {
            return GetOrderItemsByKind(kinds, OrderByNameFunc, groupBy);
        }


        /// <summary>
        /// Gets all the orderItems that is kinds
        /// And ordered by sortfunction
        /// And grouped with GroupFuc
        /// </summary>
        /// <param name="kinds">
        /// One or more <see cref="ResourceKind"/>
        /// Example ResourceKind.KittingItem
        /// </param>
        /// <param name="orderBy">Function for sorting the returned order items
        ///                       By default Name is used
        ///
        /// Example: (order item)=>orderItem.Name
        /// </param>
        /// <param name="groupBy">Function for grouping the returned order items
        ///                       By default ResourceType is used
        ///
        /// Example: (order item)=>orderItem.ResourceType
        /// </param>
        /// <returns> List of IGrouping</returns>
        public IEnumerable<IGrouping<object, IOrderItem>> GetOrderItemsByKind(IEnumerable<ResourceKind> kinds, Func<IOrderItem, string> orderBy, Func<IOrderItem, object> groupBy)
        {
            if (Calculation == null)
            {
                throw new ArgumentNullException(nameof(Calculation));
            }
            if (Calculation.AllItems == null)
            {
                throw new ArgumentNullException(nameof(Calculation.AllItems));
            }
            if (kinds == null)
            {
                throw new ArgumentNullException(nameof(kinds));
            }
            if (orderBy == null)
            {
                throw new ArgumentNullException(nameof(orderBy));
            }
            if (groupBy == null)
            {
                throw new ArgumentNullException(nameof(groupBy));
            }

            IEnumerable<IResource> order = Calculation.AllItems.Select(r => r.Value).OfType<IResource>();

            if (kinds.All(r => r != ResourceKind.Undefined))
            {
                order = order.Where(r => kinds.Contains(r.Kind));
            }

            OrderItemsFilter orderItemsFilter = new OrderItemsFilter(Calculation);
            var resourceTags = orderItemsFilter.AddAllResourceTags(order);

            return orderItemsFilter.GetResourcesListCore(order, resourceTags).OrderBy(orderBy).GroupBy(groupBy);
        }


        /// <summary>
        /// Gets all the order items that contains the tags in selectedTags
        /// </summary>
        /// <param name="selectedTags">List of tags to filter by.</param>
        /// <param name="filterAction">Shows if items witch contains all tags or any tag from selectedTags should be returned.</param>
        /// <returns></returns>
        public IEnumerable<IGrouping<object, IOrderItem>> GetOrderItemsByTag(IEnumerable<Tag> selectedTags, FilterAction filterAction)
        {
            return GetOrderItemsByTag(selectedTags, filterAction, OrderByNameFunc, GroupByResourceTypeFunc);
        }

        /// <summary>
        /// Gets all the order items that contains the tags in selectedTags and Ordered by orderBy
        /// </summary>
        /// <param name="selectedTags">List of tags to filter by.</param>
        /// <param name="filterAction">Shows if items witch contains all tags or any tag from selectedTags should be returned.</param>
        /// <param name="orderBy">delegate function to order with</param>
        /// <returns></returns>
        public IEnumerable<IGrouping<object, IOrderItem>> GetOrderItemsByTag(IEnumerable<Tag> selectedTags, FilterAction filterAction, Func<IOrderItem, string> orderBy)
        {
            return GetOrderItemsByTag(selectedTags, filterAction, orderBy, GroupByResourceTypeFunc);
        }

        /// <summary>
        /// Gets all the order items that contains the tags in selectedTags and grouped with delegate groupBy
        /// </summary>
        /// <param name="selectedTags">List of tags to filter by.</param>
        /// <param name="filterAction">Shows if items witch contains all tags or any tag from selectedTags should be returned.</param>
        /// <param name="groupBy">delegate function to group with</param>
        /// <returns></returns>
        public IEnumerable<IGrouping<object, IOrderItem>> GetOrderItemsByTag(IEnumerable<Tag> selectedTags, FilterAction filterAction, Func<IOrderItem, object> groupBy)
        {
            return GetOrderItemsByTag(selectedTags, filterAction, OrderByNameFunc, groupBy);
        }

        /// <summary>
        /// Gets all the order items that contains the tags in selectedTags and both Ordered by orderBy and grouped with delegate groupBy
        /// </summary>
        /// <param name="selectedTags">List of tags to filter by.</param>
        /// <param name="filterAction">
        /// Shows if items witch contains all tags or any tag 
        /// from selectedTags should be returned.
        /// </param>
        /// <param name="orderBy">delegate function to order with</param>
        /// <param name="groupBy">delegate function to group with</param>
        /// <returns>List of IGrouping with selectedTags</returns>
        public IEnumerable<IGrouping<object, IOrderItem>> GetOrderItemsByTag(IEnumerable<Tag> selectedTags, FilterAction filterAction, Func<IOrderItem, string> orderBy, Func<IOrderItem, object> groupBy)
        {
            if (Calculation == null)
            {
                throw new ArgumentNullException(nameof(Calculation));
            }
            if (Calculation.AllItems == null)
            {
                throw new ArgumentNullException(nameof(Calculation.AllItems));
            }
            if (selectedTags == null)
            {
                throw new ArgumentNullException(nameof(selectedTags));
            }
            if (orderBy == null)
            {
                throw new ArgumentNullException(nameof(orderBy));
            }
            if (groupBy == null)
            {
                throw new ArgumentNullException(nameof(groupBy));
            }

            return new OrderItemsFilter(Calculation, filterAction).GetOrderItemsByTags(selectedTags).OrderBy(orderBy).GroupBy(groupBy);
        }


        public IEnumerable<IGrouping<object, IOrderItem>> GetOrderItemsByArticleNumber(String number)
        {
            return GetAllOrderItemsList()
                .Where(i => i.ProductNumber != null && i.ProductNumberHasvalue && i.ProductNumber.Contains(number)).OrderBy(OrderByNameFunc).GroupBy(GroupByResourceTypeFunc);
        }


        public IEnumerable<IGrouping<object, IOrderItem>> GetAllOrderItems()
        {
            return GetAllOrderItemsList().OrderBy(OrderByNameFunc).GroupBy(GroupByResourceTypeFunc);
        }

        private IEnumerable<IOrderItem> GetAllOrderItemsList()
        {
            return new OrderItemsFilter(Calculation).GetAllOrderItems();
        }

        public IEnumerable<IGrouping<object, IOrderItem>> GetOrderItemsByName(string searchedName)
        {
            return new OrderItemsFilter(Calculation).GetOrderItemsByName(searchedName).OrderBy(OrderByNameFunc).GroupBy(GroupByResourceTypeFunc);
        }

        public IEnumerable<IGrouping<object, IOrderItem>> GetOrderItemsByLevel(IEnumerable<string> level1Numbers, IEnumerable<string> level2Numbers, IEnumerable<string> level3Numbers, Func<IOrderItem, string> orderBy, Func<IOrderItem, object> groupBy)
        {
            if (Calculation == null)
            {
                throw new ArgumentNullException(nameof(Calculation));
            }
            if (Calculation.AllItems == null)
            {
                throw new ArgumentNullException(nameof(Calculation.AllItems));
            }
            if (orderBy == null)
            {
                throw new ArgumentNullException(nameof(orderBy));
            }
            if (groupBy == null)
            {
                throw new ArgumentNullException(nameof(groupBy));
            }

            return new OrderItemsFilter(Calculation).GetOrderItemsByLevels(level1Numbers, level2Numbers, level3Numbers).OrderBy(orderBy).GroupBy(groupBy);
        }

        public IEnumerable<IGrouping<object, IOrderItem>> GetOrderItemsByLevel(IEnumerable<string> level1Numbers, IEnumerable<string> level2Numbers, IEnumerable<string> level3Numbers)
        {
            return GetOrderItemsByLevel(level1Numbers, level2Numbers, level3Numbers, OrderByNameFunc, GroupByResourceTypeFunc);
        }

        public IEnumerable<IGrouping<object, IOrderItem>> GetOrderItemsByLevel(IEnumerable<string> level1Numbers, IEnumerable<string> level2Numbers, IEnumerable<string> level3Numbers, Func<IOrderItem, string> orderBy)
        {
            return GetOrderItemsByLevel(level1Numbers, level2Numbers, level3Numbers, orderBy, GroupByResourceTypeFunc);
        }

        public IEnumerable<IGrouping<object, IOrderItem>> GetOrderItemsByLevel(IEnumerable<string> level1Numbers, IEnumerable<string> level2Numbers, IEnumerable<string> level3Numbers, Func<IOrderItem, object> groupBy)
        {
            return GetOrderItemsByLevel(level1Numbers, level2Numbers, level3Numbers, OrderByNameFunc, groupBy);
        }


        private static string OrderByNameFunc(IOrderItem arg)
        {
            return arg.Name;
        }

        private static object GroupByResourceTypeFunc(IOrderItem arg)
        {
            return arg.ResourceType;
        }
    }
}
