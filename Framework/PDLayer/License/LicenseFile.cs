namespace PDLayer.License
{
    /// <summary>
    /// The licence the program was started with; the licence loader fills it.
    /// </summary>
    public class LicenseFile
    {
        /// <summary>
        /// The user the licence is issued to.
        /// </summary>
        public string UserName { get; set; }
    }
}
