// A patron of a level: which patron row it uses and the layout touch area (seat) it sits at.
namespace Assets.Scripts.Lasagna.Infrastructure
{
    public class PatronDescription
    {
        public string patronName;
        public LocatorDescription location;
    }
}
