namespace quateLix
{
    /// <summary>
    /// Describes the module to the licence service; sent with the key on every check.
    /// </summary>
    public class LicenceOptions
    {
        public string Mcode { get; set; }
        public string ModuleName { get; set; }
        public string ModuleType { get; set; }
        public bool ModuleVersion { get; set; }
        public bool NetLinx { get; set; }
    }
}
