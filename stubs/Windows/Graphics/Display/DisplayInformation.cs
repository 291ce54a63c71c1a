// Stand-in for WinRT Windows.Graphics.Display: keeps the auto-rotation preference that is set.
namespace Windows.Graphics.Display
{
    [global::System.Flags]
    public enum DisplayOrientations
    {
        Landscape = 1
    }

    public sealed class DisplayInformation
    {
        public static DisplayOrientations AutoRotationPreferences { get; set; }

        private DisplayInformation()
        {
        }
    }
}
