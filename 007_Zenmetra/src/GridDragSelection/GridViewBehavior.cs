/*
 * Lets the user select a run of grid rows by pressing the left button on a row and dragging across
 * others. The mouse and editor handlers go onto the TableView when the grid loads and come off
 * again on detach. The involved flag marks a press in progress, and recordHandle holds the row
 * that was pressed; each move over a row selects from that row to the one under the pointer.
 * Releasing the button, leaving the view or opening a cell editor clears the flag and ends the
 * drag.
 */
using System.Runtime.CompilerServices;
using Zenmetra.Controls;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using DevExpress.Xpf.Grid;
namespace GridDragSelection
{
	internal class GridViewBehavior : Behavior<GridControl>
	{
		private bool involved;

		/// <summary>
		/// Anchor row handle for the drag; -1 means no anchor yet, and OnMouseMove ignores all
		/// movement until a press on a row sets it.
		/// </summary>
		private int recordHandle;

		public GridControl Grid
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return AssociatedObject;
			}
		}

		public TableView View
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Casts the grid's view, so a view of any other type throws InvalidCastException
				// here and in every handler that reads View.
				return (TableView)Grid.View;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnAttached()
		{
			base.OnAttached();
			AssociatedObject.Loaded += OnGridLoaded;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnDetaching()
		{
			// Removing a handler that was never added does nothing, so these lines do not fail
			// when the behavior detaches before Loaded has fired.
			AssociatedObject.Loaded -= OnGridLoaded;
			View.MouseLeftButtonDown -= OnMouseLeftButtonDown;
			View.MouseMove -= OnMouseMove;
			View.MouseLeave -= OnMouseLeave;
			View.MouseLeftButtonUp -= OnMouseLeftButtonUp;
			View.ShowingEditor -= OnShowingEditor;
			base.OnDetaching();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnGridLoaded(object c, RoutedEventArgs d)
		{
			View.MouseLeftButtonDown += OnMouseLeftButtonDown;
			View.MouseMove += OnMouseMove;
			View.MouseLeave += OnMouseLeave;
			View.MouseLeftButtonUp += OnMouseLeftButtonUp;
			View.ShowingEditor += OnShowingEditor;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnShowingEditor(object c, ShowingEditorEventArgs d)
		{
			involved = false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnMouseLeftButtonDown(object c, MouseButtonEventArgs d)
		{
			involved = true;
			var hitInfo = View.CalcHitInfo(d.OriginalSource as DependencyObject);
			bool inRow = hitInfo.InRow || hitInfo.InRowCell;
			if (inRow)
			{
				recordHandle = hitInfo.RowHandle;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnMouseMove(object c, MouseEventArgs d)
		{
			if (!involved || recordHandle <= -1)
			{
				return;
			}
			var hitInfo = View.CalcHitInfo(d.OriginalSource as DependencyObject);
			bool inRow = hitInfo.InRow || hitInfo.InRowCell;
			if (inRow)
			{
				// With the anchor at row 3, moving over row 7 calls SelectRange(3, 7), and moving
				// back over row 5 then calls SelectRange(3, 5).
				Grid.SelectRange(recordHandle, hitInfo.RowHandle);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnMouseLeftButtonUp(object c, MouseButtonEventArgs d)
		{
			involved = false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnMouseLeave(object c, MouseEventArgs d)
		{
			involved = false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public GridViewBehavior()
		{
			involved = false;
			recordHandle = -1;
		}
	}
}
