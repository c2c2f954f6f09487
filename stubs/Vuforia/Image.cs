// Stand-in for Vuforia's camera image type (only its pixel format names).
namespace Vuforia
{
    public class Image
    {
        public enum PIXEL_FORMAT { UNKNOWN_FORMAT, RGB888, GRAYSCALE }
    }
}
