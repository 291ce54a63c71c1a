// Stand-in for WinRT Windows.Graphics.Display: keeps the auto-rotation preference that is set.
namespace Windows.Graphics.Display
{
    [global::System.Flags]
    public enum DisplayOrientations
    {
        None = 0,
        Landscape = 1,
        Portrait = 2,
        LandscapeFlipped = 4,
        PortraitFlipped = 8
    }

    public sealed class DisplayInformation
    {
        public static DisplayOrientations AutoRotationPreferences { get; set; }

        private DisplayInformation()
        {
        }
    }
}
