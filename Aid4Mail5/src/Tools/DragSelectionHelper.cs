/*
 * Lets a ListBox select items by dragging with the left button held down. Turning the enabled
 * attached property on for a ListBox switches it to multiple selection, stores it in the static
 * ListBox property and hooks its mouse events. A left press outside the scroll area sets
 * IsDragClickStarted on that list box, which clears the current selection, and the button release
 * resets the flag. While the flag is set, any ListBoxItem whose IsDragSelecting turns true is
 * added to the stored list box's selection. Only one list box is tracked at a time, the last one
 * enabled.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls.Primitives;

namespace Aid4Mail5.Tools {

public class DragSelectionHelper : DependencyObject
{
		/// <summary>
		/// Shared by every handler below, whichever list box raised the event; disabling any list
		/// box sets it to null.
		/// </summary>
		public static ListBox ListBox { get; private set; }

		public static readonly DependencyProperty IsDragSelectionEnabledProperty = DependencyProperty.RegisterAttached("IsDragSelectingEnabled",
			typeof(bool), typeof(DragSelectionHelper), new UIPropertyMetadata(false, IsDragSelectingEnabledPropertyChanged));

		public static bool GetIsDragSelectionEnabled(DependencyObject obj)
		{
			return (bool)obj.GetValue(IsDragSelectionEnabledProperty);
		}
		public static void SetIsDragSelectionEnabled(DependencyObject obj, bool value)
		{
			obj.SetValue(IsDragSelectionEnabledProperty, value);
		}
		public static void IsDragSelectingEnabledPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			ListBox lb = o as ListBox;
			if (GetIsDragSelectionEnabled(lb))
			{
				lb.SelectionMode = SelectionMode.Multiple;
				ListBox = lb;
				lb.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(listBox_PreviewMouseLeftButtonDown);
            lb.PreviewMouseRightButtonDown += new System.Windows.Input.MouseButtonEventHandler(listBox_PreviewMouseRightButtonDown);
            lb.MouseLeftButtonUp += new MouseButtonEventHandler(listBox_MouseLeftButtonUp);
			}
			else
			{
				lb.SelectionMode = SelectionMode.Single;
				ListBox = null;
				// Removing with a new delegate works because delegates to the same static method
				// compare equal.
				lb.PreviewMouseLeftButtonDown -= new MouseButtonEventHandler(listBox_PreviewMouseLeftButtonDown);
				lb.PreviewMouseRightButtonDown -= new MouseButtonEventHandler(listBox_PreviewMouseRightButtonDown);
				lb.MouseLeftButtonUp -= new MouseButtonEventHandler(listBox_MouseLeftButtonUp);
			}
		}

		private static void listBox_PreviewMouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
			// Marking the right press handled keeps it from reaching the list box, so a right
			// click never changes the selection.
			e.Handled = true;
		}

		private static void listBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
			object originalSource = e.OriginalSource;
			// A press on the ScrollViewer itself or inside a ScrollBar does not start a drag, so
			// scrolling keeps the selection.
			if (!originalSource.GetType().Equals(typeof(ScrollViewer)) && FindVisualParent<ScrollBar>(originalSource as DependencyObject) == null)
			{
				SetIsDragClickStarted(ListBox, true);
			}
		}
		/// <summary>
		/// Starts at the parent of obj, not obj, and matches the exact type only, so a subclass of
		/// parentItem is skipped; returns null at the root.
		/// </summary>
		private static parentItem FindVisualParent<parentItem>(DependencyObject obj) where parentItem : DependencyObject
		{
			DependencyObject parentObject = VisualTreeHelper.GetParent(obj);
			while (parentObject != null && !parentObject.GetType().Equals(typeof(parentItem)))
			{
				parentObject = VisualTreeHelper.GetParent(parentObject);
			}
			return parentObject as parentItem;
		}
		private static void listBox_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			SetIsDragClickStarted(ListBox, false);
		}

		public static readonly DependencyProperty IsDragSelectingProperty = DependencyProperty.RegisterAttached("IsDragSelecting",
			typeof(bool), typeof(DragSelectionHelper), new UIPropertyMetadata(false, IsDragSelectingPropertyChanged));

		public static bool GetIsDragSelecting(DependencyObject obj)
		{
			return (bool)obj.GetValue(IsDragSelectingProperty);
		}
		public static void SetIsDragSelecting(DependencyObject obj, bool value)
		{
			obj.SetValue(IsDragSelectingProperty, value);
		}
		public static void IsDragSelectingPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			ListBoxItem lbItem = o as ListBoxItem;
			// Items only join the selection while a drag is in progress; turning IsDragSelecting
			// false never removes them.
			if (GetIsDragClickStarted(ListBox) && GetIsDragSelecting(lbItem))
			{
				ListBox.SelectedItems.Add(lbItem);
			}
		}

		public static readonly DependencyProperty IsDragClickStartedProperty = DependencyProperty.RegisterAttached("IsDragClickStarted",
			typeof(bool), typeof(DragSelectionHelper), new UIPropertyMetadata(false, IsDragClickStartedPropertyChanged));

		public static bool GetIsDragClickStarted(DependencyObject obj)
		{
			return (bool)obj.GetValue(IsDragClickStartedProperty);
		}
		public static void SetIsDragClickStarted(DependencyObject obj, bool value)
		{
			obj.SetValue(IsDragClickStartedProperty, value);
		}
		public static void IsDragClickStartedPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			// Runs on every change, but clears only on the switch to true, so each new drag starts
			// from an empty selection.
			if (GetIsDragClickStarted(ListBox))
			{
				ListBox.SelectedItems.Clear();
			}
		}
}
}
