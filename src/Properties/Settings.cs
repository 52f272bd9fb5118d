namespace BPA.Properties
{
    /// <summary>
    /// The region of this run: "USA" or "Others".
    /// </summary>
    public sealed class Settings
    {
        public static Settings Default { get; } = new Settings();

        public string Region { get; set; } = "Others";
    }
}
