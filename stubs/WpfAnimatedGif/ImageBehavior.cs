// Stand-in for WpfAnimatedGif (not served): the image shows the GIF's first frame, not animated.
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace WpfAnimatedGif
{
    public static class ImageBehavior
    {
        public static void SetAnimatedSource(Image image, ImageSource value)
        {
            image.Source = value;
        }

        public static void SetRepeatBehavior(Image image, RepeatBehavior value)
        {
        }
    }
}
