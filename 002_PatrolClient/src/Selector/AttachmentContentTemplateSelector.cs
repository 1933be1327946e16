/*
 * Chooses the data template for an attachment item: a failed item gets the error template, and any
 * other item gets the template that matches its attachment type, from the four template properties
 * set on the selector.
 */
using PatrolClient.ViewModel.Custom;
using PatrolModel.Records;
using System.Windows;
using System.Windows.Controls;

namespace PatrolClient.Selector
{
    class AttachmentContentTemplateSelector : DataTemplateSelector
    {
        public DataTemplate TextTemplate { get; set; }
        public DataTemplate PhotoTemplate { get; set; }
        public DataTemplate SpeechTemplate { get; set; }
        public DataTemplate ErrorTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is AttachmentsWindowViewModel.AttachmentItemVM itemVm)
            {
                // The failed-state check comes first, so a failed item shows the error template
                // whatever its attachment type is.
                if (itemVm.State == AttachmentsWindowViewModel.AttachmentItemVM.STATE_FAILED)
                {
                    return this.ErrorTemplate;
                }
                else if (itemVm.Attachment.Type == Attachment.AttachmentType_Text)
                {
                    return TextTemplate;
                }
                else if (itemVm.Attachment.Type == Attachment.AttachmentType_Photo)
                {
                    return PhotoTemplate;
                }
                else if (itemVm.Attachment.Type == Attachment.AttachmentType_Speech)
                {
                    return SpeechTemplate;
                }
            }

            // Items that are not attachment item view models, or whose type matches none of text,
            // photo or speech, get null, so no template is chosen.
            return null;
        }
    }
}
