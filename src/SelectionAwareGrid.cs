/*
 * A DataGridView that records the rows the user selected and restores that selection after changes
 * made by code or by sorting. Mouse and key overrides set _selectionByUser or _leftMouseDown;
 * OnSelectionChanged then calls StoreSelection for user changes and RestoreSelection for any
 * other. Gray rows cannot be newly selected, and a right-button release goes to
 * RaiseMouseSelection.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

public sealed partial class SelectionAwareGrid : DataGridView
{
    private bool _selectionByUser;
    private bool _leftMouseDown;
    private bool _suspendSelectionTracking;
    private HitTestInfo _lastHitTest;
    private Point _lastMouseLocation;
    private MouseSelectionHandler _mouseSelectionHandler;
    private List<ulong> _selectedSerialNumbers = new List<ulong>();

    public SelectionAwareGrid()
    {
        InitializeComponent();
        // The vertical scroll bar starts visible but disabled; the handlers hooked here follow
        // later changes to either state and are unhooked in Dispose.
        VerticalScrollBar.Enabled = false;
        VerticalScrollBar.Visible = true;
        VerticalScrollBar.VisibleChanged += VerticalScrollBar_VisibleChanged;
        VerticalScrollBar.EnabledChanged += VerticalScrollBar_EnabledChanged;
        SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
    }

    protected override void OnDataError(bool displayErrorDialogIfNoHandler, DataGridViewDataErrorEventArgs e)
    {
        // Both the default error dialog and the rethrow are turned off, so bad cell values are
        // swallowed unless a DataError handler acts.
        displayErrorDialogIfNoHandler = false;
        e.ThrowException = false;
        base.OnDataError(displayErrorDialogIfNoHandler, e);
    }

    protected override void SetSelectedRowCore(int rowIndex, bool selected)
    {
        // An unselected gray row is refused; a gray row that is already selected still passes, so
        // it can be deselected.
        if (Rows[rowIndex].DefaultCellStyle.BackColor != Color.Gray || Rows[rowIndex].Selected)
        {
            base.SetSelectedRowCore(rowIndex, selected);
        }
    }

    protected override void Dispose(bool disposing)
    {
        VerticalScrollBar.VisibleChanged -= VerticalScrollBar_VisibleChanged;
        VerticalScrollBar.EnabledChanged -= VerticalScrollBar_EnabledChanged;
        base.Dispose(disposing);
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
        Point location = PointToClient(Cursor.Position);
        HitTestInfo hit = HitTest(location.X, location.Y);
        _lastMouseLocation = location;
        _lastHitTest = hit;

        if (hit.RowIndex < 0)
        {
            if (hit.Type == DataGridViewHitTestType.ColumnHeader)
            {
                base.OnMouseDown(e);
                return;
            }
            // A click on no row, other than on a column header, clears both the stored serial
            // numbers and the visible selection.
            _selectedSerialNumbers.Clear();
            ClearSelection();
        }
        else if (Rows[hit.RowIndex].DefaultCellStyle.BackColor != Color.Gray)
        {
            _selectionByUser = true;
            if (e.Button == MouseButtons.Left)
            {
                _leftMouseDown = true;
            }
            else if (e.Button == MouseButtons.Right && !Rows[hit.RowIndex].Selected)
            {
                // A right click on an unselected row makes it current and selected; this needs at
                // least two columns, as it uses column index 1.
                CurrentCell = this[1, hit.RowIndex];
                if (!Rows[hit.RowIndex].Selected)
                {
                    _selectionByUser = true;
                    Rows[hit.RowIndex].Selected = true;
                }
            }
        }
        // Mono's grid selects the row under a right click as under a left one; .NET leaves the
        // right click to the code above.
        if (e.Button != MouseButtons.Right)
            base.OnMouseDown(e);
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        int key = e.KeyValue;
        Keys modifiers = e.Modifiers;
        if (((modifiers == Keys.None || modifiers == Keys.Shift || modifiers == Keys.Control) &&
             (key == (int)Keys.PageUp || key == (int)Keys.PageDown || key == (int)Keys.Up || key == (int)Keys.Down)) ||
            (modifiers == Keys.Control && key == (int)Keys.A))
        {
            // Only these navigation keys and Ctrl+A count as user selection; other keys leave the
            // flag as it was.
            _selectionByUser = true;
        }
        base.OnKeyDown(e);
    }

    protected override void OnSelectionChanged(EventArgs e)
    {
        if (_suspendSelectionTracking)
        {
            base.OnSelectionChanged(e);
            return;
        }

        // _leftMouseDown stays set for the whole drag, so each change during it is stored, while
        // _selectionByUser covers one change and is cleared just below.
        if (_selectionByUser || _leftMouseDown)
        {
            StoreSelection();
        }
        else
        {
            RestoreSelection();
        }
        _selectionByUser = false;
        base.OnSelectionChanged(e);
    }

    protected override void OnSorted(EventArgs e)
    {
        // RestoreSelection runs before and after the base sort handling, so rows keep their
        // selection once they move.
        RestoreSelection();
        base.OnSorted(e);
        RestoreSelection();
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
        // This grid has not seen a mouse-down yet, so the release is dropped without reaching the
        // base class.
        if (_lastHitTest == null)
        {
            return;
        }

        if (CurrentCell != null && CurrentCell.IsInEditMode)
        {
            if (e.Button == MouseButtons.Left)
                _leftMouseDown = false;
            base.OnMouseUp(e);
            return;
        }

        _selectionByUser = false;
        if (e.Button == MouseButtons.Left)
        {
            _leftMouseDown = false;
        }
        else if (e.Button == MouseButtons.Right)
        {
            RaiseMouseSelection(e);
        }
        base.OnMouseUp(e);
    }

    public delegate void MouseSelectionHandler(object sender, MouseEventArgs e, HitTestInfo hitTest, Point location);
}
