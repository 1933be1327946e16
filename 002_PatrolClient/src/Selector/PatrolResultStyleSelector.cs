/*
 * Styles a patrol result row as on duty when it has a patrol time and as missed otherwise.
 */
using PatrolClient.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace PatrolClient.Selector
{
    class PatrolResultStyleSelector : StyleSelector
    {
        public Style OnDutyStyle { get; set; }
        public Style MissDutyStyle { get; set; }

        public override Style SelectStyle(object item, DependencyObject container)
        {
            if (item is ResultItem ri)
            {
                // A null PatrolTime marks the point as missed.
                if (ri.PatrolTime != null)
                {
                    return this.OnDutyStyle;
                }
                else
                {
                    return this.MissDutyStyle;
                }
            }

            // Any item that is not a ResultItem also gets the missed style.
            return MissDutyStyle;
        }
    }
}
