/*
 * Pairs a marker entity with the element chosen for it, exposing that element's name and a label
 * made of NameWys followed by a colon.
 */
using evsaNor.Repository.Entities;

namespace landavik.Common.Models
{
    public class TransactionsMarker : MarkerEntity
    {
        public TransactionsMarker() : base()
        { }
        public TransactionsMarker(TransactionsMarker other) : base(other)
        { }

        public TransactionsMarker(MarkerEntity otherBase) : base(otherBase)
        { }

        public MarkerElemEntity MarkerElem { get; set; }
        public string SelectedMarkerElemValue
        {
            get
            {
                // Returns an empty string, not null, when no element is chosen.
                if (MarkerElem == null)
                    return string.Empty;
                return MarkerElem.Name;
            }
        }
        public string LabelName
        {
            get
            {
                // A NameWys of "Size" gives "Size:".
                return $"{NameWys}:";
            }
        }
    }
}
