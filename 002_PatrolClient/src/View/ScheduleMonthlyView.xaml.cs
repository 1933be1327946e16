/*
 * Calendar view for choosing schedule dates month by month that keeps a Telerik calendar and
 * ScheduleMonthlyViewModel in step. The view model's dates seed the calendar on load, and every
 * selection or month change is pushed back to it.
 */
using PatrolClient.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls.Calendar;

namespace PatrolClient.View
{
    /// <summary>
    /// Interaction logic for ScheduleMonthlyView.xaml
    /// </summary>
    public partial class ScheduleMonthlyView : UserControl
    {
        private ScheduleMonthlyViewModel ViewModel => this.DataContext as ScheduleMonthlyViewModel;

        public ScheduleMonthlyView()
        {
            InitializeComponent();

            // 设置日历控件的显示范围
            Calendar.DisplayDateStart = DateTime.Now.AddYears(-1);
            // The calendar can be browsed one year back and one year forward from construction
            // time, but only dates from now up to a year ahead can be picked.
            Calendar.DisplayDateEnd = DateTime.Now.AddYears(1);

            // 限制可选日期范围：从今天开始到1年后
            Calendar.SelectableDateStart = DateTime.Now;
            Calendar.SelectableDateEnd = DateTime.Now.AddYears(1);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // 初始化日历选中状态
            if (ViewModel?.SelectedDates != null)
            {
                foreach (DateTime date in ViewModel.SelectedDates)
                {
                    Calendar.SelectedDates.Add(date);
                }
            }

            // Tells the view model which month is shown at start. Every call uses ?. so nothing
            // happens while the DataContext is not a ScheduleMonthlyViewModel.
            ViewModel?.UpdateSelectedMonth(DateTime.Now);
        }

        private void Calendar_DisplayDateChanged(object sender, CalendarDateChangedEventArgs e)
        {
            if (e.AddedDate != null)
            {
                ViewModel?.UpdateSelectedMonth(e.AddedDate.Value);
            }
        }

        private void Calendar_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ViewModel?.UpdateSelectedDatesFromUI(Calendar.SelectedDates);
            // The display month is resent after each selection, so the month the view model tracks
            // matches the page the user clicked on.
            ViewModel?.UpdateSelectedMonth(Calendar.DisplayDate);
        }
    }
}
