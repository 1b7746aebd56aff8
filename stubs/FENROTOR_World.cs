// Stand-in for the licence library FENROTOR_World. Its licence server can't be had here, so every check
// refuses: each call answers a string that is never the plug-in's licensed answer, whatever key, setting or
// file it is given.
namespace FENROTOR_World
{
    public sealed class LicenseOptions
    {
        public string AppPath { get; set; }
        public string iCode { get; set; }
        public string ProductName { get; set; }
        public System.Version ProductVersion { get; set; }
        public object AcadAppCOM { get; set; }
        public string SpecialKey { get; set; }
        public License.TrialMode TrialMode { get; set; }
    }

    public sealed class License
    {
        const string Refused = "Not licensed: the licence server can't be reached.";

        public enum TrialMode { FiveActivation }

        License() { }
        public static License NewLicense(LicenseOptions options, string key) => new License();
        public string CheckLicenseOrTrial(bool status, ref int count, bool showDialog) => Refused;
        public string EnterActivationKey(string key, long flags) => Refused;
        public string Licensed(bool showDialog, bool showMessage, bool countUse) => Refused;
    }
}
