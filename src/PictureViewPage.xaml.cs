/*
 * Shows one saved picture at full size. OnNavigatedTo reads the filename query value that
 * MainPage.Image_Tap sends and takes the first media-library picture with that Name. It decodes
 * that picture into a BitmapImage and sets it as the page's image source; with no such picture the
 * image stays empty.
 */
using System.IO;
using System.Linq;
using Microsoft.Phone.Controls;
using System.Windows;
using System.Windows.Navigation;
using Microsoft.Xna.Framework.Media;
using System.Windows.Media.Imaging;

namespace SelfTimer
{
    public partial class PictureViewPage : PhoneApplicationPage
    {
        public PictureViewPage()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            string fileName = "";
            NavigationContext.QueryString.TryGetValue("filename", out fileName);

            BitmapImage bmp = new BitmapImage();
            MediaLibrary lib = new MediaLibrary();
            // The lookup scans every library picture, and ElementAtOrDefault(0) takes the first
            // match. MainPage builds names from a GUID, so one match is expected.
            Picture pic = lib.Pictures.Where(p => p.Name == fileName).ElementAtOrDefault(0);

            // No picture has that name when it was deleted; the image then stays empty.
            if (pic != null)
            {
                using (Stream stream = pic.GetImage())
                {
                    bmp.SetSource(stream);
                }
            }

            image.Source = bmp;

            base.OnNavigatedTo(e);
        }
    }
}
