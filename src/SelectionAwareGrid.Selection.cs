using System;
using System.Drawing;
using System.Windows.Forms;
using VelleNix;

public sealed partial class SelectionAwareGrid
{
    private bool _restorePending;

    /// <summary>
    /// Keeps the vertical scroll bar disabled while every row fits
    /// </summary>
    private void VerticalScrollBar_VisibleChanged(object sender, EventArgs e)
    {
        bool needed = VerticalScrollBar.Visible && DisplayedRowCount(false) < RowCount;
        if (VerticalScrollBar.Enabled != needed)
            VerticalScrollBar.Enabled = needed;
    }

    private void VerticalScrollBar_EnabledChanged(object sender, EventArgs e)
    {
        VerticalScrollBar_VisibleChanged(sender, e);
    }

    /// <summary>
    /// The serial number of the logger a row shows, 0 when it shows none
    /// </summary>
    private static ulong GetSerialNumber(DataGridViewRow row)
    {
        MiWiDevice device = row.DataBoundItem as MiWiDevice;
        ulong serialNumber;
        if (device == null || !ulong.TryParse(device.SerialNumber, out serialNumber))
            return 0;
        return serialNumber;
    }

    /// <summary>
    /// Paints the row of an offline logger gray; returns whether it is gray
    /// </summary>
    private static bool PaintGray(DataGridViewRow row)
    {
        MiWiDevice device = row.DataBoundItem as MiWiDevice;
        bool offline = device != null && device.OnlineStatus == enumDeviceOnlineStatus.Offline;
        Color color = offline ? Color.Gray : Color.Empty;
        if (row.DefaultCellStyle.BackColor != color)
            row.DefaultCellStyle.BackColor = color;
        return offline;
    }

    /// <summary>
    /// Remembers the selected loggers by serial number
    /// </summary>
    private void StoreSelection()
    {
        _selectedSerialNumbers.Clear();
        foreach (DataGridViewRow row in SelectedRows)
            _selectedSerialNumbers.Add(GetSerialNumber(row));
    }

    /// <summary>
    /// Puts the remembered selection back. Rows that are not to be selected (gray ones too) are
    /// deselected at once; the remembered ones are selected again once the grid is done changing:
    /// Mono reports a row it is about to remove as deselected while the row is still there, and a
    /// row selected again then stays in the grid's selection after it is gone
    /// </summary>
    private void RestoreSelection()
    {
        ApplySelection(!IsHandleCreated);
        if (IsHandleCreated && !_restorePending && !Disposing && !IsDisposed)
        {
            _restorePending = true;
            BeginInvoke(new MethodInvoker(() =>
            {
                _restorePending = false;
                if (!IsDisposed)
                    ApplySelection(true);
            }));
        }
    }

    /// <summary>
    /// Deselects the rows that are not remembered and, if asked, selects those that are
    /// </summary>
    private void ApplySelection(bool select)
    {
        _suspendSelectionTracking = true;
        try
        {
            foreach (DataGridViewRow row in Rows)
            {
                bool selected = !PaintGray(row) && _selectedSerialNumbers.Contains(GetSerialNumber(row));
                if (row.Selected != selected && (select || !selected))
                    row.Selected = selected;
            }
        }
        finally
        {
            _suspendSelectionTracking = false;
        }
    }

    private void RaiseMouseSelection(MouseEventArgs e)
    {
        if (_mouseSelectionHandler != null)
            _mouseSelectionHandler(this, e, _lastHitTest, _lastMouseLocation);
    }

    /// <summary>
    /// Adds a handler for a right click on the grid
    /// </summary>
    public void AddMouseSelectionHandler(MouseSelectionHandler handler)
    {
        _mouseSelectionHandler += handler;
    }

    /// <summary>
    /// Brings the rows in line with the list: offline loggers gray and unselected, the rest
    /// selected as remembered
    /// </summary>
    public void UpdateSelection()
    {
        ApplySelection(true);
        StoreSelection();
    }

    /// <summary>
    /// Forgets the selection and scrolls back to the first row
    /// </summary>
    public void ResetView()
    {
        _selectedSerialNumbers.Clear();
        RestoreSelection();
        if (Rows.Count > 0)
            FirstDisplayedScrollingRowIndex = 0;
        Invalidate();
    }
}
