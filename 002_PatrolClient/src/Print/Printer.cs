/*
 * Prints a WPF element after the user confirms the standard print dialog, by default in landscape
 * on ISO A4.
 */
using Stimulsoft.Report;
using System.Printing;
using System.Windows;
using System.Windows.Controls;

namespace PatrolClient.Print
{
    class Printer
    {
        public static void PrintVisual(FrameworkElement element, PageOrientation ori = PageOrientation.Landscape, PageMediaSizeName pageSize = PageMediaSizeName.ISOA4)
        {
            PrintDialog pDialog = new PrintDialog();
            pDialog.PrintTicket.PageOrientation = ori;
            pDialog.PrintTicket.PageMediaSize = new PageMediaSize(pageSize);
            // The scaling factor is set on the ticket before the dialog opens, so the user sees it
            // as the starting setting.
            pDialog.PrintTicket.PageScalingFactor = 90;
            // Only an explicit true prints; cancelling or closing the dialog prints nothing.
            if (pDialog.ShowDialog() == true)
            {
                pDialog.PrintVisual(element, "");
            }
        }
    }
}
