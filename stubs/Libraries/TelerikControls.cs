/*
 * Stands in for Telerik UI for WPF, the other controls: each is the WPF control of the same kind.
 * RadCalendar is a Calendar with a selectable date range and Telerik's selection modes (in Multiple a
 * click adds or removes one day),
 * RadDateTimePicker a DatePicker with a nullable SelectedValue, RadWatermarkTextBox a TextBox that
 * shows WatermarkContent while empty.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using Telerik.Windows.Controls.Calendar;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls.Calendar")]

namespace Telerik.Windows.Controls.Calendar
{
    public enum DateSelectionMode { Single, Multiple, Extended }
}

namespace Telerik.Windows.Controls
{
    public class RadTabItem : TabItem { }

    public class RadComboBox : ComboBox { }

    public class RadListBox : ListBox { }

    public class RadTreeView : TreeView { }

    public class RadCalendar : System.Windows.Controls.Calendar
    {
        public static readonly DependencyProperty SelectableDateStartProperty = DependencyProperty.Register(
            "SelectableDateStart", typeof(DateTime?), typeof(RadCalendar), new PropertyMetadata(null));
        public static readonly DependencyProperty SelectableDateEndProperty = DependencyProperty.Register(
            "SelectableDateEnd", typeof(DateTime?), typeof(RadCalendar), new PropertyMetadata(null));
        public static new readonly DependencyProperty SelectionModeProperty = DependencyProperty.Register(
            "SelectionMode", typeof(DateSelectionMode), typeof(RadCalendar), new PropertyMetadata(DateSelectionMode.Single,
                (d, e) => ((System.Windows.Controls.Calendar)d).SelectionMode =
                    (DateSelectionMode)e.NewValue == DateSelectionMode.Single ? CalendarSelectionMode.SingleDate : CalendarSelectionMode.MultipleRange));

        /// <summary>First day the user may pick; earlier days stay shown but cannot be clicked.</summary>
        public DateTime? SelectableDateStart
        {
            get { return (DateTime?)GetValue(SelectableDateStartProperty); }
            set { SetValue(SelectableDateStartProperty, value); }
        }

        public DateTime? SelectableDateEnd
        {
            get { return (DateTime?)GetValue(SelectableDateEndProperty); }
            set { SetValue(SelectableDateEndProperty, value); }
        }

        /// <summary>Single picks one day; Multiple and Extended pick several.</summary>
        public new DateSelectionMode SelectionMode
        {
            get { return (DateSelectionMode)GetValue(SelectionModeProperty); }
            set { SetValue(SelectionModeProperty, value); }
        }

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged
        {
            add { SelectedDatesChanged += value; }
            remove { SelectedDatesChanged -= value; }
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Clicks on days outside the selectable range are dropped; dates set from code are kept.
            for (var v = e.OriginalSource as DependencyObject; v != null && v != this; v = VisualTreeHelper.GetParent(v))
            {
                if (v is CalendarDayButton button && button.DataContext is DateTime day &&
                    (day.Date < SelectableDateStart?.Date || day.Date > SelectableDateEnd?.Date))
                {
                    e.Handled = true;
                    return;
                }
                // Multiple: a click adds or removes that one day and keeps the others (a Calendar in range mode would replace them all).
                if (v is CalendarDayButton dayButton && dayButton.DataContext is DateTime date && SelectionMode == DateSelectionMode.Multiple)
                {
                    if (!SelectedDates.Remove(date.Date)) SelectedDates.Add(date.Date);
                    e.Handled = true;
                    return;
                }
                if (!(v is Visual)) break;
            }
            base.OnPreviewMouseLeftButtonDown(e);
        }
    }

    public class RadDateTimePicker : DatePicker
    {
        public static readonly DependencyProperty SelectedValueProperty = DependencyProperty.Register(
            "SelectedValue", typeof(DateTime?), typeof(RadDateTimePicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((RadDateTimePicker)d).SelectedDate = ((DateTime?)e.NewValue)?.Date));

        public RadDateTimePicker()
        {
            // A day picked in the calendar keeps the time of day of the previous value.
            SelectedDateChanged += (s, e) =>
            {
                DateTime? date = SelectedDate;
                DateTime? old = SelectedValue;
                if (date?.Date != old?.Date)
                    SelectedValue = date == null ? (DateTime?)null : date.Value.Date + (old?.TimeOfDay ?? TimeSpan.Zero);
            };
        }

        public DateTime? SelectedValue
        {
            get { return (DateTime?)GetValue(SelectedValueProperty); }
            set { SetValue(SelectedValueProperty, value); }
        }
    }

    public class RadWatermarkTextBox : TextBox
    {
        public static readonly DependencyProperty WatermarkContentProperty = DependencyProperty.Register(
            "WatermarkContent", typeof(object), typeof(RadWatermarkTextBox), new PropertyMetadata(null, (d, e) => ((RadWatermarkTextBox)d).UpdateWatermark()));

        private WatermarkAdorner adorner;

        public RadWatermarkTextBox()
        {
            Loaded += (s, e) => UpdateWatermark();
            TextChanged += (s, e) => UpdateWatermark();
        }

        /// <summary>Shown in grey while the box is empty.</summary>
        public object WatermarkContent
        {
            get { return GetValue(WatermarkContentProperty); }
            set { SetValue(WatermarkContentProperty, value); }
        }

        private void UpdateWatermark()
        {
            if (adorner == null)
            {
                AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
                if (layer == null) return;
                layer.Add(adorner = new WatermarkAdorner(this));
            }
            adorner.InvalidateVisual();
        }

        private class WatermarkAdorner : Adorner
        {
            public WatermarkAdorner(RadWatermarkTextBox box) : base(box) { IsHitTestVisible = false; }

            protected override void OnRender(DrawingContext dc)
            {
                var box = (RadWatermarkTextBox)AdornedElement;
                if (!string.IsNullOrEmpty(box.Text) || box.WatermarkContent == null) return;
                var text = new FormattedText(box.WatermarkContent.ToString(), CultureInfo.CurrentUICulture, box.FlowDirection,
                    new Typeface(box.FontFamily, box.FontStyle, box.FontWeight, box.FontStretch), box.FontSize, Brushes.Gray,
                    VisualTreeHelper.GetDpi(box).PixelsPerDip);
                dc.DrawText(text, new Point(box.Padding.Left + box.BorderThickness.Left + 3, (box.ActualHeight - text.Height) / 2));
            }
        }
    }
}
