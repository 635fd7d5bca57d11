/*
 * A minimal pair of an integer id and a name.
 */
namespace TR.Zenrenor.Weigh.Models
{
    public class Item
    {

        public int Id { get; set; }
        public string Name { get; set; }

        public Item() { }
    }
}
