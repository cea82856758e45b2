/*
 * A ListView that scrolls its last item into view whenever the items change, which keeps log-style
 * lists showing the newest entry.
 */
using System.Collections.Specialized;
using System.Windows.Controls;

namespace Ralvenor.Library.MVVM
{
	public class TraceListView : ListView
	{
		protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
		{
			base.OnItemsChanged(e);
			if (this.Items.Count > 0)
				this.ScrollIntoView(this.Items[this.Items.Count - 1]);
		}
	}
}
