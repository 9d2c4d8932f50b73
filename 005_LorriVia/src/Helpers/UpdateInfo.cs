/*
 * Holds the deserialized update record: build number, archive URL and SHA-256 hash.
 */
namespace LorriVia.Helpers
{
    public class UpdateInfo
    {
        public int build { get; set; }
        public string url { get; set; }
        public string hash { get; set; }
    }
}
