using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace MBusTerminal.Models
{
    /// <summary>
    /// The selection of slave data sets as the grid edits them. An ended edit of any item is
    /// passed on through ItemEndEdit; edits and removals mark the collection as changed, loading
    /// does not.
    /// </summary>
    public class SLSELDataCollectionEditable : ObservableCollection<SLSELData>
    {
        public event ItemEndEditEventHandler ItemEndEdit;

        public bool HasNewData { get; set; }

        public bool HasChanges { get; private set; }

        public int NextSOSID
        {
            get
            {
                int id;
                return this.Select(d => int.TryParse(d.SOSID, out id) ? id : 0).DefaultIfEmpty(0).Max() + 1;
            }
        }

        protected override void InsertItem(int index, SLSELData item)
        {
            base.InsertItem(index, item);
            item.ItemEndEdit += itemEndEdit;
        }

        protected override void RemoveItem(int index)
        {
            this[index].ItemEndEdit -= itemEndEdit;
            base.RemoveItem(index);
            HasChanges = true;
            // A new row that the grid cancels is removed again; no later edit may add it.
            HasNewData = false;
        }

        private void itemEndEdit(IEditableObject sender)
        {
            HasChanges = true;
            ItemEndEdit?.Invoke(sender);
        }
    }
}
