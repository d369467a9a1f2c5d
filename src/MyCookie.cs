/*
 * Holds one cookie as a plain name and value pair.
 */
namespace Mobile.Droid
{
    public class MyCookie
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
