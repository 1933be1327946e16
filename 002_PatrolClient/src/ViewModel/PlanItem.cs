/*
 * Wraps a Plan with a bindable IsSelect flag so plans can be checked on and off in a list.
 */
using Microsoft.Practices.Prism.Mvvm;
using PatrolModel.Setting;

namespace PatrolClient.ViewModel
{
    public class PlanItem : BindableBase
    {
        private bool isSelect;

        public Plan Plan { get; set; }
        public bool IsSelect { get { return isSelect; } set { SetProperty(ref isSelect, value); } }
        public PlanItem()
        {
        }
    }
}
