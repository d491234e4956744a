/*
 * Declares an empty alert class and a three-value button style enum.
 */
namespace Rentelix.Tools {
    public class IOSNativeAlert
    {
        public IOSNativeAlert() { }
    }

    /// <summary>
    /// Values are set explicitly to 0, 1 and 2.
    /// </summary>
    public enum ButtonStyle {
        Default = 0,
        Cancel = 1,
        Destructive = 2
    };
}
