/*
 * Picks the weekly or monthly template for a plan item by the plan's schedule type.
 */
using PatrolClient.ViewModel;
using PatrolModel.Setting;
using System.Windows;
using System.Windows.Controls;

namespace PatrolClient.Selector
{
    class PlanScheduleTemplateSelector : DataTemplateSelector
    {
        public DataTemplate WeeklyTemplate { get; set; }
        public DataTemplate MonthlyTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is ItemViewModel<Plan> itemVm)
            {
                var data = itemVm.Data;
                if (data != null)
                {
                    // Schedule type 1 maps to weekly and 2 to monthly; any other value gets null,
                    // so no template is chosen.
                    switch (data.ScheduleType)
                    {
                        case Plan.TYPE_WEEKLY:
                            return this.WeeklyTemplate;
                        case Plan.TYPE_MONTHLY:
                            return this.MonthlyTemplate;
                        default:
                            return null;
                    }
                }
            }

            // Items that are not plan view models, or carry no data, fall back to the weekly
            // template rather than null, unlike unknown schedule types.
            return this.WeeklyTemplate;
        }
    }
}
