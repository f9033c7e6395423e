/*
 * An element item, passed to the base class as item type 'E', that adds U-value and fire-class
 * fields with change notification and lists the posts reached through its outgoing edges. It has
 * no milestone, and adding or removing posts through IElement is rejected.
 */
using Qualeria.Calculation.Common.Extensions;
using Qualeria.Calculation.Common.Interfaces;
using Newtonsoft.Json;

namespace Qualeria.Calculation.Common.Fast.DTOs
{
    public class FastElement : FastItemWithNumber, IElement
    {
        private double? _uValue;

        public double? UValue
        {
            get { return _uValue; }
            set
            {
                _uValue = value;
                SendPropertyChanged(nameof(UValue));
            }
        }

        private string _fireClass;

        public string FireClass
        {
            get => _fireClass;
            set
            {
                _fireClass = value;
                SendPropertyChanged(nameof(FireClass));
            }
        }

        public bool HaveMilestone => false;

        public string MilestoneName => null;

        public FastElement() : base('E')
        {
        }

        [JsonIgnore]
        public IEnumerable<IPost> Posts
        {
            // Evaluated again on each enumeration: outgoing edges whose target is a post are
            // filtered, mapped to their targets and cast to IPost.
            get => OutEdges
                .Where(e => e.Target.IsPost())
                .Select(i => i.Target)
                .Cast<IPost>();
        }

        ICalculationEdge IElement.AddPost(IPost post, double quantity)
        {
            // Callers going through IElement get NotSupportedException here, so posts can only
            // change through the graph edges.
            throw new NotSupportedException("FastElement does not support direct post mutation.");
        }

        void IElement.Remove(IPost post)
        {
            throw new NotSupportedException("FastElement does not support direct post mutation.");
        }
    }
}
