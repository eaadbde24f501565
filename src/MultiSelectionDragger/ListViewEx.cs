/*
 * Keeps a multi-item selection when the user presses on a row that is already selected, so a drag
 * can start from that row. The list creates its own item containers. On mouse-down these hold back
 * the normal selection change, and on mouse-up they replay it only if the pointer never left the
 * row.
 */
namespace MultiSelectionDragger {
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Contract matches ListView but there's an extra private class that's provided - ListViewItemEx
    /// Why? Cause we need to override the ListViewItem and I think overriding the ListView and returning the correct container override is a bit overkill.
    /// </summary>
    public class ListViewEx : ListView {
        protected override System.Windows.DependencyObject GetContainerForItemOverride() {
            return new ListViewItemEx();
        }

        private class ListViewItemEx : ListViewItem {
            /// <summary>
            /// This is true only between a single click on a selected row and the matching release
            /// or leave.
            /// </summary>
            private bool _deferSelection = false;

            protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e) {
                if (e.ClickCount == 1 && this.IsSelected) {
                    this._deferSelection = true; //user may be trying to drag the current selection                 
                } else {
                    base.OnMouseLeftButtonDown(e);
                }
            }

            protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e) {
                if (this._deferSelection) {
                    try {
                        // The held-back press is replayed on release, so a plain click without a
                        // drag still reduces the selection to this row as usual. The finally block
                        // clears the flag even if that call throws.
                        base.OnMouseLeftButtonDown(e);
                    } finally {
                        this._deferSelection = false;
                    }
                }
                base.OnMouseLeftButtonUp(e);
            }

            protected override void OnMouseLeave(MouseEventArgs e) {
                // Once the pointer leaves the row, as it does in a drag, the held-back press is
                // dropped and the whole group stays selected.
                this._deferSelection = false;
                base.OnMouseLeave(e);
            }
        }
    }
}
