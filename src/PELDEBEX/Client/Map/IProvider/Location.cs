namespace PELDEBEX.Client.Map.IProvider
{
    /// <summary>
    /// A stop on the map. Address is replaced by the map's form of it once the map has found it.
    /// </summary>
    public class Location
    {
        public string Address { get; set; }

        public string Label { get; set; }
    }
}
