/*
 * Wraps one data item with a bindable show flag that starts true. Only IsShow raises change
 * notifications; replacing Data does not.
 */
using Microsoft.Practices.Prism.Mvvm;
using PatrolModel.App;
using PatrolModel.Extension;
using System.Windows;
using Microsoft.Practices.Prism.Commands;

namespace PatrolClient.ViewModel
{
    public class ItemViewModel<T> : BindableBase where T:class
    {
        private bool _IsShow;
        public bool IsShow { get { return _IsShow; } set { SetProperty(ref _IsShow, value); } }
        public T Data { get; set; }

        public ItemViewModel(T data)
        {
            Data = data;
            IsShow = true;
        }
    }
}
