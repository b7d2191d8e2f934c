// A table row naming another row (e.g. a watcher's beam) and how often it is picked against the others.
namespace Assets.Scripts.Lasagna.Infrastructure
{
    public class WeightedItem
    {
        public string itemId;
        public float weight;
    }
}
