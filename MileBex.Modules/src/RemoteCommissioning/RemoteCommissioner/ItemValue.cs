/*
 * Pairs a display name with an integer value; it raises no change events, so later edits are not
 * announced.
 */
namespace MileBex.Modules.RemoteCommissioning.RemoteCommissioner
{
    public class ItemValue
    {
        public int Value { get; set; }
        public string Name { get; set; }

        public ItemValue(string name, int value)
        {
            Name = name;
            Value = value;
        }
    }
}
