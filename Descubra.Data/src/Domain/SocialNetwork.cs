namespace Descubra.Data.Domain
{
    /// <summary>
    /// A button of the social bar, which opens Url.
    /// </summary>
    public class SocialNetwork
    {
        public string Name { get; set; }
        public string Icon { get; set; }
        public string Url { get; set; }
    }
}
