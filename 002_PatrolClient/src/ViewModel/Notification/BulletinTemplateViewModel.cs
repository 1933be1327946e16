/*
 * Declares a bulletin template view model that adds nothing to ShowContentViewModel.
 */
namespace PatrolClient.ViewModel.Notification
{
    public class BulletinTemplateViewModel : ShowContentViewModel
    {
    }
}
