/*
 * Modal viewer for one attachment image. ShowPhotoWindow resolves the attachment to a local file
 * and rejects a missing file with a message box; otherwise it loads the image and shows the window
 * as a dialog. The window starts with a progress bar, which SetImageFilePath replaces with the
 * image and the rotate buttons. The rotate buttons turn the image in 90-degree steps.
 */
using PatrolClient.Utils;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PatrolClient.View.Custom
{
	/// <summary>
	/// ImageWindow.xaml 的交互逻辑
	/// </summary>
	public partial class ImageWindow : Window
	{
    /// <summary>
    /// Cumulative rotation in degrees and never wrapped, so three left clicks give -270, which
    /// draws the same as 90.
    /// </summary>
    int CurrentImageDegree=0;
    public ImageWindow()
		{
			this.InitializeComponent();
      this.KeyDown += new System.Windows.Input.KeyEventHandler(this.EscKeydown);
    }



    public static void ShowPhotoWindow(PatrolModel.Records.Attachment attachment)
    {
      try
      {
        string filePath = ExternalMethodUtil.GetLocalFilePath(attachment);
        ImageWindow imageWindow = new ImageWindow();
        // The window already exists at this point, so it is closed again when the file is absent.
        if (!File.Exists(filePath))
        {
          MessageBox.Show("无法找到图片,可能已被删除");
          imageWindow.Close();
          return;
        }
        imageWindow.SetImageFilePath(filePath);
        imageWindow.ShowDialog();
      }
      catch(Exception e)
      {
        // Any failure, such as in path lookup, image loading or the dialog, is shown as a message
        // instead of propagating.
        MessageBox.Show(e.Message);
      }
    }

    private void EscKeydown(object sender, System.Windows.Input.KeyEventArgs e)
    {
      if (e.Key == System.Windows.Input.Key.Escape)
      {
        this.Close();
      }
      e.Handled = true;
    }

    public void SetImageFilePath(string imageFilePath)
    {
      image.Visibility = Visibility.Visible;
      pbLoading.Visibility = Visibility.Collapsed;
      ugRotate.Visibility = Visibility.Visible;
      this.Title = imageFilePath;
      image.Source = WebpImageUtil.ImageSourceFromPath(imageFilePath);
    }

    public void UpdateProgress(double progress)
    {
      pbLoading.Value = progress;
    }

    private void Button_Click_Left(object sender, RoutedEventArgs e)
    {
      CurrentImageDegree -= 90;
      RotateImage(CurrentImageDegree);
    }
    private void Button_Click_Right(object sender, RoutedEventArgs e)
    {
      CurrentImageDegree += 90;
      RotateImage(CurrentImageDegree);
    }
    private void RotateImage(int targetDegree)
    {

      RotateTransform rotateTransform = new RotateTransform(targetDegree);
      // An origin of (0.5, 0.5) turns the image about its centre rather than its top-left corner.
      image.RenderTransformOrigin = new Point(0.5, 0.5);
      image.RenderTransform = rotateTransform;
    }
	}
}
